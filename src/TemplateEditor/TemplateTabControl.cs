/*
 * LoadTemplates has to run first: it stores the containers and the consumer type that all other
 * members use. It adds one tab per TemplateTypes value except Unknown, each holding a TreeAndForm
 * whose tree is filled from the containers and whose form's save goes to FormControl_SaveTemplate.
 * Tabs are found again by matching their Tag against a template type name, so Tag and the enum's
 * ToString must stay in step.
 */
using System;
using System.Windows.Forms;
using AlleNor.Collections;
using AlleNor.Modelling.MetaData;
using Attribute = AlleNor.Modelling.Attribute;

namespace TemplateEditor
{
    /// <summary>
    /// The template editor: one tab per template type, each with the tree of target elements beside the
    /// form for one template. Edits go straight into the TemplateContainers given to LoadTemplates.
    /// </summary>
    public class TemplateTabControl : TabControl
    {
        TemplateContainers _Templates;
        TemplateConsumerTypes _ConsumerType;

        public TemplateContainers Templates
        {
            get { return _Templates; }
        }

        /// <summary>
        /// Builds the tabs (Tag = template type name) for the templates of one consumer.
        /// </summary>
        public void LoadTemplates(TemplateContainers templates, TemplateConsumerTypes consumerType)
        {
            _Templates = templates;
            _ConsumerType = consumerType;
            TabPages.Clear();
            // Enum.GetValues lists the values by their underlying number, which sets the tab
            // order.
            foreach (TemplateTypes templateType in Enum.GetValues(typeof(TemplateTypes)))
            {
                if (templateType == TemplateTypes.Unknown)
                {
                    continue;
                }
                TabPage page = new TabPage(templateType.ToString());
                page.Tag = templateType.ToString();
                TreeAndForm treeAndForm = new TreeAndForm();
                treeAndForm.Dock = DockStyle.Fill;
                treeAndForm.FormControl.SaveTemplate += new EventHandler(FormControl_SaveTemplate);
                page.Controls.Add(treeAndForm);
                TabPages.Add(page);
                FillTree(treeAndForm.TreeControl, templateType);
            }
        }

        public bool FormControlEnabled
        {
            // Only the form on the selected tab is switched.
            set { GetTreeAndForm((string)SelectedTab.Tag).FormControl.Enabled = value; }
        }

        public void DisplayTemplateContent(TemplateContainer templateContainer, bool isChild, string parentControlName, string templateTypeName)
        {
            if (templateContainer == null)
            {
                // A target element without an element-wide template: offer a new one.
                PrepareContentControl(true, true, parentControlName, templateTypeName, null);
            }
            else
            {
                // When isChild is false the template is shown as the element-wide root, with its
                // target element id field disabled; an existing template is never shown as new.
                GetTreeAndForm(templateTypeName).FormControl.Display(templateContainer, false, !isChild);
            }
        }

        public void PrepareContentControl(bool isNew, bool isRoot, string controlName, string templateTypeName, TemplateContainer templateContainer)
        {
            if (templateContainer == null)
            {
                templateContainer = new TemplateContainer();
                templateContainer.TargetElementName = controlName;
                // templateTypeName has to be a TemplateTypes name, or Enum.Parse throws.
                templateContainer.Classification = (TemplateTypes)Enum.Parse(typeof(TemplateTypes), templateTypeName);
            }
            GetTreeAndForm(templateTypeName).FormControl.Display(templateContainer, isNew, isRoot);
        }

        public void RemoveTemplate(TemplateContainer templateContainer)
        {
            // Only the container list changes here; the tree is left alone.
            _Templates.Items.Remove(templateContainer);
        }

        /// <summary>
        /// Opens frmEditControlNodes on the target elements of the selected tab and, on OK, stores the
        /// edited list and rebuilds the tree.
        /// </summary>
        public DialogResult EditControlNodesOfSelectedTab()
        {
            // Tag holds the enum name, so parsing it gives the selected tab's type.
            TemplateTypes templateType = (TemplateTypes)Enum.Parse(typeof(TemplateTypes), (string)SelectedTab.Tag);
            using (frmEditControlNodes dialog = new frmEditControlNodes(_Templates.GetRequiredControlGroup(_ConsumerType, templateType)))
            {
                DialogResult result = dialog.ShowDialog(FindForm());
                // Cancel, or OK with no change, stores nothing.
                if (result == DialogResult.OK && dialog.ControlsEditorControl.Changed)
                {
                    // A fresh default group takes the edited items and replaces the required group
                    // for this consumer and type, and that tab's tree is rebuilt from the updated
                    // containers.
                    NamedGroup<Attribute> group = _Templates.GetEmptyDefaultControlsGroup(_ConsumerType, templateType);
                    group.Items = dialog.ControlsEditorControl.ControlsGroup.Items;
                    _Templates.SetControlGroup(group, _ConsumerType, templateType);
                    FillTree(GetTreeAndForm(templateType.ToString()).TreeControl, templateType);
                }
                return result;
            }
        }

        void FillTree(TreeControl tree, TemplateTypes templateType)
        {
            tree.CreateTreeRoots(templateType, _ConsumerType, _Templates);
            tree.CreateTreeNodes(_Templates.GetByClassification(templateType));
        }

        TreeAndForm GetTreeAndForm(string templateTypeName)
        {
            foreach (TabPage page in TabPages)
            {
                // A string compared with the object Tag matches on text; when no tab matches, null
                // is returned.
                if (templateTypeName.Equals(page.Tag))
                {
                    // Controls[0] is the TreeAndForm that LoadTemplates added as the page's only
                    // control.
                    return (TreeAndForm)page.Controls[0];
                }
            }
            return null;
        }

        void FormControl_SaveTemplate(object sender, EventArgs e)
        {
            TemplateContentControl form = (TemplateContentControl)sender;
            TreeControl tree = UIUtil.FindFirstAncestor<TreeAndForm>(form).TreeControl;
            // Read returns a clone carrying the form's values, and the clone is what goes into the
            // containers.
            TemplateContainer templateContainer = form.Read();
            _Templates.Add(templateContainer);
            if (form.IsNew)
            {
                // A new template gets a node under its target element name, as root or child
                // according to the form.
                tree.AddTreeNode(templateContainer, form.IsRoot, templateContainer.TargetElementName);
            }
            else
            {
                // Whatever container UpdateTreeNodeTag returns after retagging the node is removed
                // from the list.
                _Templates.Items.Remove(tree.UpdateTreeNodeTag(templateContainer));
            }
            // The tree drops its selection after a save, so the form has nothing to show.
            form.Enabled = false;
        }
    }
}
