// Host example: does Revit's part on the Revit stand-in, and no more.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RevitHost
{
    public static class Program
    {
        /// <summary>
        /// Usage: RevitHost.exe [button text]. The manifest is src/Bento.addin, copied beside this program
        /// with the add-in; the button pressed is the one given, else the first on the ribbon.
        /// </summary>
        public static int Main(string[] args)
        {
            // The manifest is looked for in the program's own folder, not the working directory;
            // XDocument.Load throws if it has not been copied there.
            string manifestPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Bento.addin");
            // Only an AddIn entry with Type "Application" is used, so command entries are skipped;
            // First throws when there is none.
            XElement addIn = XDocument.Load(manifestPath).Root.Elements("AddIn").First(a => (string)a.Attribute("Type") == "Application");
            // The assembly path in the manifest is taken relative to the manifest's folder;
            // Path.Combine returns it unchanged if it is already rooted.
            string assemblyPath = Path.Combine(Path.GetDirectoryName(manifestPath), (string)addIn.Element("Assembly"));
            string className = (string)addIn.Element("FullClassName");

            // The session, with a small model open on its first plan view.
            var app = new Application(new AddInId(new Guid((string)addIn.Element("AddInId")), (string)addIn.Element("Name")));
            var uiapp = new UIApplication(app);
            var doc = new Document(app, "Host Example", Path.Combine(Path.GetTempPath(), "Host Example.rvt"));
            var plan = new ViewPlan(doc, new Level(doc, "Level 1", 0.0), "Level 1 Plan");
            // The active view is set before the add-in is loaded, so a command run later finds an
            // open document and a plan view.
            uiapp.ActiveUIDocument.ActiveView = plan;

            Console.WriteLine($"Loading {className} from {assemblyPath}");
            // GetType is called with throwOnError true, so a wrong class name fails here instead
            // of giving null, and the cast needs the class to implement IExternalApplication.
            var application = (IExternalApplication)Activator.CreateInstance(Assembly.LoadFrom(assemblyPath).GetType(className, true));
            // An add-in built on EvolveExternalApplication only subscribes to
            // ApplicationInitialized here, so its ribbon is still empty when this returns.
            Console.WriteLine($"OnStartup: {application.OnStartup(new UIControlledApplication(app))}");
            // Raising the event after OnStartup runs the add-in's Startup; without it no tabs,
            // panels or buttons would be listed.
            app.ControlledApplication.RaiseApplicationInitialized();

            PushButtonData pressed = null;
            foreach (var tab in app.Ribbon.Tabs)
            {
                Console.WriteLine($"Tab \"{tab.Title}\"");
                foreach (var panel in uiapp.GetRibbonPanels(tab.Title))
                {
                    Console.WriteLine($"  Panel \"{panel.Name}\"");
                    foreach (var item in panel.GetItems())
                    {
                        // A split button contributes each of its own buttons, and every other item
                        // is cast to PushButton.
                        var buttons = item is SplitButton split ? split.GetItems() : new[] { (PushButton)item }.ToList();
                        if (item is SplitButton)
                            Console.WriteLine($"    Split button \"{item.ItemText}\"");
                        foreach (var button in buttons)
                        {
                            Console.WriteLine($"    {(item is SplitButton ? "  " : "")}Button \"{Flat(button.Data.Text)}\" -> {button.ClassName}");
                            // The first match wins: with no argument that is the first button
                            // listed, otherwise the first whose flattened text equals the argument
                            // exactly, including case.
                            if (pressed == null && (args.Length == 0 || Flat(button.Data.Text) == args[0]))
                                pressed = button.Data;
                        }
                    }
                }
            }
            if (pressed == null)
            {
                Console.WriteLine("No such button.");
                // An exit code of 1 tells the caller that no listed button matched the argument.
                return 1;
            }

            Console.WriteLine($"Pressing \"{Flat(pressed.Text)}\"");
            // The assembly comes from the button data, which for RibbonButton<T> is the location
            // of the assembly holding T.
            var command = (IExternalCommand)Activator.CreateInstance(Assembly.LoadFrom(pressed.AssemblyName).GetType(pressed.ClassName, true));
            string message = "";
            // Only Application is set and the element set is empty; EvolveRevitCommand hands on
            // only commandData.Application.
            Console.WriteLine($"Result: {command.Execute(new ExternalCommandData { Application = uiapp }, ref message, new ElementSet())}");
            // Work that the command queued through an ExternalEvent, such as RevitExecutionQueue
            // items, runs only in this idle step, after Execute has returned.
            Console.WriteLine($"External events run: {app.RunIdleStep()}");
            foreach (var dialog in app.DialogsShown)
            {
                Console.WriteLine($"Dialog \"{dialog.Title}\": {dialog.MainInstruction}");
                // Main and expanded content are printed only when they are not empty, each
                // indented under the dialog's title.
                foreach (var text in new[] { dialog.MainContent, dialog.ExpandedContent }.Where(t => !string.IsNullOrEmpty(t)))
                    Console.WriteLine("  " + text);
            }
            return 0;
        }

        /// <summary>
        /// Only Environment.NewLine is replaced, so on Windows "Renumber\r\nViews" becomes
        /// "Renumber Views" and can be matched from the command line.
        /// </summary>
        private static string Flat(string text) => text.Replace(Environment.NewLine, " ");
    }
}
