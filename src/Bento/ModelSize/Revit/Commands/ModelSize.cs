using IOPath = System.IO.Path;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalveZo.Bento.Revit;
using RalveZo.Bento.ModelSize.UI.Views;
using System;
using System.IO;

namespace RalveZo.Bento.ModelSize.Revit.Commands;

[Transaction(TransactionMode.Manual)]
public class ModelSize : BentoRevitCommand
{
    public override string IconPath => "RalveZo.Bento.Resources.ModelSize_32px.png";

    /// <summary>
    /// Shows the active document's title and size in a dialog owned by Revit's main window.
    /// </summary>
    public override void ExecuteWithAuth()
    {
        UIApplication uiApp = BentoExtApp.RevitState.UiApp;
        Document doc = uiApp.ActiveUIDocument.Document;
        new ModelSizeView(uiApp.MainWindowHandle, doc.Title, GetModelSize(doc)).ShowDialog();
    }

    /// <summary>
    /// Get the size of the file at the provided documentFilePath
    /// </summary>
    /// <param name="doc"></param>
    /// <returns>Size of the file in MB</returns>
    public static double GetModelSize(Document doc)
    {
        try 
        {
            string documentFilePath;
            if (doc.IsModelInCloud)
            {
                string userid = doc.Application.LoginUserId;
                string projectguid = doc.GetCloudModelPath().GetProjectGUID().ToString();
                string modelguid = doc.IsWorkshared ? doc.WorksharingCentralGUID.ToString() : doc.GetCloudModelPath().GetModelGUID().ToString();

                string version = doc.Application.VersionNumber;
                string appdata = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
                documentFilePath = appdata + "\\Autodesk\\Revit\\" + "Autodesk Revit " + version + "\\CollaborationCache\\" + userid + "\\" + projectguid + "\\" + modelguid + ".rvt";
            }
            else if (doc.IsWorkshared)
            {
                documentFilePath = ModelPathUtils.ConvertModelPathToUserVisiblePath(doc.GetWorksharingCentralModelPath());
            }
            else
            {
                documentFilePath = doc.PathName;
            }

            if (string.IsNullOrWhiteSpace(documentFilePath)) return 0;

#if RELEASE2025 || RELEASE2024 || RELEASE2023 || RELEASE2022 || RELEASE2021 || RELEASE2020 || RELEASE2019
            FileInfo fileInfo = new FileInfo(documentFilePath);
            long bytes = fileInfo.Length;
            double megaBytes = bytes / 1000000.0;
#else
            System.IO.FileInfo fileInfo = new System.IO.FileInfo(documentFilePath);
            long bytes = fileInfo.Length;
            double megaBytes = bytes / 1000000.0;
#endif

            return megaBytes;
        }
        catch
        {
            return 0;
        }
    }
}
