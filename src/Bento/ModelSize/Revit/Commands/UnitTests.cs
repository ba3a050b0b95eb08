/*
 * Registers Revit-hosted tests for measuring model size and formatting it, and hands them to a
 * test runner. Execute queues RevitUnitTestExecutor.RunTestsFor with this instance, and the runner
 * then calls the methods marked RevitUnitTest. The two model tests open sample files from disk,
 * measure them with ModelSize.GetModelSize and compare the result in megabytes. The two formatting
 * tests call ModelSizeViewModel.FormatModelSize directly.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalveZo.Bento.ModelSize.UI.ViewModels;
using RalveZo.Bento.Revit;
using RalveZo.Revit.Application;
using RalveZo.Revit.CommandQueue;
using RalveZo.RevitTestKit;
using System.Collections.Generic;

namespace RalveZo.Bento.ModelSize.Revit.Commands;

[Transaction(TransactionMode.Manual)]
public class UnitTests : EvolveRevitCommand
{
    private static string localNonWorksharedModel = "D:\\RalveZo LLC\\Bento - Testing\\Test Models\\rac_basic_sample_project.rvt";
    private static string localWorksharedModel = "D:\\RalveZo LLC\\Bento - Testing\\Test Models\\rac_basic_sample_project_workshared.rvt";

    private Document Doc => BentoExtApp.RevitState.CurrentDocument;

    private UIDocument UiDoc => BentoExtApp.RevitState.CurrentUIDocument;

    public override Result Execute(UIApplication uiapp)
    {
        // The tests run later through the execution queue, so Succeeded here only means they were
        // queued.
        RevitExecutionQueue.Enqueue(RevitUnitTestExecutor.RunTestsFor(UiDoc.Application.MainWindowHandle, new List<object> { this }));
        return Result.Succeeded;
    }

    [RevitUnitTest("", "")]
    private void ModelSize_LocalNotWorkshared()
    {
        string testName = "ModelSize_LocalNotWorkshared";
        double expected = 18.58;
        Document model = Doc.Application.OpenDocumentFile(localNonWorksharedModel);
        double actual = ModelSize.GetModelSize(model);
        // The document is closed without saving before the assertion, so it is released whatever
        // the comparison reports.
        model.Close(false);
        Assert.AreDoublesAlmostEqual(testName, expected, actual, 0.01);
    }

    [RevitUnitTest("", "")]
    private void ModelSize_LocalWorkshared()
    {
        string testName = "ModelSize_LocalWorkshared";
        // For a workshared model, GetModelSize measures the central model file, so this expected
        // value is the size of the central file.
        double expected = 18.58;
        Document model = Doc.Application.OpenDocumentFile(localWorksharedModel);
        double actual = ModelSize.GetModelSize(model);
        model.Close(false);
        Assert.AreDoublesAlmostEqual(testName, expected, actual, 0.01);
    }

    [RevitUnitTest("", "")]
    public void FormatModelSize_megabytes()
    {
        string testName = "FormatModelSize_megabytes";
        double modelSize = 123.4567;
        string expectedSize = "123.46";
        string expectedUnits = "MB";
        string actualSize = ModelSizeViewModel.FormatModelSize(modelSize, out string actualUnits);
        Assert.AreEqual(testName, expectedSize, actualSize, "Was the given file size amount (in MB) formatted in the expected way?");
        Assert.AreEqual(testName, expectedUnits, actualUnits, "Did the method return the expected file size unit?");
    }

    [RevitUnitTest("", "")]
    public void FormatModelSize_gigabytes()
    {
        string testName = "FormatModelSize_gigabytes";
        double modelSize = 123456;
        // 123456 MB is above 1024, so it is divided by 1024 to give 120.5625, which rounds to two
        // places as 120.56 GB.
        string expectedSize = "120.56";
        string expectedUnits = "GB";
        string actualSize = ModelSizeViewModel.FormatModelSize(modelSize, out string actualUnits);
        Assert.AreEqual(testName, expectedSize, actualSize, "Was the given file size amount (in MB) formatted in the expected way?");
        Assert.AreEqual(testName, expectedUnits, actualUnits, "Did the method return the expected file size unit?");
    }
}
