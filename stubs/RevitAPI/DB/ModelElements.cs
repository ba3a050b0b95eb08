// Stand-in for the Revit API (Autodesk.Revit.DB and .DB.Architecture): levels, grids, walls, families, rooms, ceilings, materials, fill patterns, curves, annotations and links.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Architecture;

namespace Autodesk.Revit.DB
{
    public class Level : Element
    {
        private double elevation;

        public Level(Document document, string name, double elevation) : base(document, name, BuiltInCategory.OST_Levels) { this.elevation = elevation; }

        /// <summary>
        /// Read-only in this stub, unlike Revit, where a level's elevation can also be set.
        /// </summary>
        public double Elevation => elevation;

        /// <summary>Elevation above the project base point; the stand-in has no separate base point, so it is the elevation.</summary>
        public double ProjectElevation => elevation;
    }

    /// <summary>A grid line; grid names are unique in the document.</summary>
    public class Grid : Element
    {
        public Grid(Document document, string name, Curve curve) : base(document, "", BuiltInCategory.OST_Grids)
        {
            CheckName(name);
            this.name = name;
            Curve = curve;
        }

        public Curve Curve { get; }

        public override string Name { get => name; set { CheckName(value); base.Name = value; } }

        private void CheckName(string n)
        {
            if (string.IsNullOrEmpty(n)) throw new ArgumentException("The grid name must not be empty.");
            if (Document.Elements.OfType<Grid>().Any(g => g != this && g.name == n)) throw new ArgumentException("Grid name '" + n + "' is already in use.");
        }

        internal override BoundingBoxXYZ ComputeBoundingBox(View view) => base.ComputeBoundingBox(view) ?? CurveElement.BoxOf(Curve);

        internal override void AddBuiltIns(List<Parameter> list)
        {
            base.AddBuiltIns(list);
            list.Add(Param(BuiltInParameter.DATUM_TEXT, StorageType.String, () => name, v => { CheckName((string)v); name = (string)v; }));
        }
    }

    public class HostObject : Element
    {
        public HostObject(Document document, string name, BuiltInCategory category) : base(document, name, category) { }

        /// <summary>Family instances hosted in this element.</summary>
        public IList<ElementId> FindInserts(bool addRectOpenings, bool includeShadows, bool includeEmbeddedWalls, bool includeSharedEmbeddedInserts) =>
            Document.Elements.OfType<FamilyInstance>().Where(f => f.hostId == Id).Select(f => f.Id).ToList();
    }

    public enum WallKind { Unknown, Basic, Curtain, Stacked }

    public class WallType : ElementType
    {
        public WallType(Document document, string name, WallKind kind = WallKind.Basic) : base(document, name, BuiltInCategory.OST_Walls) { Kind = kind; }
        public WallKind Kind { get; }
    }

    public class Wall : HostObject
    {
        /// <summary>Host/test: a wall along a line on a level, with its unconnected height and base offset.</summary>
        public Wall(Document document, WallType type, Level level, Line locationLine, double height, double baseOffset = 0) : base(document, type?.Name ?? "", BuiltInCategory.OST_Walls)
        {
            typeId = type?.Id;
            LevelId = level?.Id ?? ElementId.InvalidElementId;
            Location = new LocationCurve(locationLine);
            AddParameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM, StorageType.Double, height, false, SpecTypeId.Length);
            AddParameter(BuiltInParameter.WALL_BASE_OFFSET, StorageType.Double, baseOffset, false, SpecTypeId.Length);
        }

