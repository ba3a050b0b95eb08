// Stand-in for the Revit API (Autodesk.Revit.ApplicationServices and Autodesk.Revit.UI): the running session, its documents, views, ribbon, dialogs, posted commands and external events.
//
// How to use the stand-in from tests and the host
// ------------------------------------------------
// Rule: members shaped like Revit's behave like Revit's (a model change needs an open Transaction and
// a RollBack undoes it). Members marked "Host/test" in their doc comment (and element constructors,
// View.Scale and the view directions) are the stand-in's own setup members; they need no transaction
// (inside an open one they are undone by its rollback too).
//
// Session (all state lives on the Application; every UIApplication made from it shares it; the
// Application made last is Application.Current, which TaskDialog and
// ComponentManager.Ribbon use):
//   var app = new Autodesk.Revit.ApplicationServices.Application(new AddInId(guid, "Bento"), "2024", "24.0.4.427", "tester");
//   var uiapp = new UIApplication(app);             // app.MainWindowHandle, app.LoginUserId are settable
// Document (the first document made becomes the active one; OpenDocumentFile opens an existing file):
//   var doc = new Document(app, "Project1", @"C:\models\p.rvt");   // doc.PathName / Title settable
//   doc.SetWorkshared(@"\\server\central.rvt", centralGuid);  doc.SetCloudModel(projectGuid, modelGuid);
//   var uidoc = uiapp.ActiveUIDocument;             // or new UIDocument(doc)
// Model (constructors add the element to the document, ids in order):
//   var l1 = new Level(doc, "Level 1", 0.0);
//   var plan = new ViewPlan(doc, l1, "Level 1 Plan");               // ViewType.FloorPlan; CeilingPlan etc. by argument
//   var section = new ViewSection(doc, "Section 1");                // or ViewType.Elevation / Detail
//   var legend = new View(doc, ViewType.Legend, "Legend 1");        // schedules: new View(doc, ViewType.Schedule, "Doors")
//   var v3d = new View3D(doc, "{3D}");  var vft = new ViewFamilyType(doc, "3D View", ViewFamily.ThreeDimensional);
//   var template = new ViewPlan(doc, null, "Plan Template", ViewType.FloorPlan, isTemplate: true);
//   var sheet = new ViewSheet(doc, "A101", "Plans");  sheet.Outline = new BoundingBoxUV(0, 0, 3, 2);
//   var vp = sheet.PlaceView(plan, new XYZ(1, 1, 0), "1");         // detail number optional (next free number)
//   (inside a transaction, Viewport.Create(doc, sheet.Id, plan.Id, point) is the Revit way)
//   vp.SetLabelOutline(new Outline(min, max));  vp.SetBoundingBox(box);  plan.Scale / CropBox for computed boxes
//   new Grid(doc, "A", Line.CreateBound(p0, p1));
//   var room = new Room(doc, l1, "Office", "101", unboundedHeight: 10);  room.SetBoundary(CurveLoop.Create(lines));
//   new CeilingType(doc, "2x2 ACT");  new FillPatternElement(doc, "<Solid fill>", FillPatternTarget.Drafting, true);
//   new FilledRegionType(doc, "Solid Black");  new Wall(doc, new WallType(doc, "Generic 8\""), l1, line, 10);
//   var fam = new Family(doc, "Title Block", BuiltInCategory.OST_TitleBlocks); new FamilyInstance(doc, new FamilySymbol(doc, fam, "A1"), ownerView: sheet);
//   el.AddParameter(BuiltInParameter.X or "Name", StorageType.String, value); el.SetBoundingBox(box); el.Geometry = new GeometryElement(objs);
//   new FamilyInstance(doc, doorSymbol, point, host: wall);   var pbp = new Element(doc, "Project Base Point", BuiltInCategory.OST_ProjectBasePoint);
//   fam.FamilyDocument = new Document(app, "Title Block", "", isFamilyDocument: true);   // what EditFamily returns
//   new RevitLinkInstance(doc, new RevitLinkType(doc, "Link", ModelPathUtils.ConvertUserVisiblePathToModelPath(path)), linkDoc);
//   in a transaction: var r = plan.GetViewRange(); r.SetOffset(PlanViewPlane.CutPlane, 4); plan.SetViewRange(r);
//   in a transaction: doc.PostFailure(FailureSeverity.Warning, "text", resolutions...)  (handled at Commit by the preprocessor)
//   Elements, parameters and view state set by the add-in are read back through Revit's own getters,
//   e.g. plan.GetElementOverrides(id), view.get_Parameter(BuiltInParameter.VIEWPORT_DETAIL_NUMBER).AsString().
// Point-cloud visibility: plan.ArePointCloudsHidden (set in a transaction); a template controls it
//   while plan.ViewTemplateId names the template and the template's
//   GetNonControlledTemplateParameterIds() lacks VIEW_POINT_CLOUD_APP_VISIBILITY (the default);
//   plan.TemporaryViewModes.IsModeActive(TemporaryViewMode.TemporaryViewProperties) tells the temporary mode.
//   (Point clouds are not elements here; BuiltInCategory.OST_PointClouds exists for category lookups.)
// UI:
//   uidoc.ActiveView = plan;                    // opens (if needed) and activates; doc.ActiveView follows
//   uidoc.GetOpenUIViews(); uiView.Close();     // closing the document's last open view throws
//   uiView.ZoomAndCenterRectangle(c1, c2); uiView.SetWindowRectangle(new Rectangle(l, t, r, b));   // for cursor/screen helpers
//   uidoc.Selection.SetElementIds(ids);         // selection
//   uidoc.Selection.QueuePick(vp);              // next PickObject answer; none left -> OperationCanceledException
//   uidoc.Selection.Prompts                     // prompts shown by pick calls
//   app.DialogAnswers.Enqueue(TaskDialogResult.No);   // next TaskDialog answer; else its default button
//   app.DialogsShown                            // TaskDialogs shown (Title, MainInstruction, MainContent, ExpandedContent, CommonButtons, CommandLinks, Result)
//   app.PostedCommands                          // RevitCommandIds posted (Name, PostableCommand)
//   app.Ribbon.Tabs / uiapp.GetRibbonPanels(tab) -> panel.GetItems() -> PushButton.Data / SplitButton.GetItems()
// Start-up and idle:
//   var uic = new UIControlledApplication(app);  new BentoExtApp().OnStartup(uic);
//   app.ControlledApplication.RaiseApplicationInitialized();   // sender is app
//   app.RunIdleStep();                          // runs the posted command, then each raised ExternalEvent once; returns how many ran
// Commands: new SomeCommand().Execute(new ExternalCommandData { Application = uiapp }, ref message, new ElementSet());
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Windows;

