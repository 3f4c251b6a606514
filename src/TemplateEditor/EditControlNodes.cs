/*
 * Edits a group of Attribute items in a two-column grid. Setting ControlsGroup refills the grid,
 * while Init shows a copy of the group. OK rebuilds the list from the rows, requires an Id on each
 * kept row, and replaces the group's Items. Changed is set when that list differs in count, order,
 * name or id.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AlleNor.Modelling;
using Attribute = AlleNor.Modelling.Attribute;

namespace TemplateEditor
{
    /// <summary>
    /// Edits a list of control nodes (target elements: Name is the text shown, Id the element name) in a
    /// grid. OK and Cancel close the form it sits on.
    /// </summary>
    public class EditControlNodes : UserControl
    {
        Group<Attribute> _ControlsGroup;
        DataGridView gridNodes;
        Label labelMessage;

        /// <summary>
        /// OK sets Changed and RequiresSave to the same value; IsValid reflects the last OK check.
        /// </summary>
        public bool Changed { get; set; }
        public bool IsValid { get; set; }
        public bool RequiresSave { get; set; }

        /// <summary>
        /// The group shown in the grid; after OK, the edited list.
        /// </summary>
        public Group<Attribute> ControlsGroup
        {
            get { return _ControlsGroup; }
            set
            {
                _ControlsGroup = value;
                // Rows are cleared first, so setting the group twice does not duplicate them; a
                // null group or null Items leaves the grid empty.
                gridNodes.Rows.Clear();
                if (value != null && value.Items != null)
                {
                    foreach (Attribute item in value.Items)
                    {
                        gridNodes.Rows.Add(item.Name, item.Id);
                    }
                }
            }
        }

        public EditControlNodes()
        {
            gridNodes = new DataGridView { Name = "gridNodes", Dock = DockStyle.Fill, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };
            gridNodes.Columns.Add("Name", "Name");
            gridNodes.Columns.Add("Id", "Id (element name)");
            labelMessage = new Label { Name = "labelMessage", Dock = DockStyle.Bottom };
            Button buttonOk = new Button { Name = "buttonOk", Text = "OK" };
            buttonOk.Click += new EventHandler(buttonOk_Click);
            Button buttonCancel = new Button { Name = "buttonCancel", Text = "Cancel" };
            buttonCancel.Click += delegate { FindForm().DialogResult = DialogResult.Cancel; };
            FlowLayoutPanel panelButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32, FlowDirection = FlowDirection.RightToLeft };
            panelButtons.Controls.AddRange(new Control[] { buttonCancel, buttonOk });
            Controls.Add(gridNodes);
            Controls.Add(labelMessage);
            Controls.Add(panelButtons);
        }

        /// <summary>
        /// Shows a copy of the group, so Cancel leaves it as it was.
        /// </summary>
        public void Init(Group<Attribute> controlsGroup)
        {
            Group<Attribute> copy = new Group<Attribute>();
            copy.Name = controlsGroup.Name;
            // Only the list is copied, not the Attribute objects, which is enough because OK
            // builds fresh Attributes. A null Items becomes an empty list, so SameNodes later has
            // a list to compare.
            copy.Items = new List<Attribute>(controlsGroup.Items ?? new List<Attribute>());
            ControlsGroup = copy;
            Changed = false;
            RequiresSave = false;
            IsValid = true;
        }

        void buttonOk_Click(object sender, EventArgs e)
        {
            // EndEdit commits the cell still being typed in, which the loop would otherwise miss.
            gridNodes.EndEdit();
            List<Attribute> items = new List<Attribute>();
            IsValid = true;
            foreach (DataGridViewRow row in gridNodes.Rows)
            {
                string name = (string)row.Cells[0].Value;
                string id = (string)row.Cells[1].Value;
                // The new-row placeholder and rows with both cells empty are skipped, so blanking
                // a row drops that item.
                if (row.IsNewRow || (string.IsNullOrEmpty(name) && string.IsNullOrEmpty(id)))
                {
                    continue;
                }
                // Once any kept row lacks an Id, IsValid stays false, but the loop goes on.
                IsValid &= !string.IsNullOrEmpty(id);
                // An empty name is replaced by the id, so a row with name "" and id "txtCity" is
                // built from "txtCity" twice.
                Attribute item = new Attribute(string.IsNullOrEmpty(name) ? id : name, null);
                item.Id = id;
                items.Add(item);
            }
            // With a missing Id the form stays open and ControlsGroup keeps its old Items.
            if (!IsValid)
            {
                labelMessage.Text = "Each control node needs an Id.";
                return;
            }
            // The comparison uses the list shown before it is replaced.
            Changed = !SameNodes(_ControlsGroup.Items, items);
            RequiresSave = Changed;
            _ControlsGroup.Items = items;
            FindForm().DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Compares position by position; string == is ordinal, so [A, B] against [B, A] counts as
        /// changed.
        /// </summary>
        static bool SameNodes(List<Attribute> before, List<Attribute> after)
        {
            if (before.Count != after.Count)
            {
                return false;
            }
            for (int i = 0; i < before.Count; i++)
            {
                if (before[i].Name != after[i].Name || before[i].Id != after[i].Id)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
