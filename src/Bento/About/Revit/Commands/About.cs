/*
 * Shows a Revit dialog with the add-in's name, version, latest version and update state, all read
 * from the application data, and then opens the forum page. An exception from either step is
 * caught, shown in an error dialog, and turns the result into Failed.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using RalveZo.Bento.Revit;
using RalveZo.Revit.Application;
using RalveZo.Revit.UI;
using System;
using System.Diagnostics;

namespace RalveZo.Bento.About.Revit.Commands
{
    /// <summary>
    /// Shows the add-in's version and update state from start-up, then opens the Bento forum.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class About : EvolveRevitCommand
    {
        public override Result Execute(UIApplication uiapp)
        {
            try
            {
                // The values are read at the moment the command runs, so they show whatever
                // start-up has stored in this static by then.
                AppData appData = BentoExtApp.AppData;
                UIUtil.ShowRevitDialogMessage(BentoStaticRefs.WindowTitlePrefix + " - About",
                    $"{appData.Name}{Environment.NewLine}" +
                    $"Version: {appData.Version}{Environment.NewLine}" +
                    $"Latest version: {appData.LatestVersion}{Environment.NewLine}" +
                    (appData.IsUpdateAvailable ? "An update is available." : "No update is available."));
                Process.Start("https://forum.vendor.example/");
                return Result.Succeeded;
            }
            catch (Exception ex)
            {
                // This catch covers both the dialog and opening the page; the exception's message
                // goes in the error dialog's third argument.
                UIUtil.ShowRevitDialogMessage(BentoStaticRefs.WindowTitlePrefix + " - Error", "Failed to show the Bento forum.", ex.Message);
                return Result.Failed;
            }
        }
    }
}
