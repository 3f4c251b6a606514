/*
 * Drives the template editor's Windows Forms controls as a user would, then checks both the tree
 * it shows and the templates it saves. The constructor writes a templates file holding one Merge
 * template for asp:TextBox into a unique folder; OpenEditor hosts a TemplateTabControl in a shown
 * Form and loads those templates back. Tests act through node selection, context menu items and
 * button PerformClick, then write the templates and reread them or run generation. Dispose deletes
 * the folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AlleNor.Modelling;
using AlleNor.Modelling.GenerationManagement;
using AlleNor.Modelling.InputManagement;
using AlleNor.Modelling.MetaData;
using TemplateEditor;
using Xunit;
using Configuration = AlleNor.Modelling.GenerationManagement.Configuration;

namespace BackEnd.Tests
{
    /// <summary>
    /// The template editor on a templates file of a data-exchange folder. Mono's Windows Forms
    /// needs a display: run under xvfb-run.
    /// </summary>
    [Collection("GenerationManager")]
    public class TemplateEditorTests : IDisposable
    {
        /// <summary>
        /// Unique for each test instance, so tests never share a templates file.
        /// </summary>
        private readonly string _Folder = Path.Combine(Path.GetTempPath(), "templates-" + Guid.NewGuid().ToString("N"));
        private readonly ObjectReaderWriter _ReaderWriter;

        public TemplateEditorTests()
        {
            _ReaderWriter = new ObjectReaderWriter(_Folder);
            TemplateContainers templates = new TemplateContainers();
            // The single starting template targets an asp:TextBox with element id txtName and
            // shows as "Name box"; it becomes the first child of the asp:TextBox node.
            templates.Add(new TemplateContainer("asp:TextBox", TemplateTypes.Merge, "txtName", null, "<asp:TextBox CssClass=\"name\" />") { Name = "Name box" });
            // Written as Aspx markup templates, the same kind OpenEditor reads back.
            _ReaderWriter.WriteMarkUpTemplates(templates, TemplateConsumerTypes.Aspx);
        }

        public void Dispose()
        {
            Directory.Delete(_Folder, true);
        }

        private TemplateTabControl OpenEditor(Form window)
        {
            // Docked to fill the form so the tabs and the tree are laid out at a real size.
            TemplateTabControl tabs = new TemplateTabControl { Dock = DockStyle.Fill };
            window.Controls.Add(tabs);
            tabs.LoadTemplates(_ReaderWriter.ReadMarkUpTemplates(TemplateConsumerTypes.Aspx), TemplateConsumerTypes.Aspx);
            // Showing the form creates the window handles the tree needs to lay out its nodes.
            window.Show();
            return tabs;
        }

        private static T Find<T>(Control parent, string name) where T : Control
        {
            // Searches all descendants; Single throws when the name is missing or used twice, so a
            // renamed control fails at lookup.
            return (T)parent.Controls.Find(name, true).Single();
        }

        /// <summary>Opens the tree's context menu as a right-click on the node would.</summary>
        private static ContextMenuStrip RightClick(TreeView tree, Point point)
        {
            // The cursor is moved over the point first, so any menu code that reads the mouse
            // position finds the same node.
            Cursor.Position = tree.PointToScreen(point);
            tree.ContextMenuStrip.Show(tree, point);
            return tree.ContextMenuStrip;
        }

        [Fact]
        public void OpeningATemplatesFileShowsTabsTargetElementsAndTheSelectedTemplate()
        {
            using (Form window = new Form())
            {
                TemplateTabControl tabs = OpenEditor(window);

                // One tab for each template type, in this fixed order.
                Assert.Equal(new[] { "Merge", "Wrap", "Transform", "DataItem" }, tabs.TabPages.Cast<TabPage>().Select(p => p.Text));
                TreeView tree = Find<TreeView>(tabs.TabPages[0], "treeViewControls");
                // asp:Label is a root although no template targets it: the roots list controls,
                // not templates.
                Assert.Contains("asp:Label", tree.Nodes.Cast<TreeNode>().Select(n => n.Name));
                // Selecting the template node is what fills textTemplate with that template's
                // markup.
                tree.SelectedNode = tree.Nodes["asp:TextBox"].Nodes[0];
                Assert.Equal("<asp:TextBox CssClass=\"name\" />", Find<TextBox>(tabs.TabPages[0], "textTemplate").Text);
            }
        }

        [Fact]
        public void AddedEditedAndRemovedTemplatesAreSavedAndAppliedAtGeneration()
        {
            using (Form window = new Form())
            {
                TemplateTabControl tabs = OpenEditor(window);
                TabPage merge = tabs.TabPages[0];
                TreeView tree = Find<TreeView>(merge, "treeViewControls");
                tree.SelectedNode = tree.Nodes[0];

                // Right-click asp:Label, "Add targeted template", fill in the form, Save.
                TreeNode label = tree.Nodes["asp:Label"];
                // Two pixels inside the node's bounds, so the click lands on the asp:Label node
                // itself.
                ContextMenuStrip menu = RightClick(tree, new Point(label.Bounds.X + 2, label.Bounds.Y + 2));
                menu.Items[0].PerformClick();
                menu.Close();
                Find<TextBox>(merge, "textName").Text = "Title";
                Find<TextBox>(merge, "textTargetElementId").Text = "lblTitle";
                Find<TextBox>(merge, "textTemplate").Text = "<asp:Label CssClass=\"title\" />";
                Find<Button>(merge, "buttonSave").PerformClick();

                // The label now has exactly one child, the template just saved; its markup is
                // edited and saved again.
                tree.SelectedNode = label.Nodes.Cast<TreeNode>().Single();
                Find<TextBox>(merge, "textTemplate").Text = "<asp:Label CssClass=\"heading\" />";
                Find<Button>(merge, "buttonSave").PerformClick();

                tree.SelectedNode = tree.Nodes["asp:TextBox"].Nodes[0];
                // Removing the original txtName template also removes its node, leaving
                // asp:TextBox with no children.
                Find<Button>(merge, "buttonRemove").PerformClick();
                Assert.Empty(tree.Nodes["asp:TextBox"].Nodes);

                _ReaderWriter.WriteMarkUpTemplates(tabs.Templates, TemplateConsumerTypes.Aspx);
            }

            // Only the Title template remains, with its second edit rather than the first.
            TemplateContainer saved = _ReaderWriter.ReadMarkUpTemplates(TemplateConsumerTypes.Aspx).Items.Single();
            Assert.Equal("lblTitle", saved.TargetElementId);
            Assert.Equal("<asp:Label CssClass=\"heading\" />", saved.GetTemplate());

            // A generation run reads the folder's context documents and applies the templates to the markup it writes.
            GenerationManager manager = GenerationManager.Create(new Configuration());
            // The folder's values are pushed into the manager, and the Aspx template context is
            // loaded before markup is written.
            _ReaderWriter.SetGenerationManagerValues(manager);
            TemplateProcessor.InitializeContext("AspTemplatesInfo_Ctx", new AlleNor.ActivityMessages<string>());
            StringWriter output = new StringWriter();
            // Writing a label with id lblTitle picks up the saved template, so its markup carries
            // the edited CssClass.
            new ASPLabel("Title", "lblTitle", "Title", null, null).WriteText(output);
            Assert.Contains("CssClass=\"heading\"", output.ToString());
        }

        [Fact]
        public void EditingTheControlNodesChangesTheTreeRoots()
        {
            using (Form window = new Form())
            {
                TemplateTabControl tabs = OpenEditor(window);
                // ShowDialog blocks: the edit is made from a timer tick inside the dialog's message loop.
                Timer timer = new Timer { Interval = 50 };
                timer.Tick += delegate
                {
                    // Stopped first so the edit runs only once.
                    timer.Stop();
                    Form dialog = Application.OpenForms.OfType<frmEditControlNodes>().Single();
                    DataGridView grid = Find<DataGridView>(dialog, "gridNodes");
                    grid.Rows.RemoveAt(0);
                    // Appends a row mapping the text "Image" to the id "asp:Image" after the first
                    // row is removed.
                    grid.Rows.Add("Image", "asp:Image");
                    Find<Button>(dialog, "buttonOk").PerformClick();
                    // If OK does not close the dialog, Abort closes it so ShowDialog returns and
                    // the test fails on its result and does not hang.
                    if (dialog.DialogResult == DialogResult.None)
                        dialog.DialogResult = DialogResult.Abort;
                };
                timer.Start();

                // The removed first row is expected to be asp:TextBox, and the new asp:Image root
                // is added last.
                Assert.Equal(DialogResult.OK, tabs.EditControlNodesOfSelectedTab());
                TreeView tree = Find<TreeView>(tabs.TabPages[0], "treeViewControls");
                Assert.Equal("asp:Image", tree.Nodes[tree.Nodes.Count - 1].Name);
                Assert.DoesNotContain("asp:TextBox", tree.Nodes.Cast<TreeNode>().Select(n => n.Name));
                // The change reaches the Merge control group of the templates as well as the tree.
                Assert.Equal("asp:Image", tabs.Templates.GetControlGroup(TemplateConsumerTypes.Aspx, TemplateTypes.Merge).Items.Last().Id);
            }
        }

        [Fact]
        public void TheTreeMenuActsOnlyOnANodeWithSomethingToActOn()
        {
            using (Form window = new Form())
            {
                TemplateTabControl tabs = OpenEditor(window);

                // DataItem has no target elements: with no node to act on, no menu.
                tabs.SelectedIndex = 3;
                // A menu that is not visible after the right-click means it was suppressed.
                Assert.False(RightClick(Find<TreeView>(tabs.TabPages[3], "treeViewControls"), new Point(2, 2)).Visible);

                // "Add new copy" on an element without a template of its own has nothing to copy.
                tabs.SelectedIndex = 0;
                TreeView tree = Find<TreeView>(tabs.TabPages[0], "treeViewControls");
                TreeNode label = tree.Nodes["asp:Label"];
                ContextMenuStrip menu = RightClick(tree, new Point(label.Bounds.X + 2, label.Bounds.Y + 2));
                menu.Items[2].PerformClick();
                menu.Close();
                // The label has no template of its own, so no copy node is added under it.
                Assert.Empty(label.Nodes);
            }
        }
    }
}