        public ElementId LevelId { get; }
        public WallType WallType => Document.GetElement(GetTypeId()) as WallType;
    }

    public class Family : Element
    {
        public Family(Document document, string name, BuiltInCategory category) : base(document, name, category) { }

        /// <summary>Host/test: the family's own document, which Document.EditFamily returns.</summary>
        public Document FamilyDocument { get; set; }
    }

    public class FamilySymbol : ElementType
    {
        public FamilySymbol(Document document, Family family, string name) : base(document, name, family.category) { Family = family; }
        public Family Family { get; }
        public override string FamilyName => Family.Name;
    }

    public class FamilyParameter
    {
        public FamilyParameter(string name) { Name = name; }
        public string Name { get; }
    }

    /// <summary>Parameters of a family document; element parameters may be associated with family parameters.</summary>
    public class FamilyManager
    {
        private readonly List<Tuple<ElementId, ElementId, FamilyParameter>> associations = new List<Tuple<ElementId, ElementId, FamilyParameter>>();

        public FamilyParameter GetAssociatedFamilyParameter(Parameter elementParameter) =>
            associations.FirstOrDefault(a => a.Item1 == elementParameter.Element.Id && a.Item2 == elementParameter.Id)?.Item3;

        public void AssociateElementParameterToFamilyParameter(Parameter elementParameter, FamilyParameter familyParameter)
        {
            associations.RemoveAll(a => a.Item1 == elementParameter.Element.Id && a.Item2 == elementParameter.Id);
            if (familyParameter != null) associations.Add(Tuple.Create(elementParameter.Element.Id, elementParameter.Id, familyParameter));
        }
    }

    public class FamilyInstance : Element
    {
        internal ElementId hostId = ElementId.InvalidElementId;
        private readonly Dictionary<FamilyInstanceReferenceType, IList<Reference>> references = new Dictionary<FamilyInstanceReferenceType, IList<Reference>>();

        /// <summary>Host/test: an instance of a symbol at a point, optionally hosted or owned by a view (e.g. a title block on a sheet).</summary>
        public FamilyInstance(Document document, FamilySymbol symbol, XYZ point = null, Element host = null, View ownerView = null) : base(document, symbol.Name, symbol.category)
        {
            typeId = symbol.Id;
            if (point != null) Location = new LocationPoint(point);
            hostId = host?.Id ?? ElementId.InvalidElementId;
            if (ownerView != null) OwnerViewId = ownerView.Id;
        }

        public FamilySymbol Symbol => Document.GetElement(GetTypeId()) as FamilySymbol;
        public Element Host => Document.GetElement(hostId);

        /// <summary>Host/test: references of a type, as Revit's kernel would give them.</summary>
        public void SetReferences(FamilyInstanceReferenceType referenceType, IList<Reference> refs) => references[referenceType] = refs;

        /// <summary>
        /// When no references of the asked type were stored through SetReferences, this stub throws
        /// NotSupportedException. Revit instead returns the instance's own references of that type,
        /// which may be an empty list.
        /// </summary>
        public IList<Reference> GetReferences(FamilyInstanceReferenceType referenceType) =>
            references.TryGetValue(referenceType, out var r) ? r.ToList() : throw new NotSupportedException("FamilyInstance.GetReferences: no " + referenceType + " references are stored on instance " + Id + ".");

        /// <summary>
        /// Always throws in this stub. In Revit this returns the geometry object that the reference
        /// points to on the instance.
        /// </summary>
        public GeometryObject GetGeometryObjectFromReference(Reference reference) => throw new NotSupportedException("FamilyInstance.GetGeometryObjectFromReference needs Revit's geometry kernel.");

        internal override void AddBuiltIns(List<Parameter> list)
        {
            base.AddBuiltIns(list);
            list.Add(Param(BuiltInParameter.HOST_ID_PARAM, StorageType.ElementId, () => hostId));
        }
    }

    public enum FamilyInstanceReferenceType { Left, CenterLeftRight, Right, Front, CenterFrontBack, Back, Bottom, CenterElevation, Top, NotAReference, StrongReference, WeakReference }

    public class FamilyInstanceFilter : ElementFilter
    {
        private readonly ElementId symbolId;
        public FamilyInstanceFilter(Document document, ElementId familySymbolId) { symbolId = familySymbolId; }
        public override bool PassesFilter(Element element) => element is FamilyInstance f && f.GetTypeId() == symbolId;
    }

    public class Group : Element
    {
        public Group(Document document, string name, XYZ point) : base(document, name, BuiltInCategory.INVALID) { Location = new LocationPoint(point); }
    }

    public class CeilingType : ElementType
    {
        public CeilingType(Document document, string name) : base(document, name, BuiltInCategory.OST_Ceilings) { }
    }

    /// <summary>A ceiling: the sketch it was made from, on a level, with its height offset.</summary>
    public class Ceiling : HostObject
    {
        private Ceiling(Document document, IList<CurveLoop> profile, CeilingType type, Level level) : base(document, type.Name, BuiltInCategory.OST_Ceilings)
        {
            typeId = type.Id;
            LevelId = level.Id;
            Profile = profile.ToList();
            AddParameter(BuiltInParameter.CEILING_HEIGHTABOVELEVEL_PARAM, StorageType.Double, 0.0, false, SpecTypeId.Length);
        }

        public ElementId LevelId { get; }
        public IList<CurveLoop> Profile { get; }

        public static Ceiling Create(Document document, IList<CurveLoop> profile, ElementId floorTypeId, ElementId levelId)
        {
            document.EnsureModifiable();
            if (profile == null || profile.Count == 0) throw new ArgumentException("The profile must hold at least one loop.", nameof(profile));
            if (profile.Any(l => l.IsOpen() || !l.HasPlane())) throw new ArgumentException("Every profile loop must be closed and planar.", nameof(profile));
            if (!(document.GetElement(floorTypeId) is CeilingType type)) throw new ArgumentException("The id is not a ceiling type.", nameof(floorTypeId));
            if (!(document.GetElement(levelId) is Level level)) throw new ArgumentException("The id is not a level.", nameof(levelId));
            return new Ceiling(document, profile, type, level);
        }
    }

    public class SpatialElement : Element
    {
        public SpatialElement(Document document, string name, BuiltInCategory category) : base(document, name, category) { }
    }

    public enum SpatialElementBoundaryLocation { Finish, Center, CoreBoundary, CoreCenter }

    public class SpatialElementBoundaryOptions
    {
        public SpatialElementBoundaryLocation SpatialElementBoundaryLocation { get; set; } = SpatialElementBoundaryLocation.Finish;
        public bool StoreFreeBoundaryFaces { get; set; }
    }

    public class BoundarySegment
    {
        private readonly Curve curve;
        public BoundarySegment(Curve curve, ElementId elementId = null) { this.curve = curve; ElementId = elementId ?? ElementId.InvalidElementId; }
        public Curve GetCurve() => curve;
        public ElementId ElementId { get; }
        /// <summary>
        /// Always the invalid id in this stub, unlike Revit, which gives the linked element's id
        /// when the segment comes from an element in a linked model.
        /// </summary>
        public ElementId LinkElementId { get; } = ElementId.InvalidElementId;
    }

    public class Material : Element
    {
        private Color color, patternColor;
        private int transparency;
        private ElementId appearance = ElementId.InvalidElementId, pattern = ElementId.InvalidElementId;

        private Material(Document document, string name) : base(document, name, BuiltInCategory.OST_Materials) { }

        public static ElementId Create(Document document, string name)
        {
            document.EnsureModifiable();
            if (document.Elements.OfType<Material>().Any(m => m.Name == name)) throw new ArgumentException("Material name '" + name + "' is already in use.", nameof(name));
            return new Material(document, name).Id;
        }

        public Color Color { get => color; set => Document.Modify(() => color, v => color = (Color)v, value); }
        public int Transparency { get => transparency; set => Document.Modify(() => transparency, v => transparency = (int)v, value); }
        public ElementId AppearanceAssetId { get => appearance; set => Document.Modify(() => appearance, v => appearance = (ElementId)v, value); }
        public Color SurfaceBackgroundPatternColor { get => patternColor; set => Document.Modify(() => patternColor, v => patternColor = (Color)v, value); }
        public ElementId SurfaceBackgroundPatternId { get => pattern; set => Document.Modify(() => pattern, v => pattern = (ElementId)v, value); }

        internal override void AddBuiltIns(List<Parameter> list)
        {
            base.AddBuiltIns(list);
            list.Add(Param(BuiltInParameter.MATERIAL_NAME, StorageType.String, () => name, v => name = (string)v));
        }
    }

    public class AppearanceAssetElement : Element
    {
        public AppearanceAssetElement(Document document, string name) : base(document, name) { }

        public static AppearanceAssetElement GetAppearanceAssetElementByName(Document doc, string name) =>
            doc.Elements.OfType<AppearanceAssetElement>().FirstOrDefault(a => a.Name == name);

        public AppearanceAssetElement Duplicate(string name)
        {
            Document.EnsureModifiable();
            if (GetAppearanceAssetElementByName(Document, name) != null) throw new ArgumentException("Appearance asset name '" + name + "' is already in use.", nameof(name));
            return (AppearanceAssetElement)CopyAs(name);
        }
    }

    public enum FillPatternTarget { Drafting, Model }

    public class FillPattern
    {
        public FillPattern(string name, FillPatternTarget target, bool isSolidFill) { Name = name; Target = target; IsSolidFill = isSolidFill; }
        public string Name { get; }
        public FillPatternTarget Target { get; }
        public bool IsSolidFill { get; }
    }

    public class FillPatternElement : Element
    {
        private readonly FillPattern pattern;

        /// <summary>Host/test: a fill pattern, e.g. ("&lt;Solid fill&gt;", Drafting, true).</summary>
        public FillPatternElement(Document document, string name, FillPatternTarget target, bool isSolidFill) : base(document, name) { pattern = new FillPattern(name, target, isSolidFill); }

        public FillPattern GetFillPattern() => pattern;

        public static FillPatternElement GetFillPatternElementByName(Document doc, FillPatternTarget target, string name) =>
            doc.Elements.OfType<FillPatternElement>().FirstOrDefault(f => f.pattern.Target == target && f.Name == name);
    }

    public class FilledRegionType : ElementType
    {
        private ElementId background = ElementId.InvalidElementId, foreground = ElementId.InvalidElementId;

        public FilledRegionType(Document document, string name) : base(document, name, BuiltInCategory.OST_DetailComponents) { }

        public ElementId BackgroundPatternId { get => background; set => Document.Modify(() => background, v => background = (ElementId)v, value); }
        public ElementId ForegroundPatternId { get => foreground; set => Document.Modify(() => foreground, v => foreground = (ElementId)v, value); }
    }

    public class FilledRegion : Element
    {
        public FilledRegion(Document document, FilledRegionType type, View ownerView, IList<CurveLoop> boundaries) : base(document, "", BuiltInCategory.OST_DetailComponents)
        {
            typeId = type.Id; OwnerViewId = ownerView.Id; Boundaries = boundaries.ToList();
        }

        public IList<CurveLoop> Boundaries { get; }
    }

    public enum CurveElementType { Invalid, ModelCurve, DetailCurve, SymbolicCurve, ReferenceLine, CurveByPoints, RoomSeparation, AreaSeparation, SpaceSeparation }

    public abstract class CurveElement : Element
    {
        internal Curve curve;

        protected CurveElement(Document document, Curve curve, BuiltInCategory category) : base(document, "", category) { this.curve = curve; }

        public Curve GeometryCurve { get => curve; set => Document.Modify(() => curve, v => curve = (Curve)v, value); }
        public abstract CurveElementType CurveElementType { get; }

        internal override BoundingBoxXYZ ComputeBoundingBox(View view) => base.ComputeBoundingBox(view) ?? BoxOf(curve);

        internal static BoundingBoxXYZ BoxOf(Curve c)
        {
            if (c == null || !c.IsBound) return null;
            var pts = c.Tessellate();
            return new BoundingBoxXYZ { Min = new XYZ(pts.Min(p => p.X), pts.Min(p => p.Y), pts.Min(p => p.Z)), Max = new XYZ(pts.Max(p => p.X), pts.Max(p => p.Y), pts.Max(p => p.Z)) };
        }

        internal override void AddBuiltIns(List<Parameter> list)
        {
            base.AddBuiltIns(list);
            list.Add(Param(BuiltInParameter.CURVE_IS_DETAIL, StorageType.Integer, () => CurveElementType == CurveElementType.DetailCurve ? 1 : 0, null, SpecTypeId.Boolean.YesNo));
        }
    }

    /// <summary>A view-specific curve owned by its view.</summary>
    public class DetailCurve : CurveElement
    {
        public DetailCurve(Document document, View view, Curve curve) : base(document, curve, BuiltInCategory.OST_Lines) { OwnerViewId = view.Id; }
        public override CurveElementType CurveElementType => CurveElementType.DetailCurve;
    }

    public class DetailLine : DetailCurve
    {
        public DetailLine(Document document, View view, Line line) : base(document, view, line) { }
    }

    public class ModelCurve : CurveElement
    {
        public ModelCurve(Document document, Curve curve, SketchPlane sketchPlane) : base(document, curve, BuiltInCategory.OST_Lines) { SketchPlane = sketchPlane; }
        public SketchPlane SketchPlane { get; }
        public override CurveElementType CurveElementType => CurveElementType.ModelCurve;
    }

    public class ModelLine : ModelCurve
    {
        public ModelLine(Document document, Line line, SketchPlane sketchPlane) : base(document, line, sketchPlane) { }
    }

    public class SketchPlane : Element
    {
        private readonly Plane plane;
        private SketchPlane(Document document, Plane plane) : base(document, "", BuiltInCategory.OST_SketchLines) { this.plane = plane; }

        public static SketchPlane Create(Document document, Plane plane)
        {
            document.EnsureModifiable();
            return new SketchPlane(document, plane);
        }

        /// <summary>
        /// Always throws in this stub. In Revit this overload makes a sketch plane on the plane of
        /// the referenced planar face.
        /// </summary>
        public static SketchPlane Create(Document document, Reference planarFaceReference) =>
            throw new NotSupportedException("SketchPlane.Create(Document, Reference) needs Revit's geometry kernel to find the face's plane.");

        public Plane GetPlane() => plane;
    }

    public class TextNoteType : ElementType
    {
        public TextNoteType(Document document, string name) : base(document, name, BuiltInCategory.OST_TextNotes) { }
    }

    public class DimensionType : ElementType
    {
        public DimensionType(Document document, string name) : base(document, name, BuiltInCategory.OST_Dimensions) { }
    }

    public class DimensionSegment
    {
        public DimensionSegment(XYZ textPosition, XYZ leaderEndPosition) { TextPosition = textPosition; LeaderEndPosition = leaderEndPosition; }
        public XYZ TextPosition { get; }
        public XYZ LeaderEndPosition { get; }
    }

    /// <summary>A dimension: its line and the references it measures.</summary>
    public class Dimension : Element
    {
        internal Dimension(Document document, View view, Line line, ReferenceArray references, DimensionType type) : base(document, "", BuiltInCategory.OST_Dimensions)
        {
            OwnerViewId = view.Id; Curve = line; References = references; typeId = type?.Id;
        }

        public Curve Curve { get; }
        public ReferenceArray References { get; }
    }

    public enum TagOrientation { Horizontal, Vertical, AnyModelDirection }
    public enum LeaderEndCondition { Attached, Free }

    public class IndependentTag : Element
    {
        private XYZ head;
        private XYZ leaderEnd;
        private LeaderEndCondition endCondition = LeaderEndCondition.Attached;

        private IndependentTag(Document document, ElementId typeId, View view, Reference reference, bool leader, TagOrientation orientation, XYZ point) : base(document, "", BuiltInCategory.INVALID)
        {
            this.typeId = typeId; OwnerViewId = view.Id; TaggedElementId = reference.ElementId; HasLeader = leader; head = point;
            category = (Document.GetElement(typeId) as Element)?.category ?? BuiltInCategory.INVALID;
        }

        /// <summary>
        /// The tagOrientation argument is passed on but never kept, so the tag has no orientation
        /// and no property to read one back. Revit applies the orientation to the new tag.
        /// </summary>
        public static IndependentTag Create(Document document, ElementId tagTypeId, ElementId ownerDBViewId, Reference referenceToTag, bool addLeader, TagOrientation tagOrientation, XYZ pnt)
        {
            document.EnsureModifiable();
            if (!(document.GetElement(ownerDBViewId) is View view)) throw new ArgumentException("The id is not a view.", nameof(ownerDBViewId));
            if (document.GetElement(referenceToTag.ElementId) == null) throw new ArgumentException("The reference is not to an element of the document.", nameof(referenceToTag));
            return new IndependentTag(document, tagTypeId, view, referenceToTag, addLeader, tagOrientation, pnt);
        }

        public ElementId TaggedElementId { get; }
        public bool HasLeader { get; }
        public XYZ TagHeadPosition { get => head; set => Document.Modify(() => head, v => head = (XYZ)v, value); }
        public XYZ LeaderEnd => leaderEnd;

        public bool CanLeaderEndConditionBeAssigned(LeaderEndCondition leaderEndCondition) => HasLeader;

        public LeaderEndCondition LeaderEndCondition
        {
            get => endCondition;
            set { if (!CanLeaderEndConditionBeAssigned(value)) throw new InvalidOperationException("The end condition cannot be assigned to this tag."); Document.Modify(() => endCondition, v => endCondition = (LeaderEndCondition)v, value); }
        }

        public void SetLeaderEnd(Reference referenceTagged, XYZ pnt)
        {
            if (!HasLeader) throw new InvalidOperationException("The tag has no leader.");
            if (endCondition != LeaderEndCondition.Free) throw new InvalidOperationException("The leader end condition is not free.");
            Document.Modify(() => leaderEnd, v => leaderEnd = (XYZ)v, pnt);
        }
    }

    public class LinkElementId
    {
        public LinkElementId(ElementId hostElementId) { HostElementId = hostElementId; }
        public ElementId HostElementId { get; }
    }

    public class RevitLinkType : ElementType
    {
        private readonly ExternalFileReference reference;
        public RevitLinkType(Document document, string name, ModelPath path) : base(document, name, BuiltInCategory.OST_RvtLinks) { reference = new ExternalFileReference(path); }
        public override ExternalFileReference GetExternalFileReference() => reference;
    }

    public class RevitLinkInstance : Element
    {
        private readonly Document linkDocument;
        public RevitLinkInstance(Document document, RevitLinkType type, Document linkDocument) : base(document, type.Name, BuiltInCategory.OST_RvtLinks) { typeId = type.Id; this.linkDocument = linkDocument; }
        public Document GetLinkDocument() => linkDocument;
    }

    /// <summary>A screen rectangle: left, top, right, bottom.</summary>
    public class Rectangle
    {
        public Rectangle(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public int Left { get; }
        public int Top { get; }
        public int Right { get; }
        public int Bottom { get; }
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    /// <summary>A room on a level; its boundary is what the host gave it (none: unplaced or unbounded).</summary>
    public class Room : SpatialElement
    {
        private IList<IList<BoundarySegment>> boundary = new List<IList<BoundarySegment>>();
        private double baseOffset, unboundedHeight;

        public Room(Document document, Level level, string name, string number, double unboundedHeight = 0, double baseOffset = 0) : base(document, "", BuiltInCategory.OST_Rooms)
        {
            LevelId = level?.Id ?? ElementId.InvalidElementId;
            this.unboundedHeight = unboundedHeight;
            this.baseOffset = baseOffset;
            AddParameter(BuiltInParameter.ROOM_NAME, StorageType.String, name);
            AddParameter(BuiltInParameter.ROOM_NUMBER, StorageType.String, number);
        }

        public ElementId LevelId { get; }
        public Level Level => Document.GetElement(LevelId) as Level;
        public double BaseOffset => baseOffset;
        public double UnboundedHeight => unboundedHeight;
        public override string Name { get => get_Parameter(BuiltInParameter.ROOM_NAME).AsString(); set => get_Parameter(BuiltInParameter.ROOM_NAME).Set(value); }

        /// <summary>Host/test: the room's boundary loops (the first is the outer one).</summary>
        public void SetBoundary(params CurveLoop[] loops)
        {
            IList<IList<BoundarySegment>> b = loops.Select(l => (IList<BoundarySegment>)l.Select(c => new BoundarySegment(c)).ToList()).ToList();
            Document.Assign(() => boundary, v => boundary = (IList<IList<BoundarySegment>>)v, b);
        }

        /// <summary>
        /// The options are ignored here, so every boundary location (Finish, Center, CoreBoundary,
        /// CoreCenter) gives the same stored loops. In Revit the chosen location changes where the
        /// segments lie.
        /// </summary>
        public IList<IList<BoundarySegment>> GetBoundarySegments(SpatialElementBoundaryOptions options) => boundary.Select(l => (IList<BoundarySegment>)l.ToList()).ToList();

        internal override void AddBuiltIns(List<Parameter> list)
        {
            base.AddBuiltIns(list);
            list.Add(Param(BuiltInParameter.ROOM_LEVEL_ID, StorageType.ElementId, () => LevelId));
            list.Add(Param(BuiltInParameter.ROOM_PERIMETER, StorageType.Double, () => boundary.Count == 0 ? (object)null : boundary.SelectMany(l => l).Sum(s => s.GetCurve().Length), null, SpecTypeId.Length));
        }

        internal override BoundingBoxXYZ ComputeBoundingBox(View view)
        {
            var stored = base.ComputeBoundingBox(view);
            if (stored != null || boundary.Count == 0) return stored;
            var pts = boundary.SelectMany(l => l).SelectMany(s => s.GetCurve().Tessellate()).ToList();
            double z = Level?.Elevation ?? 0;
            return new BoundingBoxXYZ { Min = new XYZ(pts.Min(p => p.X), pts.Min(p => p.Y), z + baseOffset), Max = new XYZ(pts.Max(p => p.X), pts.Max(p => p.Y), z + baseOffset + unboundedHeight) };
        }
    }

    public class RoomFilter : ElementFilter
    {
        public override bool PassesFilter(Element element) => element is Room;
    }

    public class RoomTag : Element
    {
        internal RoomTag(Document document, ElementId roomId, UV point, View view) : base(document, "", BuiltInCategory.OST_RoomTags)
        {
            RoomId = roomId; OwnerViewId = view.Id; Location = new LocationPoint(new XYZ(point.U, point.V, 0));
        }

        public ElementId RoomId { get; }
    }
}
