/*
 * Opens a window showing one consumer type's templates from the folder in a tab control, and
 * writes the loaded container back to the folder on Save.
 */
using System;
using System.Windows.Forms;
using AlleNor.Modelling.InputManagement;
using AlleNor.Modelling.MetaData;
using TemplateEditor;

static class Program
{
    /// <summary>
    /// Edits the templates file of a data-exchange folder: TemplateEditor.exe folder [Aspx|WCF].
    /// </summary>
    [STAThread]
    static void Main(string[] args)
    {
        ObjectReaderWriter readerWriter = new ObjectReaderWriter(args[0]);
        // Without a second argument the Aspx templates are edited; a name that is not a
        // TemplateConsumerTypes member makes Enum.Parse throw.
        TemplateConsumerTypes consumer = args.Length > 1 ? (TemplateConsumerTypes)Enum.Parse(typeof(TemplateConsumerTypes), args[1]) : TemplateConsumerTypes.Aspx;
        // When nothing is read, an empty container is edited, and Save writes it.
        TemplateContainers templates = readerWriter.ReadMarkUpTemplates(consumer) ?? new TemplateContainers();

        Form window = new Form { Text = "Templates - " + args[0], Width = 920, Height = 600 };
        TemplateTabControl tabs = new TemplateTabControl { Dock = DockStyle.Fill };
        MenuStrip menu = new MenuStrip();
        menu.Items.Add("Save", null, delegate { readerWriter.WriteMarkUpTemplates(templates, consumer); });
        menu.Items.Add("Control nodes...", null, delegate { tabs.EditControlNodesOfSelectedTab(); });
        window.Controls.Add(tabs);
        window.Controls.Add(menu);
        tabs.LoadTemplates(templates, consumer);
        Application.Run(window);
    }
}
