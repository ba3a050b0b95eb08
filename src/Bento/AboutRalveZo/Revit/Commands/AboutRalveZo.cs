/*
 * Opens the vendor's web page through the system; if starting it throws, the exception message is
 * shown in a Revit error dialog and Failed is returned, otherwise Succeeded.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using RalveZo.Revit.Application;
using RalveZo.Revit.UI;
using System;
using System.Diagnostics;

namespace RalveZo.Bento.AboutRalveZo.Revit.Commands
{
    /// <summary>
    /// Opens RalveZo's web page.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class AboutRalveZo : EvolveRevitCommand
    {
        public override Result Execute(UIApplication uiapp)
        {
            try
            {
                Process.Start("https://www.vendor.example/");
                return Result.Succeeded;
            }
            catch (Exception ex)
            {
                UIUtil.ShowRevitDialogMessage(BentoStaticRefs.WindowTitlePrefix + " - Error", "Failed to open RalveZo's web page.", ex.Message);
                return Result.Failed;
            }
        }
    }
}
