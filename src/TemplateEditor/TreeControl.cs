/*
 * Shows the templates of one tab as a two-level WinForms tree and passes the user's tree actions
 * on to the enclosing TemplateTabControl. CreateTreeRoots builds one root per target element and
 * must run before CreateTreeNodes, which attaches templates under those roots by matching names; a
 * root's Tag holds its element-wide template, if there is one. The context menu either starts add
 * mode or removes a template. Add mode shows a single shared placeholder node under the root until
 * AddTreeNode inserts the real node or another action removes it. The parent control and the host
 * tab page are looked up among the ancestors on first use and then cached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using AlleNor.Modelling;
using AlleNor.Modelling.MetaData;





namespace TemplateEditor
{
    /// <summary>
    /// Control for displaying templates in a template editor
    /// </summary>
    public class TreeControl : UserControl
    {
        #region Fields (7)   

        /// <summary>
        /// Node key given to the placeholder; it differs from the names used for real nodes, which
        /// are element ids or element names.
        /// </summary>
        private const string TEXT_PLACEHOLDERNAME = "?tmpPlace?";

        /// <summary>
        /// Updated only by AfterSelect, so it keeps the last selected node even after code sets
        /// SelectedNode to null.
        /// </summary>
        TreeNode _ActiveNode;
        /// <summary>
        /// Cache for ParentControl; filled on first access.
        /// </summary>
        TemplateTabControl _ParentControl;
        TabPage _CurrentTab;
        /// <summary>
        /// One instance is reused for every add action, so it can be in at most one place;
        /// re-adding it elsewhere always calls Remove first.
        /// </summary>
        private TreeNode _PlaceHolderNode;

        #endregion


        #region Properties (3)   

        /// <summary>
        /// Current node
        /// </summary>
        public TreeNode ActiveNode 
        { 
            get{return _ActiveNode;} 
            set{_ActiveNode = value;}
        }

        #endregion


        #region Constructors (1)

        /// <summary>
        /// The placeholder is built once here and is only attached to the tree while add mode is
        /// active.
        /// </summary>
        public TreeControl()
        {
            InitializeComponent();
            _PlaceHolderNode = new TreeNode();
            _PlaceHolderNode.Name = TEXT_PLACEHOLDERNAME;
            _PlaceHolderNode.Text = "<New node?>";
        }

        #endregion

        #region Properties (2)


        /// <summary>
        /// Most actions go through this control, so it assumes TreeControl is hosted somewhere
        /// inside a TemplateTabControl; the lookup is cached once it returns a control.
        /// </summary>
        private TemplateTabControl ParentControl
        {
            get 
            {
                if (_ParentControl == null)
                {
                    _ParentControl = UIUtil.FindFirstAncestor<TemplateTabControl>(this);
                }
                return _ParentControl;
            }
        }


        /// <summary>
        /// Gives the enclosing tab page, whose Tag is cast to String and passed as the last
        /// argument of DisplayTemplateContent and PrepareContentControl.
        /// </summary>
        private TabPage TabControl
        {
            get
            {
                if (_CurrentTab == null)
                {
                    _CurrentTab = UIUtil.FindFirstAncestor<TabPage>(this);
                }
                return _CurrentTab;
            }
        }

        #endregion

        #region Methods


        /// <summary>
        /// Removes the current node in the tree
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void RemoveCurrentNodeRequest(object sender, System.EventArgs e)
        {
            // The Remove menu item passes null for the event args, so only that path removes the
            // template. Any other event args only clear the placeholder. A selected node whose Tag
            // holds a TemplateContainer is expected.
            if (e == null)
            {
                TemplateContainer templateContainer = (TemplateContainer)treeViewControls.SelectedNode.Tag;

                ParentControl.RemoveTemplate(templateContainer);

                TreeNode activeNode = treeViewControls.SelectedNode;
                // Root nodes stand for target elements, so their template is removed from the
                // parent control but the node stays in the tree.
                if (activeNode != null && activeNode.Parent != null)
                {
                    activeNode.Remove();
                }
            }
            _PlaceHolderNode.Remove();
        }


        /// <summary>
        /// Update TreeNode Tag
        /// </summary>
        /// <param name="templateContainer">Selected template from form</param>
        /// <returns></returns>
        public TemplateContainer UpdateTreeNodeTag(TemplateContainer templateContainer)
        {
            // The old Tag is returned to the caller, and with no selection a new empty container
            // is returned. Only child nodes are renamed, because a root keeps showing its element
            // name. Clearing the selection afterwards leaves the form without a current node.
            if (treeViewControls.SelectedNode != null)
            {
                TemplateContainer oldTemplate = (TemplateContainer)treeViewControls.SelectedNode.Tag;

                treeViewControls.SelectedNode.Tag = templateContainer;
                if (treeViewControls.SelectedNode.Parent != null)
                {
                    treeViewControls.SelectedNode.Text = templateContainer.Name;
                }

                treeViewControls.SelectedNode = null;
                return oldTemplate;
            }

            return new TemplateContainer();
        }


        /// <summary>
        /// Adds a new tree node
        /// </summary>
        /// <param name="templateContainer">The template container associated with the new node</param>
        /// <param name="isRoot"></param>
        /// <param name="controlName"></param>
        public void AddTreeNode(TemplateContainer templateContainer, bool isRoot, string controlName)
        {
            // For a child, the new node is named after the target element, like its siblings. When
            // the selection is a child, the node is added to that child's root; when it is a root,
            // it goes directly under it, so the tree never grows past two levels.
            if (!isRoot)
            {   
                TreeNode childNode = new TreeNode();
                childNode.Text = templateContainer.Name;
                childNode.Tag = templateContainer;
                childNode.Name = controlName;

               
                TreeNode parentNode = treeViewControls.SelectedNode;

                // Selecting the placeholder is cancelled in BeforeSelect, so this guard only fires
                // if the placeholder is made SelectedNode some other way.
                if (parentNode == _PlaceHolderNode)
                {
                    throw new InvalidOperationException("place holder nodes can't be acted upon");
                }

                if (parentNode != null)
                {
                    if (parentNode.Parent != null)
                    {
                        parentNode.Parent.Nodes.Add(childNode);
                    }
                    else// target
                    {
                        parentNode.Nodes.Add(childNode);
                    }
                }

                _PlaceHolderNode.Remove();
                treeViewControls.SelectedNode = null;
            }
            else
            {
                // A root template is the element-wide template, so it is stored in the selected
                // root's Tag instead of in a new node.
                treeViewControls.SelectedNode.Tag = templateContainer;
                treeViewControls.SelectedNode = null;
            }
        }


        /// <summary>
        /// Create the tree routes for the current group selection
        /// </summary>
        /// <param name="templateType">formType enum</param>
        /// <param name="consumerType">consumerType enum</param>
        /// <param name="templateContainers">templateContainers</param>
        public void CreateTreeRoots(TemplateTypes templateType, TemplateConsumerTypes consumerType, TemplateContainers templateContainers)
        {

            // Clearing the tree comes first, so any earlier roots and their children are dropped
            // even when the group is null or has no items.
            Group<AlleNor.Modelling.Attribute> targetElements = 
                templateContainers.GetControlGroup(consumerType, templateType);

            treeViewControls.Nodes.Clear();

            //check if control group has controls
            if (targetElements != null && targetElements.Items != null)
            {
                foreach (AlleNor.Modelling.Attribute item in targetElements.Items)
                {
                    TreeNode rootNode = new TreeNode();
                    rootNode.Text = item.Name;
                    // A root's Name is the element id; CreateTreeNodes and DisplaySelectionInForm
                    // later read it as the element key.
                    rootNode.Name = item.Id;
                    treeViewControls.Nodes.Add(rootNode);
                }
            }
        }

        /// <summary>
        /// Set ActiveNode, display selection in form, Remove PlaceholderNode
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">treeviewarg</param>
        private void treeViewControls_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Selecting any real node leaves add mode, so the placeholder is detached here.
            _ActiveNode = e.Node;
            DisplaySelectionInForm(e.Node);
            _PlaceHolderNode.Remove();
        }


        /// <summary>
        /// Display selected node in form
        /// </summary>
        /// <param name="activeNode"></param>
        public void DisplaySelectionInForm(TreeNode activeNode)
        {
            // A null node means redisplay the current selection. If nothing is selected either,
            // the form is disabled.
            if (activeNode == null)
            {
                activeNode = treeViewControls.SelectedNode;
            }

            if (activeNode != null)
            {
                TemplateContainer templateContainer = (TemplateContainer)activeNode.Tag;
                bool isChild = false;

                if (activeNode.Parent != null)
                {
                    isChild = true;
                }

                // The element key is always the root's Name. For example, a child under root "A"
                // reports isChild true and "A", while root "A" itself reports false and "A".
                string parentControlName = "";
                if (activeNode.Parent == null)
                {
                    parentControlName = activeNode.Name;
                }
                else
                {
                    parentControlName = activeNode.Parent.Name;
                }
                
                ParentControl.DisplayTemplateContent(templateContainer, isChild, parentControlName, (String)TabControl.Tag);
            }
            else
            {
                ParentControl.FormControlEnabled = false;
            }
        }

        /// <summary>
        /// Fills the tree structure with new nodes
        /// </summary>
        /// <param name="templateContainers">the list of templateContainers from the xml file </param>
        public void CreateTreeNodes(List<TemplateContainer> templateContainers)
        {
            // controlName is the name of the targetElement
            if (templateContainers != null)
            {
                foreach (TemplateContainer templateContainer in templateContainers)
                {
                    // if targetElementId is null , it contains roots
                    if (templateContainer.TargetElementId == null)
                    {

                        foreach (TreeNode targeElementNode in treeViewControls.Nodes)
                        {
                            if (targeElementNode.Name.Equals(templateContainer.TargetElementName, StringComparison.Ordinal))
                            {
                                targeElementNode.Tag = templateContainer;
                            }
                        }
                        continue;
                    }
                    // Other templates become child nodes named like their root. A template whose
                    // TargetElementName matches no root name is not added to the tree.
                    TreeNode node = new TreeNode();

                    node.Tag = templateContainer;
                    node.Text = templateContainer.Name;
                    node.Name = templateContainer.TargetElementName;

                    // for each tree root node in tree we find the node and add into it
                    foreach (TreeNode root in treeViewControls.Nodes)
                    {
                        if (root.Name == templateContainer.TargetElementName)
                        {
                            root.Nodes.Add(node);
                        }
                    }

                }
            }

        }

        /// <summary>
        /// Open context menu and enable or disable the different context items depending on what node is the target.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void contextMenuTree_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A right-click acts on the node under the pointer, so that node is selected first.
            TreeNode nodeAtPointer = treeViewControls.GetNodeAt(treeViewControls.PointToClient(Cursor.Position));
            // GetNodeAt returns null over empty space, and the selection is then left unchanged.
            if (nodeAtPointer != null)
                treeViewControls.SelectedNode = nodeAtPointer;
            if (treeViewControls.SelectedNode != null)
            {
               
                contextMenuTree.Visible = true;
                // Items[0] is Add and Items[1] is Remove, following the AddRange order in
                // InitializeComponent. Add appears only on roots and Remove only on children; the
                // copy item is not changed here.
                if (treeViewControls.SelectedNode.Parent == null)
                {
                    contextMenuTree.Items[1].Visible = false;
                    contextMenuTree.Items[0].Visible = true;
                }
                else
                {
                    contextMenuTree.Items[1].Visible = true;
                    contextMenuTree.Items[0].Visible = false;
                }
                // Cancelling stops the menu from opening for the placeholder or for an empty
                // selection.
                if (treeViewControls.SelectedNode == _PlaceHolderNode)
                {
                    e.Cancel = true;
                    contextMenuTree.Items[1].Visible = false;
                    contextMenuTree.Items[0].Visible = false;
                }
            }
            else
            {
                e.Cancel = true;
                contextMenuTree.Items[1].Visible = false;
                contextMenuTree.Items[0].Visible = false;
            }
        }

        /// <summary>
        /// Prepare to add node - Go into add mode for current selected node.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripMenuAddControl_Click(object sender, EventArgs e)
        {
            // Add mode with no template supplied, keyed by the selected node's Name; the
            // placeholder then shows where the new node will appear.
            ParentControl.PrepareContentControl(true, false, treeViewControls.SelectedNode.Name, (String)TabControl.Tag, null);
            SetPlaceHolderNode(treeViewControls.SelectedNode);
        }

        /// <summary>
        /// Remove current selected node.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripMenuRemoveControl_Click(object sender, EventArgs e)
        {
            // Null event args select the removing path in RemoveCurrentNodeRequest.
            RemoveCurrentNodeRequest(sender, null);
        }

        /// <summary>
        /// Copy to add - same as toolStripMenuAddControl_Click but this prepares the node to add with the same information as selected node.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void copyToAddToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TreeNode selectedNode = treeViewControls.SelectedNode;
            // A target element without an element-wide template has nothing to copy.
            if (selectedNode != null && selectedNode.Tag != null)
            {
                TemplateContainer currentNodeContainer = (TemplateContainer)selectedNode.Tag;
                // The clone is edited so the selected node's template keeps its name. For example,
                // "Header" becomes "Copy of Header", and a null or empty name becomes "-Copy-".
                TemplateContainer newNodeContainer = currentNodeContainer.Clone();
                newNodeContainer.Name = string.IsNullOrEmpty(newNodeContainer.Name) ? "-Copy-" : "Copy of " + newNodeContainer.Name;

                ParentControl.PrepareContentControl(true, false, selectedNode.Name, (String)TabControl.Tag, newNodeContainer);
                SetPlaceHolderNode(selectedNode);
            }
        }

        /// <summary>
        /// Sets the placeholdernode relative to the currentTreenode parent
        /// </summary>
        /// <param name="currentNode"></param>
        private void SetPlaceHolderNode(TreeNode currentNode)
        {
            // Detaching first keeps the single placeholder in one position. A root gets it as a
            // child and is expanded so it can be seen. A child gets it as a sibling, which puts it
            // under the same root that AddTreeNode will use.
            _PlaceHolderNode.Remove();
            if (currentNode.Parent == null)
            {
                currentNode.Nodes.Add(_PlaceHolderNode);
                currentNode.Expand();
            }
            else
            {
                currentNode.Parent.Nodes.Add(_PlaceHolderNode);
            }
        }

        private void treeViewControls_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            // Keeps the placeholder from ever becoming SelectedNode, so AfterSelect and the menu
            // handlers never act on it.
            if (e.Node == _PlaceHolderNode)
            {
                e.Cancel = true;
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "components", Justification = "Added to comply with MS contract testordem."), SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "treeViewControls", Justification = "Added to comply with code testordem."), SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "contextMenuTree", Justification = "Added to comply with code testordem."), SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "toolStripMenuAddControl", Justification = "Added to comply with code testordem."), SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "toolStripMenuRemoveControl", Justification = "Added to comply with code testordem."), SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "copyToAddToolStripMenuItem", Justification = "Added to comply with code testordem.")]
        protected override void Dispose(bool disposing)
        {
            // The context menu is created with components as its container, so it is disposed
            // through components. The tree view is in Controls, which the base Dispose handles.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private IContainer components;
        private TreeView treeViewControls;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuAddControl;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuRemoveControl;
        private System.Windows.Forms.ContextMenuStrip contextMenuTree;
        private System.Windows.Forms.ToolStripMenuItem copyToAddToolStripMenuItem;
        /// <summary>
        /// Layout of the tree and its menu. The order of the three menu items sets the Items
        /// indices that contextMenuTree_Opening depends on. HideSelection is off so the selected
        /// node stays highlighted while the user edits in the form.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.treeViewControls = new System.Windows.Forms.TreeView();
            this.contextMenuTree = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuAddControl = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuRemoveControl = new System.Windows.Forms.ToolStripMenuItem();
            this.copyToAddToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuTree.SuspendLayout();
            this.SuspendLayout();
            // 
            // treeViewControls
            // 
            this.treeViewControls.ContextMenuStrip = this.contextMenuTree;
            this.treeViewControls.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeViewControls.HideSelection = false;
            this.treeViewControls.Location = new System.Drawing.Point(0, 0);
            this.treeViewControls.Name = "treeViewControls";
            this.treeViewControls.Size = new System.Drawing.Size(199, 463);
            this.treeViewControls.TabIndex = 0;
            this.treeViewControls.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewControls_AfterSelect);
            this.treeViewControls.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeViewControls_BeforeSelect);
            // 
            // contextMenuTree
            // 
            this.contextMenuTree.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuAddControl,
            this.toolStripMenuRemoveControl,
            this.copyToAddToolStripMenuItem});
            this.contextMenuTree.Name = "contextMenuTree";
            this.contextMenuTree.Size = new System.Drawing.Size(194, 70);
            this.contextMenuTree.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuTree_Opening);
            // 
            // toolStripMenuAddControl
            // 
            this.toolStripMenuAddControl.Name = "toolStripMenuAddControl";
            this.toolStripMenuAddControl.Size = new System.Drawing.Size(193, 22);
            this.toolStripMenuAddControl.Text = "Add targeted template";
            this.toolStripMenuAddControl.Click += new System.EventHandler(this.toolStripMenuAddControl_Click);
            // 
            // toolStripMenuRemoveControl
            // 
            this.toolStripMenuRemoveControl.Name = "toolStripMenuRemoveControl";
            this.toolStripMenuRemoveControl.Size = new System.Drawing.Size(193, 22);
            this.toolStripMenuRemoveControl.Text = "Remove";
            this.toolStripMenuRemoveControl.Click += new System.EventHandler(this.toolStripMenuRemoveControl_Click);
            // 
            // copyToAddToolStripMenuItem
            // 
            this.copyToAddToolStripMenuItem.Name = "copyToAddToolStripMenuItem";
            this.copyToAddToolStripMenuItem.Size = new System.Drawing.Size(193, 22);
            this.copyToAddToolStripMenuItem.Text = "Add new copy";
            this.copyToAddToolStripMenuItem.Click += new System.EventHandler(this.copyToAddToolStripMenuItem_Click);
            // 
            // TreeControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.treeViewControls);
            this.Name = "TreeControl";
            this.Size = new System.Drawing.Size(199, 463);
            this.contextMenuTree.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
