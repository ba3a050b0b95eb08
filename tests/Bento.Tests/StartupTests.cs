// Start-up of the add-in (ribbon, AppData, offline update check) and the update check's version comparison.
using System;
using System.Linq;
using Autodesk.Revit.UI;
using RalveZo.Bento.Revit;
using RalveZo.Bento.Utilities;
using Xunit;

namespace Bento.Tests
{
    public class StartupTests
    {
        [Fact]
        public void OnStartup_BuildsRibbonAndAppData()
        {
            // The constructor of TestSession already installs a RevitState, so keeping that
            // instance lets the check near the end prove that OnStartup replaced it with a new
            // one.
            var s = new TestSession();
            var stateBefore = BentoExtApp.RevitState;
            // The assertions below run only after the initialised event has been raised and the
            // idle loop has drained. Work the add-in puts off to either point is therefore
            // included.
            Assert.Equal(Result.Succeeded, new BentoExtApp().OnStartup(new UIControlledApplication(s.App)));
            s.App.ControlledApplication.RaiseApplicationInitialized();
            s.RunIdle();

            // A single tab is expected, so an extra tab created during start-up fails here as well
            // as a missing one.
            Assert.Equal(new[] { "RalveZo" }, s.App.Ribbon.Tabs.Select(t => t.Title));
            var panel = Assert.Single(s.UiApp.GetRibbonPanels("RalveZo"));
            Assert.Equal("Bento", panel.Name);
            // Flattens a button to "text=short class name", with multi-line labels joined by
            // spaces. For example, text "Viz" + NewLine + "Toggle" with class
            // "...Commands.TogglePointCloudVisibility" gives "Viz
            // Toggle=TogglePointCloudVisibility".
            string Push(PushButton b) => b.ItemText.Replace(Environment.NewLine, " ") + "=" + b.ClassName.Split('.').Last();
            // A split button becomes "Text[child, child]". Any other item is cast to PushButton,
            // so a ribbon item of another kind throws here and fails the test.
            var items = panel.GetItems().Select(i => i is SplitButton sb
                ? i.ItemText + "[" + string.Join(", ", sb.GetItems().Select(Push)) + "]"
                : Push((PushButton)i));
            // Assert.Equal on sequences compares element by element, so this also fixes the order
            // of the buttons on the panel.
            Assert.Equal(new[]
            {
                "Viz Toggle=TogglePointCloudVisibility",
                "Renumber Views[Renumber Single View=UpdateDetailNumber, Renumber All Views=UpdateAllDetailNumbers]",
                "Renumber Grids=RenumberColumnsCommand",
                "Open Selected Views[Open Selected Views=OpenSeletedViews, Open Selected Views With Options=OpenUi]",
                "Model Size=ModelSize",
                "Ceiling Generator=CreateCeilingsFromRooms",
                "About Bento[About Bento=About, About RalveZo=AboutRalveZo, Logout=Logout]",
            }, items);
            // The flattened form above drops the namespace and the assembly, so the first button's
            // full class name and its assembly path are checked here.
            var viz = (PushButton)panel.GetItems()[0];
            Assert.Equal(typeof(BentoExtApp).Assembly.Location, viz.AssemblyName);
            Assert.Equal("RalveZo.Bento.PointCloudTools.Revit.Commands.TogglePointCloudVisibility", viz.ClassName);

            var data = BentoExtApp.AppData;
            Assert.Equal("Bento", data.Name);
            // TestSession creates a new Guid for each session, so this shows the Guid is read from
            // the running add-in id.
            Assert.Equal(s.App.ActiveAddInId.GetGUID().ToString(), data.Guid);
            Assert.Equal(typeof(BentoExtApp).Assembly.GetName().Version.ToString(), data.Version);
            // No latest version is known at this point, so no update is reported.
            Assert.Equal("Unknown", data.LatestVersion);
            Assert.False(data.IsUpdateAvailable);
            Assert.NotSame(stateBefore, BentoExtApp.RevitState);
            Assert.Same(s.App, BentoExtApp.RevitState.UiApp.Application);
            Assert.NotNull(BentoExtApp.RevitState.LicenseManager);
        }

        [Theory]
        [InlineData("1.2.4.0", "1.2.3.9", true)]
        [InlineData("10.0.0.0", "9.9.9.9", true)]
        [InlineData("1.2.3.5\n", "1.2.3.4", true)]
        [InlineData("1.2.3.9", "1.3.0.0", false)]
        [InlineData("1.2.3.4", "1.2.3.4", false)]
        [InlineData("2.0.0", "1.0.0.0", false)]
        [InlineData("2.0.0.0.0", "1.0.0.0", false)]
        [InlineData("2.0.0.x", "1.0.0.0", false)]
        [InlineData("2.0.0.0", "1.0", false)]
        public void IsFirstVersionNewer_ComparesFourPartVersions(string first, string second, bool newer)
        {
            Assert.Equal(newer, UpdateCheckerUtilities.IsFirstVersionNewer(first, second));
        }
    }
}