namespace Autodesk.Revit.ApplicationServices
{
    /// <summary>The running Revit session and everything its UI side records.</summary>
    public class Application
    {
        private readonly List<Document> documents = new List<Document>();
        internal readonly Dictionary<string, List<UI.RibbonPanel>> panels = new Dictionary<string, List<UI.RibbonPanel>>();
        internal readonly List<TaskDialog> dialogsShown = new List<TaskDialog>();
        internal readonly List<RevitCommandId> postedCommands = new List<RevitCommandId>();
        internal RevitCommandId pendingCommand;
        /// <summary>External events belong to the process, not to one session: every session's idle step runs them.</summary>
        internal static readonly List<ExternalEvent> events = new List<ExternalEvent>();

        /// <summary>Host/test: starts a session with the add-in that is running; it becomes Application.Current.</summary>
        public Application(AddInId activeAddInId, string versionNumber = "2024", string versionBuild = "24.0.4.427", string username = "")
        {
            ActiveAddInId = activeAddInId;
            VersionNumber = versionNumber;
            VersionBuild = versionBuild;
            Username = username;
            ControlledApplication = new ControlledApplication(this);
            Ribbon = new RibbonControl();
            Current = this;
        }

        /// <summary>The session made last.</summary>
        public static Application Current { get; private set; }

        public string VersionNumber { get; set; }
        public string VersionBuild { get; set; }
        public string Username { get; set; }
        public string LoginUserId { get; set; } = "";
        public AddInId ActiveAddInId { get; set; }
        public IntPtr MainWindowHandle { get; set; } = IntPtr.Zero;
        public Creation.Application Create { get; } = new Creation.Application();
        public ControlledApplication ControlledApplication { get; }
        public RibbonControl Ribbon { get; }

        public DocumentSet Documents => new DocumentSet(documents);

        /// <summary>The document the user works in; the first document opened, or the one whose view was activated last.</summary>
        public Document ActiveDocument { get; set; }

        /// <summary>Opens a model file (it must exist); an already open file is returned as it is.</summary>
        public Document OpenDocumentFile(string fileName)
        {
            var open = documents.FirstOrDefault(d => string.Equals(d.PathName, fileName, StringComparison.OrdinalIgnoreCase));
            if (open != null) return open;
            if (!File.Exists(fileName)) throw new FileNotFoundException("The model file does not exist.", fileName);
            return new Document(this, Path.GetFileNameWithoutExtension(fileName), fileName);
        }

        internal void AddDocument(Document document)
        {
            documents.Add(document);
            if (ActiveDocument == null) ActiveDocument = document;
        }

        internal void RemoveDocument(Document document) => documents.Remove(document);

        /// <summary>Host/test: answers for the next task dialogs, in order.</summary>
        public Queue<TaskDialogResult> DialogAnswers { get; } = new Queue<TaskDialogResult>();

