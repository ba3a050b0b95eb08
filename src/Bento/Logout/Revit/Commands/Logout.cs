/*
 * Revit command that logs the current user out through the license manager's customer portal and
 * maps the outcome to a Revit Result. A null result becomes Cancelled with no dialog. A failed
 * result shows its error text and returns Failed, and any thrown exception is shown in the same
 * dialog and also returns Failed.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using RalveZo.Bento.Revit;
using RalveZo.Revit.Application;
using RalveZo.Revit.UI;
using System;

namespace RalveZo.Bento.Logout.Revit.Commands
{
    [Transaction(TransactionMode.Manual)]
    public class Logout : EvolveRevitCommand
    {
        public override Result Execute(UIApplication uiapp)
        {
            try
            {
                RalveZo.Licensing.DotNet.Models.Result actionResult = BentoExtApp.RevitState.LicenseManager.LogOutWithCustomerPortal();
                if(actionResult == null)
                {
                    return Result.Cancelled;
                } else if (!actionResult.Success)
                {
                    // The error detail defaults to an empty string so the dialog never receives
                    // null detail text.
                    string error = "";
                    if (actionResult.Error != null)
                    {
                        error = actionResult.Error;
                    }
                    UIUtil.ShowRevitDialogMessage(BentoStaticRefs.WindowTitlePrefix + " - Error", "Failed to log out the current Bento user.", error);
                    return Result.Failed;
                }
                return Result.Succeeded;
            }catch(Exception ex)
            {
                UIUtil.ShowRevitDialogMessage(BentoStaticRefs.WindowTitlePrefix + " - Error", "Failed to log out the current Bento user.", ex.Message);
                return Result.Failed;
            }
        }
    }
}
