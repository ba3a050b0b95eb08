using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalveZo.Revit.UI;

using RalveZo.Bento.Revit;

namespace RalveZo.Bento.PointCloudTools.Revit.Commands
{
    [Transaction(TransactionMode.Manual)]
    public class TogglePointCloudVisibility : BentoRevitCommand
    {
        /// <summary>
        /// Returns a path for the command icon -located in this project.
        /// </summary>
        public override string IconPath => "RalveZo.Bento.Resources.Point Cloud Vis_on_32px.png";

        /// <summary>
        /// This is what the tool does when the ribbon button is clicked.
        /// </summary>
        public override void ExecuteWithAuth()
        {
            try
            {
                UIApplication uiApp = RalveZo.Bento.Revit.BentoExtApp.RevitState.UiApp;

                Document doc = uiApp.ActiveUIDocument.Document;
                View view = uiApp.ActiveUIDocument.ActiveView;

                using (Transaction t = new Transaction(doc))
                {
                    try
                    {
                        // The name is based on the state before the toggle, so it describes the
                        // change being made.
                        string transactionName = view.ArePointCloudsHidden ? "Show Point Clouds" : "Hide Point Clouds";

                        t.Start(transactionName);

                        // Cache the current state so it can be compared after toggling.
                        var cachedHidden = view.ArePointCloudsHidden;

                        // When a view template controls this setting, the assignment leaves the
                        // value unchanged, which the next check detects.
                        view.ArePointCloudsHidden = !view.ArePointCloudsHidden;

                        //if visibility didn't change, then it is locked by a view template and should try to remove from template.
                        if (view.ArePointCloudsHidden == cachedHidden)
                        {
                            // Temporary view properties let the view override its template without
                            // editing the template itself.
                            if (view.TemporaryViewModes.IsModeAvailable(TemporaryViewMode.TemporaryViewProperties))
                                view.EnableTemporaryViewPropertiesMode(ElementId.InvalidElementId);
                            else
                            {
                                // Returning here skips Commit, so the transaction is disposed
                                // without being committed and the toggle makes no change.
                                return;
                            }

                            // Toggles again now that the template no longer locks the value.
                            view.ArePointCloudsHidden = !view.ArePointCloudsHidden;
                        }

                        t.Commit();
                    }
                    catch (System.Exception)
                    {
                        // Abort the transaction only if it has been started, to avoid a second exception.
                        if (t.HasStarted())
                        {
                            t.RollBack();
                        }

                        // Passed on to the dialog below.
                        throw;
                    }
                }
            }
            catch (System.Exception ex)
            {
                UIUtil.ShowRevitDialogExceptionError(ex);
            }
        }

        /// <summary>
        /// Checks if a view template is either:
        /// - Controling the point cloud visibility parameter
        /// - NOT controling the point cloud visibility parameter
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="viewTemplateId"></param>
        /// <returns></returns>
        private bool DoesViewTemplateControlPointCloudVisibility(Document doc, ElementId viewTemplateId)
        {
            // A missing element, a non-view or a view that is not a template all count as not
            // controlling visibility.
            if(!(doc.GetElement(viewTemplateId) is View view) || !view.IsTemplate)
            {
                return false;
            }

            //"Non-Controlled" parameters are those that the view template is not trying to control
            //Test if this list contains the POINT_CLOUD _VISIBILITY parameter
            //Return TRUE if it is in the list, meaning that the template is NOT controlling that parameter
            //The intent is to return TRUE if the template IS controlling visibility

            return !view.GetNonControlledTemplateParameterIds().Select(id => id.IntegerValue).Contains(
                (int)BuiltInParameter.VIEW_POINT_CLOUD_APP_VISIBILITY);
        }
    }
}
