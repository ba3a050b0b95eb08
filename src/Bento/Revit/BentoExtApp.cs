/*
 * Registers a Revit external application that, at startup, records the add-in's name, GUID and
 * assembly version, captures the Revit session along with a license manager, checks for a newer
 * version and then builds the ribbon buttons. Startup fills the static AppData and RevitState
 * before it calls InitializeEvolveApplication. That method can also be called on its own, and it
 * builds AppData itself when Startup has not run. RevitState keeps the UIApplication and reads the
 * active document and view from it on each access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using RalveZo.Revit.Application;
using RalveZo.Revit.Application.Ribbon;
using RalveZo.Revit.CommandQueue;
using MessageBox = System.Windows.MessageBox;
using RibbonItem = RalveZo.Revit.Application.Ribbon.RibbonItem;
using RibbonButton = RalveZo.Revit.Application.Ribbon.RibbonButton;
using TextBox = System.Windows.Controls.TextBox;
using Autodesk.Revit.ApplicationServices;
using System.Windows;
using Microsoft.Win32;
using System.Reflection;
using RalveZo.Licensing.DotNet;
using RalveZo.Bento.Utilities;


namespace RalveZo.Bento.Revit
{
    /// <summary>
    /// Serves as the main entry point to the ExtApp. 
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    [Journaling(JournalingMode.UserCommandOnly)]
    public class BentoExtApp : EvolveExternalApplication
    {
        protected override string GoogleAnalyticsAppId => "UA-000000000-0";
        /// <summary>
        /// Stays null until Startup or InitializeEvolveApplication assigns it, and only this class
        /// can assign it.
        /// </summary>
        public static AppData AppData { get; private set; }

        /// <summary>
        /// The setter is public, so code outside this class can replace the session state that
        /// Startup created.
        /// </summary>
        public static RevitState RevitState { get; set; }

        public override Result Startup(UIApplication uiApp)
        {
            string assemblyName = uiApp.ActiveAddInId.GetAddInName();
            string assemblyGuid = uiApp.ActiveAddInId.GetGUID().ToString();
            string assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            AppData = new AppData(assemblyName, assemblyVersion, assemblyGuid);

            RevitState = RevitState.InitializeRevitState(uiApp);

            // The update lookup runs at startup, before the ribbon exists; a failed lookup leaves
            // IsUpdateAvailable false and LatestVersion "Unknown".
            AppData.IsUpdateAvailable = CheckForUpdates(AppData.Version, out var latestVersion);
            AppData.LatestVersion = latestVersion;

            // Passing true makes the ribbon part of startup, so Startup returns Failed if building
            // the ribbon throws.
            return InitializeEvolveApplication(uiApp, true);
        }

        /// <summary>
        /// Nothing is released here; AppData and RevitState keep their values.
        /// </summary>
        public override Result Shutdown()
        {
            return Result.Succeeded;
        }

        /// <summary>
        /// When called without a prior Startup, RevitState is not created here and no update check
        /// runs.
        /// </summary>
        public static Result InitializeEvolveApplication(UIApplication uiApp, bool initializeRibbon)
        {
            try
            {
                // The null check keeps an AppData built by Startup, including its update fields,
                // rather than rebuilding it.
                if (AppData == null)
                {
                    string assemblyName = uiApp.ActiveAddInId.GetAddInName();
                    string assemblyGuid = uiApp.ActiveAddInId.GetGUID().ToString();
                    string assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                    AppData = new AppData(assemblyName, assemblyVersion, assemblyGuid);
                }
                // The queued action does nothing; any exception from enqueueing goes to the catch
                // below and turns the result into Failed.
                RevitExecutionQueue.Enqueue(() => { }, ThreadRouter.Main);

                if (initializeRibbon)
                {
                    // Callers that pass false get AppData and the queue call but no buttons.
                    InitializeRibbon(uiApp);
                }

                return Result.Succeeded;
            }
            catch (Exception e)
            {
                // Every exception in the try, ribbon building included, is written to the console
                // rather than rethrown, so Revit only sees Result.Failed.
                Console.WriteLine(e);
                return Result.Failed;
            }
        }

        /// <summary>
        /// Builds seven groups in source order: groups with one command go through AddButtons, and
        /// the groups with two or three related commands go through AddSplitButton.
        /// </summary>
        private static void InitializeRibbon(UIApplication uiApp)
        {
            // Each RibbonButton<T> ties the button to the command type T, and the object
            // initializer sets only its label and tooltip.
            List<RibbonButton> viewTools = new List<RibbonButton>()
            {
                new RibbonButton<Bento.PointCloudTools.Revit.Commands.TogglePointCloudVisibility>()
                {
                    Text = "Viz Toggle",
                    Tooltip = "Shows/Hides Point Clouds",
                },
            };

            // Every group passes the same panel-name constant and the string "RalveZo". Changing
            // either in only one call would put that group somewhere else.
            RibbonHelper.AddButtons(uiApp, viewTools, BentoStaticRefs.BentoRibbonPanelName_Tools, "RalveZo");

            // Renumber Views Split Button
            List<RibbonButton> viewButtons = new List<RibbonButton>()
            {
                new RibbonButton<Bento.RenumberViews.Revit.Commands.UpdateDetailNumber>()
                {
                    // Environment.NewLine splits the label over two lines, here "Renumber" above
                    // "Single View".
                    Text = $"Renumber{Environment.NewLine}Single View",
                    Tooltip = "Update the Detail Number of the selected View, while also incrimenting" +
                              " the Detail Numbers of any other Views with overlapping Detail" +
                              " Numbers on the same sheet.",
                },
                new RibbonButton<Bento.RenumberViews.Revit.Commands.UpdateAllDetailNumbers>()
                {
                    Text = $"Renumber{Environment.NewLine}All Views",
                    Tooltip = $"Renumber all views on sheet based on a starting value and " +
                              $"their current detial number order",
                }
            };
            // The same string is passed for both text arguments, so the split button shows one
            // name for both.
            RibbonHelper.AddSplitButton(uiApp, viewButtons, "Renumber Views", "Renumber Views", BentoStaticRefs.BentoRibbonPanelName_Tools, "RalveZo");

            // Renumber Grids Split Button
            List<RibbonButton> gridButtons = new List<RibbonButton>()
            {
                new RibbonButton<Bento.RenumberColumns.Revit.Commands.RenumberColumnsCommand>()
                {
                    Text = $"Renumber{Environment.NewLine}Grids",
                    Tooltip = $"Update the number of a Column Grid, while also incrimenting" +
                              $" the numbers of any other Column Grids with conflicting numbers",
                },
            };
            // This group has a single command, so it goes through AddButtons instead of a split
            // button.
            RibbonHelper.AddButtons(uiApp, gridButtons, BentoStaticRefs.BentoRibbonPanelName_Tools, "RalveZo");

            // Open Selected Views
            List<RibbonButton> openButtons = new List<RibbonButton>()
            {
                new RibbonButton<Bento.OpenSelectedViews.Revit.Commands.OpenSeletedViews>()
                {
                    Text = $"Open Selected{Environment.NewLine}Views",
                    Tooltip = $"Open, tile, and group selected views." +
                              $" All other views will be closed.",
                },
                new RibbonButton<Bento.OpenSelectedViews.Revit.Commands.OpenUi>()
                {
                    Text = $"Open Selected{Environment.NewLine}Views With Options",
                    Tooltip = $"Open selected views, sheets and schedules with optiona to close" +
                              $" unselected views, and group and tile opened views by view type.",
                }
            };
            // Groups the quick command and the one with options under one split button, in list
            // order.
            RibbonHelper.AddSplitButton(uiApp, openButtons, "Open Selected Views","Open Selected Views", BentoStaticRefs.BentoRibbonPanelName_Tools, "RalveZo");

            // Model Size
            List<RibbonButton> modelSizeButtons = new List<RibbonButton>()
            {
                new RibbonButton<Bento.ModelSize.Revit.Commands.ModelSize>()
                {
                    Text = $"Model Size",
                    Tooltip = $"See the size of the current Revit Model." +
                              $" Works for local, workshared, and cloud models." +
                              $" Shows the actual file size, not the 'bloated' size shown on BIM 360.",
                },
            };
            // Single command, added as a plain button to the same tools panel.
            RibbonHelper.AddButtons(uiApp, modelSizeButtons, BentoStaticRefs.BentoRibbonPanelName_Tools, "RalveZo");

            // Ceiling Generator
            List<RibbonButton> ceilingGeneratorButtons = new List<RibbonButton>()
            {
                new RibbonButton<Bento.CeilingGenerator.Revit.Commands.CreateCeilingsFromRooms>()
                {
                    Text = $"Ceiling{Environment.NewLine}Generator",
                    Tooltip = $"Generate ceilings for selected rooms.",
                },
            };
            // Single command, added as a plain button, like the model size group.
            RibbonHelper.AddButtons(uiApp, ceilingGeneratorButtons, BentoStaticRefs.BentoRibbonPanelName_Tools, "RalveZo");

            // About Button
            List<RibbonButton> aboutButtons = new List<RibbonButton>()
            {
                new RibbonButton<Bento.About.Revit.Commands.About>()
                {
                    Text = $"About{Environment.NewLine}Bento",
                    Tooltip = $"Launches the Bento Forum, which contains community dialog and more" +
                              $" information about the Chaos Bento Revit Add-In. Also checks for updates.",
                },
                new RibbonButton<Bento.AboutRalveZo.Revit.Commands.AboutRalveZo>()
                {
                    Text = $"About{Environment.NewLine}RalveZo",
                    Tooltip = $"Launches RalveZo's webpage.",
                },
                new RibbonButton<Bento.Logout.Revit.Commands.Logout>()
                {
                    Text = $"Logout",
                    Tooltip = $"Log out of the current CalviDex Bento account." +
                              $" Note that this may also log out from any other open RalveZo" +
                              $" applications or Add-Ins.",
                },
            };
            // This is the last group added, so its split button comes after all the tool buttons.
            RibbonHelper.AddSplitButton(uiApp, aboutButtons, "About Bento","About Bento", BentoStaticRefs.BentoRibbonPanelName_Tools, "RalveZo");
        }

        /// <summary>
        /// Returns true only when a latest version was found and it is newer than the running one;
        /// the out value is always set, either to the lookup result or to "Unknown".
        /// </summary>
        private static bool CheckForUpdates(string currentVersionNumber, out string latestAvailableVersionNumber)
        {
            latestAvailableVersionNumber = UpdateCheckerUtilities.GetLatestVersion();

            // A null result is the only failure case; it is reported as no update rather than as
            // an error.
            if (latestAvailableVersionNumber == null)
            {
                latestAvailableVersionNumber = "Unknown";
                return false;
            }

            return UpdateCheckerUtilities.IsFirstVersionNewer(latestAvailableVersionNumber, currentVersionNumber);
        }
    }

    /// <summary>
    /// Holds the Revit session and its license manager.
    /// </summary>
    public class RevitState
    {
        public UIApplication UiApp { get; private set; }
        /// <summary>
        /// Read from UiApp on every access, so it follows whichever document is currently active
        /// rather than the one active at startup.
        /// </summary>
        public UIDocument CurrentUIDocument => UiApp.ActiveUIDocument;
        /// <summary>
        /// The null-conditional operator gives null instead of throwing when no document is open.
        /// </summary>
        public Document CurrentDocument => CurrentUIDocument?.Document;
        /// <summary>
        /// Also null when no document is open, through the same chain.
        /// </summary>
        public View CurrentActiveView => CurrentUIDocument?.ActiveView;

        /// <summary>
        /// Get-only, captured once in the constructor from the main Revit window.
        /// </summary>
        public IntPtr RevitWindowHandle { get; }

        public LicenseStateManager LicenseManager { get; }


        private RevitState()
        {
        }

        /// <summary>
        /// Private, so instances can only come from InitializeRevitState.
        /// </summary>
        private RevitState(UIApplication uiApp)
        {
            UiApp = uiApp;
            RevitWindowHandle = UiApp.MainWindowHandle;
            // Uses the window handle captured on the line above, so that assignment has to come
            // first.
            LicenseManager = new LicenseStateManager(ProductIds.Bento, RevitWindowHandle, LicensingUrlType.ProductionUrls);
        }

        /// <summary>
        /// Each call builds a new instance with its own license manager, and Startup stores that
        /// instance in BentoExtApp.RevitState.
        /// </summary>
        public static RevitState InitializeRevitState(UIApplication uiApp)
        {
            return new RevitState(uiApp);
        }
    }
}
