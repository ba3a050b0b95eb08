/*
 * Ribbon command that opens a modeless options window. The window lists the selected views and the
 * already open views that are not selected. Utilities.FilterViews narrows the selected element ids
 * to views. Each open UIView whose view id is not among the selected ids is kept as open but
 * unselected. The window is owned by Revit's main window and stored in a static property, so it
 * stays reachable after the command returns. With no selected views a note appears instead, and
 * exceptions appear in an error dialog.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalveZo.Bento.OpenSelectedViews.UI;
using RalveZo.Revit.UI;
using RalveZo.Bento.Revit;
using System.Linq;
using System.Collections.Generic;

namespace RalveZo.Bento.OpenSelectedViews.Revit.Commands
{
    [Transaction(TransactionMode.Manual)]
    public class OpenUi : BentoRevitCommand
    {
        public override string IconPath
        {
            get
            {
                return "RalveZo.Bento.Resources.OpenSelectedViews_32px.png";
            }
        }

        public static bool HaltInternalDialogs { get; set; }
        /// <summary>
        /// Static, so each run replaces the stored reference with a new window.
        /// </summary>
        public static OpenSelectedViewsView OpenSelectedViewsWindow { get; set; }

        public override void ExecuteWithAuth()
        {
            try
            {
                UIApplication uiApplication = BentoExtApp.RevitState.UiApp;
                Document doc = uiApplication.ActiveUIDocument.Document;
                UIDocument uiDoc = uiApplication.ActiveUIDocument;
                List<View> selectedViews = Utilities.FilterViews(doc, uiDoc.Selection.GetElementIds().ToList<ElementId>());
                List<string> selectedViewNames = selectedViews.Select((view) => view.Name).ToList();
                List<ElementId> selectedViewIds = selectedViews.Select((view) => view.Id).ToList();
                List<UIView> preOpenedViewsInDoc = Utilities.GetPreOpenedViewsInDoc(uiDoc);
                var preOpenedViewIds = preOpenedViewsInDoc.Select((x) => doc.GetElement(x.ViewId).Id).ToList();
                var preOpenedViews = preOpenedViewsInDoc.Select((x) => doc.GetElement(x.ViewId)).ToList();

                var preOpenedUnselectedViews = new List<View>();
                var preOpenedUnselecetedUiViews = new List<UIView>();
                // Example: with views A and B selected and B and C open, only C lands in both
                // unselected lists.
                foreach(var uiView in preOpenedViewsInDoc)
                {
                    var viewId = uiView.ViewId;
                    var viewFromId = doc.GetElement(viewId) as View;
                    // Contains uses ElementId equality, which compares the id values rather than
                    // object references.
                    if(!selectedViewIds.Contains(viewId))
                    {
                        preOpenedUnselectedViews.Add(viewFromId);
                        preOpenedUnselecetedUiViews.Add(uiView);
                    }
                }

                // Only names are passed on, so the window receives text and no Revit elements.
                var preOpenedUnselectedViewNames = preOpenedUnselectedViews.Select((v) => v.Name).ToList();
                if (selectedViews.Count >= 1)
                {
                    OpenSelectedViewsWindow = new OpenSelectedViewsView(uiApplication.MainWindowHandle, selectedViewNames, preOpenedUnselectedViewNames, Utilities.WindowTitle);
                    // Show is non-blocking, so the command returns while the window stays open.
                    OpenSelectedViewsWindow.Show();
                }
                else
                {
                    // The same note as in the one-click command is shown when the selection holds
                    // no views.
                    UIUtil.ShowRevitDialogMessage(Utilities.WindowTitle, "Please select at least one view and try again.", "Note: To use this tool, you msut select at least one valid view or scheduel from Revit's project browser before clicking on the 'Open Selected Views' ribbon button.");
                }
            }
            catch (Exception ex)
            {
                UIUtil.ShowRevitDialogMessage(Utilities.WindowTitle + " - Error", "Failed to launch 'Open Selected Views With Options' window.", ex.Message);
            }
        }
    }
}
