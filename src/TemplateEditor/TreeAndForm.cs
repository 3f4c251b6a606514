/*
 * Hosts a tree control and a template content control side by side, and passes the content
 * control's RemoveCurrentNode event on to the tree. The content control raises the event, this
 * control raises its own RemoveCurrentNode, and the tree's RemoveCurrentNodeRequest handler,
 * subscribed in the constructor, receives it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TemplateEditor
{
    public class TreeAndForm : UserControl
    {
        TreeControl _TreeControl;
        public TreeControl TreeControl
        {
            get { return _TreeControl; }
            set { _TreeControl = value; }
        }

        TemplateContentControl _FormControl;
        public TemplateContentControl FormControl
        {
            get { return _FormControl; }
            set { _FormControl = value; }
        }

        public TreeAndForm()
        {
            // Must run first: it creates both child controls, and the subscriptions below would
            // otherwise find null fields.
            InitializeComponent();

            _FormControl.RemoveCurrentNode += new EventHandler(_FormControl_RemoveCurrentNode);
            RemoveCurrentNode += new EventHandler(_TreeControl.RemoveCurrentNodeRequest);
        }

        void _FormControl_RemoveCurrentNode(object sender, EventArgs e)
        {
            // When no handler is attached, the request is dropped.
            if(RemoveCurrentNode != null)
            {
                RemoveCurrentNode(sender, e);
            }
        }

        public event EventHandler RemoveCurrentNode;

        private System.ComponentModel.IContainer components = null;
        private Panel panel1;
        private SplitContainer splitParent;
        private SplitContainer splitInner;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.panel1 = new Panel();
            this.splitParent = new SplitContainer();
            this.splitInner = new SplitContainer();
            this._TreeControl = new TreeControl();
            this._FormControl = new TemplateContentControl();
            this.panel1.SuspendLayout();
            this.splitParent.Panel2.SuspendLayout();
            this.splitParent.SuspendLayout();
            this.splitInner.Panel1.SuspendLayout();
            this.splitInner.Panel2.SuspendLayout();
            this.splitInner.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.splitParent);
            this.panel1.Dock = DockStyle.Fill;
            this.panel1.Location = new Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(907, 525);
            this.panel1.TabIndex = 0;
            // 
            // splitParent
            // 
            this.splitParent.Dock = DockStyle.Fill;
            this.splitParent.IsSplitterFixed = true;
            this.splitParent.Location = new Point(0, 0);
            this.splitParent.Name = "splitParent";
            this.splitParent.Orientation = Orientation.Horizontal;
            this.splitParent.Panel2.Controls.Add(this.splitInner);
            this.splitParent.Size = new Size(907, 525);
            this.splitParent.SplitterDistance = 25;
            this.splitParent.TabIndex = 0;
            // 
            // splitInner
            // 
            this.splitInner.Dock = DockStyle.Fill;
            this.splitInner.Location = new Point(0, 0);
            this.splitInner.Name = "splitInner";
            this.splitInner.Panel1.Controls.Add(this._TreeControl);
            this.splitInner.Panel2.Controls.Add(this._FormControl);
            this.splitInner.Size = new Size(907, 496);
            this.splitInner.SplitterDistance = 220;
            this.splitInner.TabIndex = 0;
            // 
            // _TreeControl
            // 
            this._TreeControl.Dock = DockStyle.Fill;
            this._TreeControl.Location = new Point(0, 0);
            this._TreeControl.Name = "controlsTreeControlMerge";
            this._TreeControl.Size = new Size(220, 496);
            this._TreeControl.TabIndex = 1;
            // 
            // _FormControl
            // 
            this._FormControl.BorderStyle = BorderStyle.FixedSingle;
            this._FormControl.Dock = DockStyle.Fill;
            this._FormControl.Location = new Point(0, 0);
            this._FormControl.Name = "templateContentControlMerge";
            this._FormControl.Size = new Size(683, 496);
            this._FormControl.TabIndex = 2;
            // 
            // TreeAndForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Name = "TreeAndForm";
            this.Size = new Size(907, 525);
            this.panel1.ResumeLayout(false);
            this.splitParent.Panel2.ResumeLayout(false);
            this.splitParent.ResumeLayout(false);
            this.splitInner.Panel1.ResumeLayout(false);
            this.splitInner.Panel2.ResumeLayout(false);
            this.splitInner.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
