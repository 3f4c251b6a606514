using System;
using System.Drawing;
using System.Windows.Forms;
using AlleNor.Modelling.MetaData;

namespace TemplateEditor
{
    /// <summary>
    /// The form for one TemplateContainer: its name, target element id and template text, with Save and Remove.
    /// </summary>
    public class TemplateContentControl : UserControl
    {
        TemplateContainer _Container;
        bool _IsNew;
        bool _IsRoot;
        Label labelTarget;
        TextBox textName;
        TextBox textTargetElementId;
        TextBox textTemplate;

        /// <summary>
        /// Raised by Remove: a null EventArgs deletes the shown template, EventArgs.Empty drops one not added yet.
        /// </summary>
        public event EventHandler RemoveCurrentNode;

        /// <summary>
        /// Raised by Save; the handler takes the edited template from Read().
        /// </summary>
        public event EventHandler SaveTemplate;

        public bool IsNew
        {
            get { return _IsNew; }
        }

        public bool IsRoot
        {
            get { return _IsRoot; }
        }

        public TemplateContentControl()
        {
            Panel panelFields = new Panel { Dock = DockStyle.Top, Height = 84 };
            labelTarget = new Label { Name = "labelTarget", Location = new Point(8, 8), AutoSize = true };
            textName = new TextBox { Name = "textName", Location = new Point(120, 30), Width = 250 };
            textTargetElementId = new TextBox { Name = "textTargetElementId", Location = new Point(120, 56), Width = 250 };
            panelFields.Controls.AddRange(new Control[] { labelTarget, textName, textTargetElementId,
                new Label { Text = "Name", Location = new Point(8, 33), AutoSize = true },
                new Label { Text = "Target element id", Location = new Point(8, 59), AutoSize = true } });

            textTemplate = new TextBox { Name = "textTemplate", Dock = DockStyle.Fill, Multiline = true, AcceptsReturn = true, AcceptsTab = true, WordWrap = false, ScrollBars = ScrollBars.Both };

            Button buttonSave = new Button { Name = "buttonSave", Text = "Save" };
            buttonSave.Click += delegate { if (SaveTemplate != null) SaveTemplate(this, EventArgs.Empty); };
            Button buttonRemove = new Button { Name = "buttonRemove", Text = "Remove" };
            buttonRemove.Click += new EventHandler(buttonRemove_Click);
            FlowLayoutPanel panelButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32 };
            panelButtons.Controls.AddRange(new Control[] { buttonSave, buttonRemove });

            Controls.Add(textTemplate);
            Controls.Add(panelFields);
            Controls.Add(panelButtons);
            Enabled = false;
        }

        /// <summary>
        /// Shows a template; a root (element-wide) template has no target element id.
        /// </summary>
        public void Display(TemplateContainer container, bool isNew, bool isRoot)
        {
            _Container = container;
            _IsNew = isNew;
            _IsRoot = isRoot;
            labelTarget.Text = container.Classification + " template for " + container.TargetElementName + (isNew ? " (new)" : "");
            textName.Text = container.Name;
            textTargetElementId.Text = container.TargetElementId;
            textTargetElementId.Enabled = !isRoot;
            textTemplate.Text = container.GetTemplate();
            Enabled = true;
        }

        /// <summary>
        /// A copy of the shown template carrying the values in the form.
        /// </summary>
        public TemplateContainer Read()
        {
            TemplateContainer container = _Container.Clone();
            container.Name = textName.Text;
            container.TargetElementId = textTargetElementId.Text.Length == 0 ? null : textTargetElementId.Text;
            container.SetTemplate(textTemplate.Text);
            return container;
        }

        void buttonRemove_Click(object sender, EventArgs e)
        {
            if (RemoveCurrentNode != null)
            {
                RemoveCurrentNode(this, _IsNew ? EventArgs.Empty : null);
            }
            Enabled = false;
        }
    }
}
