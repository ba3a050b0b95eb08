using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalveZo.Bento.Revit;
using RalveZo.Revit.Application;
using RalveZo.Revit.CommandQueue;
using RalveZo.RevitTestKit;
using System.Collections.Generic;

namespace RalveZo.Bento.OpenSelectedViews.Revit.Commands
{
    /// <summary>
    /// Manual transaction mode means the host opens no transaction, so any test that edits the
    /// model must open its own.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class UnitTests : EvolveRevitCommand
    {
        /// <summary>
        /// The current instance of the Revit document.
        /// </summary>
        private Document Doc
        {
            get
            {
                return BentoExtApp.RevitState.CurrentDocument;
            }
        }

        /// <summary>
        /// The UI representation of the current Revit document.
        /// </summary>
        private UIDocument UiDoc
        {
            get
            {
                return BentoExtApp.RevitState.CurrentUIDocument;
            }
        }
        /// <summary>
        /// View names the tests expect the open test model to contain.
        /// </summary>
        private string level1PlanName { get; } = "Level 1 Plan";
        private string level2PlanName { get; } = "Level 2 Plan";

        /// <summary>
        /// Executes the unit tests tied to this command class. Note, do not change the method name "Execute"
        /// as this is what Revit uses to run this Command class.
        /// </summary>
        /// <param name="uiapp"></param>
        /// <returns></returns>
        public override Result Execute(UIApplication uiapp)
        {
            //This is the only line of code needed to run all test methods for this panel as defined by the annotations in the objects passed into the RevitUnitTestExecutor.RunTestsFor method.
            RevitExecutionQueue.Enqueue(RevitUnitTestExecutor.RunTestsFor(UiDoc.Application.MainWindowHandle, new List<object>() {this }));
            return Result.Succeeded;
        }
    }
}
