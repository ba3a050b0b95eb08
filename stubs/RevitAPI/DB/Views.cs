// Stand-in for the Revit API (Autodesk.Revit.DB): views, view templates, temporary view modes, sheets, viewports and detail numbers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum ViewType
    {
        Undefined, FloorPlan, CeilingPlan, Elevation, ThreeD, Schedule, DrawingSheet, ProjectBrowser, Report, DraftingView, Legend,
        SystemBrowser, EngineeringPlan, AreaPlan, Section, Detail, CostReport, LoadsReport, PresureLossReport, ColumnSchedule,
        PanelSchedule, Walkthrough, Rendering, SystemsAnalysisReport, Internal,
    }

    public enum ViewFamily { Invalid, ThreeDimensional, Walkthrough, FloorPlan, CeilingPlan, Elevation, Section, Detail, Drafting, Legend, Schedule, Sheet, AreaPlan, StructuralPlan }
    public enum TemporaryViewMode { RevealHiddenElements, TemporaryHideIsolate, WorksharingDisplay, TemporaryViewProperties, RevealConstraints }
    public enum PlanViewPlane { TopClipPlane, CutPlane, BottomClipPlane, UnderlayBottom, ViewDepthPlane }

    public class Color
    {
        public Color(byte red, byte green, byte blue) { Red = red; Green = green; Blue = blue; }
        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }
        public override string ToString() => "(" + Red + ", " + Green + ", " + Blue + ")";
    }

    public class OverrideGraphicSettings
    {
        public Color ProjectionLineColor { get; private set; }
        public int ProjectionLineWeight { get; private set; } = -1;
        public OverrideGraphicSettings SetProjectionLineColor(Color color) { ProjectionLineColor = color; return this; }
        public OverrideGraphicSettings SetProjectionLineWeight(int lineWeight) { ProjectionLineWeight = lineWeight; return this; }
    }

    public class TemporaryViewModes
    {
        private readonly View view;
        internal TemporaryViewModes(View view) { this.view = view; }

        /// <summary>Temporary modes exist for graphical, non-template views.</summary>
        public bool IsModeAvailable(TemporaryViewMode mode) => view.CanUseTemporaryVisibilityModes();
        /// <summary>
        /// This stub tracks only temporary view properties and temporary hide/isolate, so every
        /// other mode reads as inactive, while Revit reports each mode's real state.
        /// IsModeAvailable above also ignores its mode argument, which Revit answers mode by mode.
        /// </summary>
        public bool IsModeActive(TemporaryViewMode mode) => mode == TemporaryViewMode.TemporaryViewProperties ? view.temporaryPropertiesOn : mode == TemporaryViewMode.TemporaryHideIsolate && view.isolated.Count > 0;
    }

    public class PlanViewRange
    {
        internal Dictionary<PlanViewPlane, double> offsets = new Dictionary<PlanViewPlane, double>();
        internal PlanViewRange Copy() => new PlanViewRange { offsets = new Dictionary<PlanViewPlane, double>(offsets) };

        public double GetOffset(PlanViewPlane planViewPlane) => offsets.TryGetValue(planViewPlane, out var o) ? o : throw new InvalidOperationException("No offset is set for the " + planViewPlane + " of this view range.");
        public void SetOffset(PlanViewPlane planViewPlane, double offset) => offsets[planViewPlane] = offset;
    }

    /// <summary>A view. Host/test makes one with the constructor (schedules and legends are plain Views of that type).</summary>
    public class View : Element
    {
        internal ElementId templateId = ElementId.InvalidElementId;
        internal bool pointCloudsHidden, cropActive, cropVisible, temporaryPropertiesOn;
        internal ElementId temporaryTemplateId = ElementId.InvalidElementId;
        internal HashSet<int> nonControlled = new HashSet<int>();
        internal List<ElementId> isolated = new List<ElementId>();
        internal Dictionary<ElementId, OverrideGraphicSettings> overrides = new Dictionary<ElementId, OverrideGraphicSettings>();
        internal BoundingBoxXYZ cropBox;
        internal CurveLoop cropShape;
        private SketchPlane sketchPlane;
        private ElementId analysisStyle = ElementId.InvalidElementId;
        internal object spatialFieldManager;

        /// <summary>
        /// Revit's View has no public constructor, and views there come from the static Create
        /// methods of the view classes. This stub lets the host build any view directly, templates
        /// included.
        /// </summary>
        public View(Document document, ViewType viewType, string name, bool isTemplate = false)
            : base(document, name, viewType == ViewType.Schedule ? BuiltInCategory.OST_Schedules : viewType == ViewType.DrawingSheet ? BuiltInCategory.OST_Sheets : BuiltInCategory.OST_Views)
        {
            ViewType = viewType;
            IsTemplate = isTemplate;
            TemporaryViewModes = new TemporaryViewModes(this);
            if (IsCroppable)
            {
                AddParameter(BuiltInParameter.VIEWER_VOLUME_OF_INTEREST_CROP, StorageType.ElementId, ElementId.InvalidElementId);
                AddParameter(BuiltInParameter.VIEWER_ANNOTATION_CROP_ACTIVE, StorageType.Integer, 0, false, SpecTypeId.Boolean.YesNo);
            }
        }

        public ViewType ViewType { get; }
        public bool IsTemplate { get; }
        /// <summary>Scale and orientation: the host may set them without a transaction (Revit derives the directions from the view).</summary>
        public int Scale { get; set; } = 100;
        public XYZ ViewDirection { get; set; } = XYZ.BasisZ;
        public XYZ RightDirection { get; set; } = XYZ.BasisX;
        public XYZ UpDirection { get; set; } = XYZ.BasisY;
        public XYZ Origin { get; set; } = XYZ.Zero;
        public TemporaryViewModes TemporaryViewModes { get; }

        internal bool IsCroppable => new[] { ViewType.FloorPlan, ViewType.CeilingPlan, ViewType.AreaPlan, ViewType.EngineeringPlan, ViewType.Section, ViewType.Elevation, ViewType.Detail, ViewType.ThreeD }.Contains(ViewType);
        internal bool IsGraphical => !new[] { ViewType.Schedule, ViewType.DrawingSheet, ViewType.ProjectBrowser, ViewType.SystemBrowser, ViewType.Report, ViewType.CostReport, ViewType.LoadsReport, ViewType.PresureLossReport, ViewType.ColumnSchedule, ViewType.PanelSchedule, ViewType.SystemsAnalysisReport, ViewType.Internal, ViewType.Undefined }.Contains(ViewType);

        public ElementId ViewTemplateId
        {
            get => templateId;
            set
            {
                if (value != ElementId.InvalidElementId && !(Document.GetElement(value) is View t && t.IsTemplate)) throw new ArgumentException("The id is not a view template.", nameof(value));
                if (IsTemplate) throw new InvalidOperationException("A view template cannot have a view template.");
                Document.Modify(() => templateId, v => templateId = (ElementId)v, value);
            }
        }

        /// <summary>The template that controls this view's template parameters now (none while temporary view properties are on, unless a temporary template was given).</summary>
        private View ControllingTemplate => Document.GetElement(temporaryPropertiesOn ? temporaryTemplateId : templateId) is View t && t.IsTemplate ? t : null;

        private bool Controlled(BuiltInParameter p) => ControllingTemplate is View t && !t.nonControlled.Contains((int)p);

        /// <summary>Follows the view template when the template controls point cloud visibility; setting it then changes nothing.</summary>
        public bool ArePointCloudsHidden
        {
            get => Controlled(BuiltInParameter.VIEW_POINT_CLOUD_APP_VISIBILITY) ? ControllingTemplate.pointCloudsHidden : pointCloudsHidden;
            set
            {
                Document.EnsureModifiable();
                if (Controlled(BuiltInParameter.VIEW_POINT_CLOUD_APP_VISIBILITY)) return;
                Document.Modify(() => pointCloudsHidden, v => pointCloudsHidden = (bool)v, value);
            }
        }

        public ICollection<ElementId> GetNonControlledTemplateParameterIds()
        {
            if (!IsTemplate) throw new InvalidOperationException("The view is not a template.");
            return nonControlled.Select(i => new ElementId(i)).ToList();
        }

        public void SetNonControlledTemplateParameterIds(ICollection<ElementId> newSet)
        {
            if (!IsTemplate) throw new InvalidOperationException("The view is not a template.");
            Document.Modify(() => nonControlled, v => nonControlled = (HashSet<int>)v, new HashSet<int>(newSet.Select(i => i.IntegerValue)));
        }

        public bool CanUseTemporaryVisibilityModes() => IsGraphical && !IsTemplate;

        /// <summary>Lets the view leave its template; <paramref name="templateId"/> is used as the temporary template when it names one.</summary>
        public bool EnableTemporaryViewPropertiesMode(ElementId templateId)
        {
            if (!CanUseTemporaryVisibilityModes()) throw new InvalidOperationException("Temporary view properties are not available in this view.");
            if (templateId != null && templateId != ElementId.InvalidElementId && !(Document.GetElement(templateId) is View t && t.IsTemplate)) throw new ArgumentException("The id is neither a view template nor InvalidElementId.", nameof(templateId));
            Document.Modify(() => temporaryTemplateId, v => temporaryTemplateId = (ElementId)v, templateId ?? ElementId.InvalidElementId);
            Document.Modify(() => temporaryPropertiesOn, v => temporaryPropertiesOn = (bool)v, true);
            return true;
        }

        /// <summary>
        /// Only temporary view properties and temporary hide/isolate are switched off here, and
        /// other modes are left unchanged. Revit turns off whichever mode is given.
        /// </summary>
        public void DisableTemporaryViewMode(TemporaryViewMode mode)
        {
            if (mode == TemporaryViewMode.TemporaryViewProperties) Document.Modify(() => temporaryPropertiesOn, v => temporaryPropertiesOn = (bool)v, false);
            else if (mode == TemporaryViewMode.TemporaryHideIsolate) Document.Modify(() => isolated, v => isolated = (List<ElementId>)v, new List<ElementId>());
        }

        public void IsolateElementTemporary(ElementId elementId)
        {
            if (!CanUseTemporaryVisibilityModes()) throw new InvalidOperationException("Temporary hide/isolate is not available in this view.");
            Document.Modify(() => isolated, v => isolated = (List<ElementId>)v, new List<ElementId> { elementId });
        }

        public void SetElementOverrides(ElementId elementId, OverrideGraphicSettings overrideGraphicSettings)
        {
            var next = new Dictionary<ElementId, OverrideGraphicSettings>(overrides) { [elementId] = overrideGraphicSettings };
            Document.Modify(() => overrides, v => overrides = (Dictionary<ElementId, OverrideGraphicSettings>)v, next);
        }

        public OverrideGraphicSettings GetElementOverrides(ElementId elementId) => overrides.TryGetValue(elementId, out var o) ? o : new OverrideGraphicSettings();

        public BoundingBoxXYZ CropBox
        {
            get => cropBox == null ? null : new BoundingBoxXYZ { Min = cropBox.Min, Max = cropBox.Max, Enabled = cropBox.Enabled, Transform = cropBox.Transform };
            set => Document.Modify(() => cropBox, v => cropBox = (BoundingBoxXYZ)v, value);
        }

        public bool CropBoxActive { get => cropActive; set => Document.Modify(() => cropActive, v => cropActive = (bool)v, value); }
        public bool CropBoxVisible { get => cropVisible; set => Document.Modify(() => cropVisible, v => cropVisible = (bool)v, value); }

        public SketchPlane SketchPlane { get => sketchPlane; set => Document.Modify(() => sketchPlane, v => sketchPlane = (SketchPlane)v, value); }
        public ElementId AnalysisDisplayStyleId { get => analysisStyle; set => Document.Modify(() => analysisStyle, v => analysisStyle = (ElementId)v, value); }

        public ViewCropRegionShapeManager GetCropRegionShapeManager() => new ViewCropRegionShapeManager(this);

        /// <summary>The viewport that places this view on a sheet, or null.</summary>
        internal Viewport PlacingViewport => Document.Elements.OfType<Viewport>().FirstOrDefault(vp => vp.ViewId == Id);

        internal override void AddBuiltIns(List<Parameter> list)
        {
            base.AddBuiltIns(list);
            list.Add(Param(BuiltInParameter.VIEW_NAME, StorageType.String, () => Name, v => name = (string)v));
            if (IsCroppable) list.Add(Param(BuiltInParameter.VIEWER_CROP_REGION_VISIBLE, StorageType.Integer, () => cropVisible ? 1 : 0, v => cropVisible = (int)v != 0, SpecTypeId.Boolean.YesNo));
            var vp = PlacingViewport;
            if (vp != null)
            {
                // The three detail-number parameters are one value: the number of the viewport that places the view.
                foreach (var p in new[] { BuiltInParameter.VIEWPORT_DETAIL_NUMBER, BuiltInParameter.VIEWER_DETAIL_NUMBER, BuiltInParameter.VIEW_DETAIL_NUMBER })
                    list.Add(Param(p, StorageType.String, () => vp.detailNumber, v => vp.SetDetailNumber((string)v)));
                list.Add(Param(BuiltInParameter.VIEWPORT_SHEET_NUMBER, StorageType.String, () => (Document.GetElement(vp.SheetId) as ViewSheet)?.SheetNumber));
            }
        }
    }

    public class ViewPlan : View
    {
        private PlanViewRange viewRange = new PlanViewRange();
        private readonly ElementId levelId;

        public ViewPlan(Document document, Level level, string name, ViewType viewType = ViewType.FloorPlan, bool isTemplate = false) : base(document, viewType, name, isTemplate)
        {
            levelId = level?.Id ?? ElementId.InvalidElementId;
        }

        public Level GenLevel => Document.GetElement(levelId) as Level;
        public PlanViewRange GetViewRange() => viewRange.Copy();
        public void SetViewRange(PlanViewRange newViewRange) => Document.Modify(() => viewRange, v => viewRange = (PlanViewRange)v, newViewRange.Copy());
    }

    public class ViewSection : View
    {
        public ViewSection(Document document, string name, ViewType viewType = ViewType.Section, bool isTemplate = false) : base(document, viewType, name, isTemplate) { }
    }

    public class View3D : View
    {
        public View3D(Document document, string name, bool isPerspective = false, bool isTemplate = false) : base(document, ViewType.ThreeD, name, isTemplate) { IsPerspective = isPerspective; }

        public bool IsPerspective { get; }

        public static View3D CreateIsometric(Document document, ElementId viewFamilyTypeId) => Create(document, viewFamilyTypeId, false);
        public static View3D CreatePerspective(Document document, ElementId viewFamilyTypeId) => Create(document, viewFamilyTypeId, true);

        private static View3D Create(Document document, ElementId viewFamilyTypeId, bool perspective)
        {
            document.EnsureModifiable();
            if (!(document.GetElement(viewFamilyTypeId) is ViewFamilyType t) || t.ViewFamily != ViewFamily.ThreeDimensional)
                throw new ArgumentException("The id is not a 3D view family type.", nameof(viewFamilyTypeId));
            int n = document.Elements.OfType<View3D>().Count() + 1;
            return new View3D(document, "3D View " + n, perspective) { typeId = viewFamilyTypeId };
        }
    }

    public class ViewFamilyType : ElementType
    {
        public ViewFamilyType(Document document, string name, ViewFamily viewFamily) : base(document, name) { ViewFamily = viewFamily; }
        public ViewFamily ViewFamily { get; }
        public override string FamilyName => familyNames.TryGetValue(ViewFamily, out var n) ? n : ViewFamily.ToString();

        private static readonly Dictionary<ViewFamily, string> familyNames = new Dictionary<ViewFamily, string>
        {
            { ViewFamily.ThreeDimensional, "3D View" }, { ViewFamily.FloorPlan, "Floor Plan" }, { ViewFamily.CeilingPlan, "Ceiling Plan" },
            { ViewFamily.Detail, "Detail View" }, { ViewFamily.Drafting, "Drafting View" }, { ViewFamily.AreaPlan, "Area Plan" },
            { ViewFamily.StructuralPlan, "Structural Plan" },
        };
    }

    /// <summary>A sheet; sheet numbers are unique in the document.</summary>
    public class ViewSheet : View
    {
        private string sheetNumber;
        private BoundingBoxUV outline;

        /// <summary>
        /// Revit makes sheets with ViewSheet.Create from a title block type and numbers them
        /// itself. Here the caller must supply a number that is unique and not empty, together with
        /// a name.
        /// </summary>
        public ViewSheet(Document document, string sheetNumber, string name) : base(document, ViewType.DrawingSheet, name)
        {
            CheckNumber(sheetNumber);
            this.sheetNumber = sheetNumber;
        }

        public string SheetNumber
        {
            get => sheetNumber;
            set { CheckNumber(value); Document.Modify(() => sheetNumber, v => sheetNumber = (string)v, value); }
        }

        private void CheckNumber(string number)
        {
            if (string.IsNullOrEmpty(number)) throw new ArgumentException("The sheet number must not be empty.");
            if (Document.Elements.OfType<ViewSheet>().Any(s => s != this && s.sheetNumber == number)) throw new ArgumentException("Sheet number '" + number + "' is already in use.");
        }

        public string Title => "Sheet: " + SheetNumber + " - " + Name;

        /// <summary>The sheet's outline in sheet feet; the host stores it (Revit takes it from the title block).</summary>
        public BoundingBoxUV Outline
        {
            // Revit's Outline is read-only and always available, taken from the sheet. In this
            // stub, reading it before the host has stored one throws NotSupportedException.
            get => outline ?? throw new NotSupportedException("ViewSheet.Outline: no outline is stored on sheet " + SheetNumber + ".");
            set => Document.Assign(() => outline, v => outline = (BoundingBoxUV)v, value);
        }

        public ICollection<ElementId> GetAllViewports() => Viewports.Select(v => v.Id).ToList();
        public ISet<ElementId> GetAllPlacedViews() => new HashSet<ElementId>(Viewports.Select(v => v.ViewId));

        internal IEnumerable<Viewport> Viewports => Document.Elements.OfType<Viewport>().Where(v => v.SheetId == Id);

        /// <summary>Host/test: places a view on this sheet (no transaction needed), optionally with a given detail number.</summary>
        public Viewport PlaceView(View view, XYZ boxCenter, string detailNumber = null)
        {
            if (!Viewport.CanAddViewToSheet(Document, Id, view.Id)) throw new ArgumentException("The view cannot be placed on this sheet.");
            var vp = new Viewport(Document, this, view, boxCenter);
            if (detailNumber != null) Document.Assign(() => vp.detailNumber, v => vp.SetDetailNumber((string)v), detailNumber);
            return vp;
        }

        internal override void AddBuiltIns(List<Parameter> list)
        {
            base.AddBuiltIns(list);
            list.Add(Param(BuiltInParameter.SHEET_NUMBER, StorageType.String, () => sheetNumber, v => { CheckNumber((string)v); sheetNumber = (string)v; }));
        }
    }

    /// <summary>Places a view on a sheet; holds the view's detail number, unique on its sheet.</summary>
    public class Viewport : Element
    {
        internal string detailNumber;
        private XYZ boxCenter;
        private Outline labelOutline;

        internal Viewport(Document document, ViewSheet sheet, View view, XYZ boxCenter) : base(document, "", BuiltInCategory.OST_Viewports)
        {
            SheetId = sheet.Id;
            ViewId = view.Id;
            OwnerViewId = sheet.Id;
            this.boxCenter = boxCenter;
            typeId = document.GetDefaultElementTypeId(ElementTypeGroup.ViewportType);
            int n = 1;
            while (sheet.Viewports.Any(v => v != this && v.detailNumber == n.ToString())) n++;
            detailNumber = n.ToString();
        }

        public ElementId SheetId { get; }
        public ElementId ViewId { get; }
        public override string Name { get => (Document.GetElement(ViewId) as View)?.Name ?? ""; set => throw new InvalidOperationException("A viewport's name is its view's name."); }

        public static bool CanAddViewToSheet(Document document, ElementId viewSheetId, ElementId viewId) =>
            document.GetElement(viewSheetId) is ViewSheet && document.GetElement(viewId) is View v && !(v is ViewSheet) && !v.IsTemplate &&
            v.ViewType != ViewType.Schedule && (v.ViewType == ViewType.Legend || v.PlacingViewport == null);

        public static Viewport Create(Document document, ElementId viewSheetId, ElementId viewId, XYZ point)
        {
            document.EnsureModifiable();
            if (!CanAddViewToSheet(document, viewSheetId, viewId)) throw new ArgumentException("The view cannot be added to the sheet.");
            return new Viewport(document, (ViewSheet)document.GetElement(viewSheetId), (View)document.GetElement(viewId), point);
        }

        internal void SetDetailNumber(string value)
        {
            if (string.IsNullOrEmpty(value)) throw new ArgumentException("The detail number must not be empty.");
            var clash = Document.Elements.OfType<Viewport>().FirstOrDefault(v => v != this && v.SheetId == SheetId && v.detailNumber == value);
            if (clash != null) throw new ArgumentException("Detail number '" + value + "' is already used by another view on this sheet.");
            detailNumber = value;
        }

        public XYZ GetBoxCenter() => boxCenter;

        /// <summary>The box on the sheet: the stored box, else the view's crop box scaled onto the sheet around the box centre.</summary>
        internal override BoundingBoxXYZ ComputeBoundingBox(View view)
        {
            var stored = base.ComputeBoundingBox(view);
            if (stored != null) return stored;
            if (!(Document.GetElement(ViewId) is View v) || v.cropBox == null) return null;
            var half = (v.cropBox.Max - v.cropBox.Min) / (2.0 * v.Scale);
            return new BoundingBoxXYZ { Min = new XYZ(boxCenter.X - Math.Abs(half.X), boxCenter.Y - Math.Abs(half.Y), 0), Max = new XYZ(boxCenter.X + Math.Abs(half.X), boxCenter.Y + Math.Abs(half.Y), 0) };
        }

        /// <summary>The title's outline on the sheet, as the host stored it (its layout needs Revit).</summary>
        public Outline GetLabelOutline() => labelOutline ?? throw new NotSupportedException("Viewport.GetLabelOutline: no label outline is stored on viewport " + Id + ".");

        /// <summary>Host/test: the title's outline on the sheet.</summary>
        public void SetLabelOutline(Outline outline) => Document.Assign(() => labelOutline, v => labelOutline = (Outline)v, outline);

        internal override void AddBuiltIns(List<Parameter> list)
        {
            base.AddBuiltIns(list);
            list.Add(Param(BuiltInParameter.VIEWPORT_DETAIL_NUMBER, StorageType.String, () => detailNumber, v => SetDetailNumber((string)v)));
        }
    }

    public class ViewCropRegionShapeManager
    {
        private readonly View view;
        internal ViewCropRegionShapeManager(View view) { this.view = view; }

        /// <summary>A closed, planar loop of at least three curves.</summary>
        public bool IsCropRegionShapeValid(CurveLoop boundary) => boundary != null && boundary.NumberOfCurves() >= 3 && !boundary.IsOpen() && boundary.HasPlane();

        public void SetCropShape(CurveLoop boundary)
        {
            if (!IsCropRegionShapeValid(boundary)) throw new ArgumentException("The crop shape must be a closed planar loop.", nameof(boundary));
            view.Document.Modify(() => view.cropShape, v => view.cropShape = (CurveLoop)v, boundary);
        }

        /// <summary>The set shape, else the crop box as a counter-clockwise rectangle, else nothing.</summary>
        public IList<CurveLoop> GetCropShape()
        {
            if (view.cropShape != null) return new List<CurveLoop> { view.cropShape };
            if (view.cropBox == null) return new List<CurveLoop>();
            var a = view.cropBox.Min; var c = view.cropBox.Max;
            var p = new[] { new XYZ(a.X, a.Y, a.Z), new XYZ(c.X, a.Y, a.Z), new XYZ(c.X, c.Y, a.Z), new XYZ(a.X, c.Y, a.Z) };
            return new List<CurveLoop> { CurveLoop.Create(Enumerable.Range(0, 4).Select(i => (Curve)Line.CreateBound(p[i], p[(i + 1) % 4])).ToList()) };
        }

        public void RemoveCropRegionShape() => view.Document.Modify(() => view.cropShape, v => view.cropShape = (CurveLoop)v, null);
    }
}
