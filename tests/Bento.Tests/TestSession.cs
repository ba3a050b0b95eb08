// Test helper: a fresh stand-in Revit session with one open document, set up as the add-in's RevitState.
using System;
using System.IO;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalveZo.Bento.Revit;

namespace Bento.Tests
{
    internal class TestSession
    {
        public Application App { get; }
        public UIApplication UiApp { get; }
        public Document Doc { get; }
        public UIDocument UiDoc => UiApp.ActiveUIDocument;

        public TestSession(string title = "Test Model")
        {
            App = new Application(new AddInId(Guid.NewGuid(), "Bento"));
            UiApp = new UIApplication(App);
            Doc = new Document(App, title, Path.Combine(Path.GetTempPath(), title + ".rvt"));
            BentoExtApp.RevitState = RevitState.InitializeRevitState(UiApp);
        }

        /// <summary>
        /// Runs Revit's idle steps until no external event is raised any more (at most 100), and
        /// returns how many steps ran something.
        /// </summary>
        public int RunIdle()
        {
            int steps = 0;
            while (steps < 100 && App.RunIdleStep() > 0)
                steps++;
            return steps;
        }
    }
}