        /// <summary>The task dialogs shown, in order.</summary>
        public IList<TaskDialog> DialogsShown => dialogsShown.ToList();

        /// <summary>The commands posted, in order.</summary>
        public IList<RevitCommandId> PostedCommands => postedCommands.ToList();

        /// <summary>Host/test: Revit's idle step. The posted command runs, then every raised external event runs once (one raised again meanwhile waits for the next step).</summary>
        public int RunIdleStep()
        {
            pendingCommand = null;
            var due = events.Where(e => e.raised).ToList();
            foreach (var e in due) e.raised = false;
            var ui = new UIApplication(this);
            foreach (var e in due) e.handler.Execute(ui);
            return due.Count;
        }
    }

    public class ControlledApplication
    {
        private readonly Application application;
        internal ControlledApplication(Application application) { this.application = application; }

        public string VersionNumber => application.VersionNumber;
        public event EventHandler<ApplicationInitializedEventArgs> ApplicationInitialized;

        /// <summary>Host/test: Revit has finished starting; raised with the session's Application as sender.</summary>
        public void RaiseApplicationInitialized() => ApplicationInitialized?.Invoke(application, new ApplicationInitializedEventArgs());
    }
}

namespace Autodesk.Revit.DB
{
    public class DocumentSet : IEnumerable
    {
        private readonly List<Document> items;
        internal DocumentSet(IEnumerable<Document> items) { this.items = items.ToList(); }
        public int Size => items.Count;
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }
}

namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public class AddInId
    {
        private readonly Guid guid;
        private readonly string name;
        public AddInId(Guid guid, string addInName = "") { this.guid = guid; name = addInName; }
        public Guid GetGUID() => guid;
        public string GetAddInName() => name;
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommandAvailability
    {
        bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories);
    }

    public class ExternalCommandData
    {
        public UIApplication Application { get; set; }
    }

    public class UIControlledApplication
    {
        private readonly ApplicationServices.Application application;

        /// <summary>Host/test: what Revit hands the add-in's OnStartup.</summary>
        public UIControlledApplication(ApplicationServices.Application application) { this.application = application; }

        public ApplicationServices.ControlledApplication ControlledApplication => application.ControlledApplication;
        public AddInId ActiveAddInId => application.ActiveAddInId;
        public IntPtr MainWindowHandle => application.MainWindowHandle;
    }

    /// <summary>The session's UI; made from its Application, it shares all of that session's state.</summary>
    public class UIApplication
    {
        public UIApplication(ApplicationServices.Application application) { Application = application ?? throw new ArgumentNullException(nameof(application)); }

        public ApplicationServices.Application Application { get; }
        public UIDocument ActiveUIDocument => Application.ActiveDocument == null ? null : new UIDocument(Application.ActiveDocument);
        public IntPtr MainWindowHandle => Application.MainWindowHandle;
        public AddInId ActiveAddInId => Application.ActiveAddInId;

        public void CreateRibbonTab(string tabName)
        {
            if (string.IsNullOrEmpty(tabName)) throw new ArgumentException("The tab name must not be empty.", nameof(tabName));
            if (Application.Ribbon.tabs.Any(t => t.Title == tabName)) throw new ArgumentException("A ribbon tab named '" + tabName + "' already exists.", nameof(tabName));
            Application.Ribbon.tabs.Add(new RibbonTab(tabName));
            Application.panels[tabName] = new List<RibbonPanel>();
        }

        public List<RibbonPanel> GetRibbonPanels(string tabName) => PanelsOf(tabName).ToList();

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            var panels = PanelsOf(tabName);
            if (panels.Any(p => p.Name == panelName)) throw new ArgumentException("Tab '" + tabName + "' already has a panel named '" + panelName + "'.", nameof(panelName));
            var panel = new RibbonPanel(tabName, panelName);
            panels.Add(panel);
            return panel;
        }

        private List<RibbonPanel> PanelsOf(string tabName) =>
            Application.panels.TryGetValue(tabName ?? "", out var list) ? list : throw new ArgumentException("There is no ribbon tab named '" + tabName + "'.", nameof(tabName));

        /// <summary>A command can be posted when none is waiting to run.</summary>
        public bool CanPostCommand(RevitCommandId commandId) => commandId != null && Application.pendingCommand == null;

        /// <summary>Queues the command; it runs at the next idle step.</summary>
        public void PostCommand(RevitCommandId commandId)
        {
            if (!CanPostCommand(commandId)) throw new InvalidOperationException("Another command is already posted.");
            Application.pendingCommand = commandId;
            Application.postedCommands.Add(commandId);
        }
    }

    public enum PostableCommand { TileWindows }

    public class RevitCommandId
    {
        private RevitCommandId(PostableCommand command) { PostableCommand = command; Name = command.ToString(); }
        public PostableCommand PostableCommand { get; }
        public string Name { get; }
        public static RevitCommandId LookupPostableCommandId(PostableCommand postableCommand) => new RevitCommandId(postableCommand);
        public override string ToString() => Name;
    }

    /// <summary>A document's UI: its open views (the last activated is the active one) and its selection.</summary>
    public class UIDocument
    {
        public UIDocument(Document document) { Document = document ?? throw new ArgumentNullException(nameof(document)); }

        public Document Document { get; }
        public UIApplication Application => new UIApplication(Document.Application);
        public Autodesk.Revit.UI.Selection.Selection Selection => Document.selection;

        /// <summary>Setting it opens the view when needed and makes it (and this document) active.</summary>
        public View ActiveView
        {
            get => Document.ActiveView;
            set
            {
                if (value == null || value.Document != Document) throw new ArgumentException("The view is not in this document.", nameof(value));
                if (Document.IsModifiable) throw new InvalidOperationException("The active view cannot be changed while a transaction is open.");
                if (value.IsTemplate) throw new ArgumentException("A view template cannot be opened.", nameof(value));
                if (value.ViewType == ViewType.Internal || value.ViewType == ViewType.ProjectBrowser || value.ViewType == ViewType.SystemBrowser || value.ViewType == ViewType.Undefined)
                    throw new ArgumentException("This view cannot be opened.", nameof(value));
                Document.openViews.Remove(value.Id);
                Document.openViews.Add(value.Id);
                Document.Application.ActiveDocument = Document;
            }
        }

        public IList<UIView> GetOpenUIViews() => Document.openViews.Where(id => Document.GetElement(id) is View).Select(id => new UIView(Document, id)).ToList();
    }

    /// <summary>An open view's window.</summary>
    public class UIView
    {
        private readonly Document document;
        internal UIView(Document document, ElementId viewId) { this.document = document; ViewId = viewId; }

        public ElementId ViewId { get; }

        /// <summary>Closes the view's window; the document's last open view cannot be closed.</summary>
        public bool Close()
        {
            if (!document.openViews.Contains(ViewId)) throw new InvalidOperationException("The view is not open.");
            if (document.openViews.Count(id => document.GetElement(id) is View) <= 1) throw new InvalidOperationException("The last open view of a document cannot be closed.");
            document.openViews.Remove(ViewId);
            return true;
        }

        /// <summary>Lower-left and upper-right corners of the visible area, as last zoomed to.</summary>
        public IList<XYZ> GetZoomCorners() =>
            document.zoomCorners.TryGetValue(ViewId, out var c) ? c.ToList() : throw new NotSupportedException("UIView.GetZoomCorners: the view has not been zoomed (ZoomAndCenterRectangle) in the stand-in.");

        public void ZoomAndCenterRectangle(XYZ viewCorner1, XYZ viewCorner2)
        {
            document.zoomCorners[ViewId] = new[] { new XYZ(Math.Min(viewCorner1.X, viewCorner2.X), Math.Min(viewCorner1.Y, viewCorner2.Y), Math.Min(viewCorner1.Z, viewCorner2.Z)),
                new XYZ(Math.Max(viewCorner1.X, viewCorner2.X), Math.Max(viewCorner1.Y, viewCorner2.Y), Math.Max(viewCorner1.Z, viewCorner2.Z)) };
        }

        public Rectangle GetWindowRectangle() =>
            document.windowRectangles.TryGetValue(ViewId, out var r) ? r : throw new NotSupportedException("UIView.GetWindowRectangle: no window rectangle is stored for the view.");

        /// <summary>Host/test: where the view's window sits on the screen.</summary>
        public void SetWindowRectangle(Rectangle rectangle) => document.windowRectangles[ViewId] = rectangle;
    }

    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);
        string GetName();
    }

    public enum ExternalEventRequest { Accepted, Pending, Denied, TimedOut }

    /// <summary>Raise marks the event; the session's idle step runs the handler once and clears the mark.</summary>
    public class ExternalEvent : IDisposable
    {
        internal readonly IExternalEventHandler handler;
        internal bool raised;
        private bool disposed;

        private ExternalEvent(IExternalEventHandler handler) { this.handler = handler; }

        public static ExternalEvent Create(IExternalEventHandler handler)
        {
            if (handler == null) throw new ArgumentNullException(nameof(handler));
            var e = new ExternalEvent(handler);
            ApplicationServices.Application.events.Add(e);
            return e;
        }

        public bool IsPending => raised;

        public ExternalEventRequest Raise()
        {
            if (disposed) return ExternalEventRequest.Denied;
            if (raised) return ExternalEventRequest.Pending;
            raised = true;
            return ExternalEventRequest.Accepted;
        }

        public void Dispose()
        {
            disposed = true;
            raised = false;
            ApplicationServices.Application.events.Remove(this);
        }
    }
}
