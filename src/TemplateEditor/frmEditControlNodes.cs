/*
 * Dialog that shows one EditControlNodes editor filling its client area and hands it the attribute
 * group passed to the constructor; it has no control box, minimize button or maximize button.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AlleNor.Modelling;

namespace TemplateEditor
{
    public class frmEditControlNodes : Form
    {
        EditControlNodes _ControlsEditorControl;
        public EditControlNodes ControlsEditorControl
        {
            get { return _ControlsEditorControl; }
            set { _ControlsEditorControl = value; }
        }

        public frmEditControlNodes(Group<AlleNor.Modelling.Attribute> controlsGroup)
        {
            InitializeComponent();
            // Runs after InitializeComponent, because the editor is only created there and the
            // designer code first sets its ControlsGroup to null.
            ControlsEditorControl.Init(controlsGroup);
        }

        private IContainer components = null;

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
            this._ControlsEditorControl = new EditControlNodes();
            this.SuspendLayout();
            // 
            // _ControlsEditorControl
            // 
            this._ControlsEditorControl.Changed = false;
            this._ControlsEditorControl.ControlsGroup = null;
            this._ControlsEditorControl.Dock = DockStyle.Fill;
            this._ControlsEditorControl.IsValid = false;
            this._ControlsEditorControl.Location = new Point(0, 0);
            this._ControlsEditorControl.Name = "editControlNodes1";
            this._ControlsEditorControl.RequiresSave = false;
            this._ControlsEditorControl.Size = new Size(380, 448);
            this._ControlsEditorControl.TabIndex = 0;
            // 
            // frmEditControlNodes
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(380, 448);
            this.ControlBox = false;
            this.Controls.Add(this._ControlsEditorControl);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmEditControlNodes";
            this.Text = "Edit Control Nodes";
            this.ResumeLayout(false);
        }
    }
}
