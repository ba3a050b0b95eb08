/*
 * Ribbon command that opens the views selected in Revit using the default options, all of which
 * are enabled. It collects the selected views and the views already open in the active document.
 * It then hands the open operation to RevitExecutionQueue instead of running it inline. With no
 * views selected it shows a note dialog, and any exception is shown as an error dialog.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using RalveZo.Bento.OpenSelectedViews.Models;
using RalveZo.Bento.Revit;
using RalveZo.Revit.CommandQueue;
using RalveZo.Revit.UI;
using System;
using System.Linq;

namespace RalveZo.Bento.OpenSelectedViews.Revit.Commands
{
    [Transaction(TransactionMode.Manual)]
    public class OpenSeletedViews : BentoRevitCommand
    {
        /// <summary>
        /// Manifest resource name of the 32px ribbon icon; this command and OpenUi use the same
        /// resource name.
        /// </summary>
        public override string IconPath
        {
            get
            {
                return "RalveZo.Bento.Resources.OpenSelectedViews_32px.png";
            }
        }

        public override void ExecuteWithAuth()
        {
            try
            {
                UIApplication uiApp = BentoExtApp.RevitState.UiApp;
                var selectedViews = Utilities.GetSelectedViews(uiApp);
                // The open views are captured before anything is queued, so the options apply to
                // the views open at click time.
                var preOpenViewsInDoc = Utilities.GetPreOpenedViewsInDoc(uiApp.ActiveUIDocument);
                Options options = Options.GetDefault();
                // A count of zero skips the queue and shows a note instead.
                if (selectedViews.Count >= 1)
                {
                    // The operation built by Utilities.OpenViewsTool is enqueued with the
                    // document, its UI document, both view lists and the options, and runs later
                    // through the queue.
                    RevitExecutionQueue.Enqueue(Utilities.OpenViewsTool(uiApp.ActiveUIDocument.Document, uiApp.ActiveUIDocument, selectedViews, preOpenViewsInDoc, options));
                }
                else
                {
                    UIUtil.ShowRevitDialogMessage(Utilities.WindowTitle, "Please select at least one view and try again.", "Note: To use this tool, you msut select at least one valid view or scheduel from Revit's project browser before clicking on the 'Open Selected Views' ribbon button.");
                }
            }
            catch (Exception ex)
            {
                UIUtil.ShowRevitDialogMessage(Utilities.WindowTitle + " - Error", "Failed to open selected views", ex.Message);
            }
        }
    }
}
