// Stand-in for the Revit API (Autodesk.Revit.DB): element ids, elements, element types, parameters and categories.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>Id of an element; compares by value.</summary>
    public class ElementId : IComparable<ElementId>
    {
        /// <summary>
        /// The constructor is public here so a host or test can make elements; Revit's Element has
        /// no public constructor, and elements come from the document or from creation methods.
        /// </summary>
        public ElementId(int id) { IntegerValue = id; }
        public ElementId(BuiltInParameter parameterId) : this((int)parameterId) { }
        public ElementId(BuiltInCategory categoryId) : this((int)categoryId) { }

        public int IntegerValue { get; }
        public static ElementId InvalidElementId { get; } = new ElementId(-1);

        public static bool operator ==(ElementId a, ElementId b) => ReferenceEquals(a, b) || (a is object && b is object && a.IntegerValue == b.IntegerValue);
        public static bool operator !=(ElementId a, ElementId b) => !(a == b);
        public override bool Equals(object obj) => obj is ElementId other && other.IntegerValue == IntegerValue;
        public override int GetHashCode() => IntegerValue;
        public int CompareTo(ElementId other) => IntegerValue.CompareTo(other?.IntegerValue ?? int.MinValue);
        public override string ToString() => IntegerValue.ToString();
    }

    public enum StorageType { None, Integer, Double, String, ElementId }

    /// <summary>Id of a spec or unit; compares by its text.</summary>
    public class ForgeTypeId
    {
        public ForgeTypeId(string typeId) { TypeId = typeId ?? ""; }
        public string TypeId { get; }
        public static bool operator ==(ForgeTypeId a, ForgeTypeId b) => ReferenceEquals(a, b) || (a is object && b is object && a.TypeId == b.TypeId);
        public static bool operator !=(ForgeTypeId a, ForgeTypeId b) => !(a == b);
        public override bool Equals(object obj) => obj is ForgeTypeId f && f.TypeId == TypeId;
        public override int GetHashCode() => TypeId.GetHashCode();
        public override string ToString() => TypeId;
    }

    public static class SpecTypeId
    {
        public static ForgeTypeId Length { get; } = new ForgeTypeId("autodesk.spec.aec:length");

        public static class Boolean
        {
            public static ForgeTypeId YesNo { get; } = new ForgeTypeId("autodesk.spec:bool");
        }
    }

    public class Definition
    {
        private readonly ForgeTypeId dataType;
        internal Definition(string name, ForgeTypeId dataType) { Name = name; this.dataType = dataType ?? new ForgeTypeId(""); }
        public string Name { get; }
        public ForgeTypeId GetDataType() => dataType;
    }

    /// <summary>
    /// A typed value of an element. Set needs an open transaction, throws on a read-only parameter and
    /// returns false when the value's type is not the parameter's storage type.
    /// </summary>
    public class Parameter
    {
        private readonly Func<object> get;
        private readonly Action<object> set;

        internal Parameter(Element element, ElementId id, Definition definition, StorageType storageType, Func<object> get, Action<object> set)
        {
            Element = element; Id = id; Definition = definition; StorageType = storageType; this.get = get; this.set = set;
        }

        public Element Element { get; }
        public ElementId Id { get; }
        public Definition Definition { get; }
        public StorageType StorageType { get; }
        public bool IsReadOnly => set == null;
        public bool HasValue => get() != null;

        public string AsString() => StorageType == StorageType.String ? (string)get() : null;
        public int AsInteger() => StorageType == StorageType.Integer && get() is int i ? i : 0;
        public double AsDouble() => StorageType == StorageType.Double && get() is double d ? d : 0.0;
        public ElementId AsElementId() => StorageType == StorageType.ElementId ? (ElementId)get() ?? ElementId.InvalidElementId : ElementId.InvalidElementId;

        public bool Set(string value) => Put(StorageType.String, value);
        public bool Set(int value) => Put(StorageType.Integer, value);
        public bool Set(double value) => Put(StorageType.Double, value);
        public bool Set(ElementId value) => Put(StorageType.ElementId, value);

        private bool Put(StorageType type, object value)
        {
            if (type != StorageType) return false;
            if (IsReadOnly) throw new InvalidOperationException("The parameter '" + Definition.Name + "' is read-only.");
            Element.Document.Modify(get, set, value);
            return true;
        }
    }

    public class ParameterSet : IEnumerable
    {
        private readonly List<Parameter> items;
        internal ParameterSet(IEnumerable<Parameter> items) { this.items = items.ToList(); }
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class ParameterMap : IEnumerable
    {
        private readonly List<Parameter> items;
        internal ParameterMap(IEnumerable<Parameter> items) { this.items = items.ToList(); }
        public Parameter this[string name] => items.FirstOrDefault(p => p.Definition.Name == name) ?? throw new KeyNotFoundException("No parameter named '" + name + "'.");
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>A parameter value kept on the element (set up by the host or test).</summary>
    internal class StoredValue
    {
        public ElementId Id; public string Name; public StorageType Type; public ForgeTypeId DataType; public bool ReadOnly; public object Value;
        public StoredValue Copy() => (StoredValue)MemberwiseClone();
    }

    public abstract class Location { }

    public class LocationPoint : Location
    {
        public LocationPoint(XYZ point, double rotation = 0) { Point = point; Rotation = rotation; }
        public XYZ Point { get; }
        public double Rotation { get; }
    }

    public class LocationCurve : Location
    {
        public LocationCurve(Curve curve) { Curve = curve; }
        public Curve Curve { get; }
    }

    public class Element
    {
        internal List<StoredValue> stored = new List<StoredValue>();
        internal string name;
        internal ElementId typeId;
        internal BuiltInCategory category;
        internal BoundingBoxXYZ boundingBox;

        /// <summary>Host/test: makes an element and adds it to the document (undone by a rollback when a transaction is open).</summary>
        public Element(Document document, string name = "", BuiltInCategory category = BuiltInCategory.INVALID)
        {
            Document = document ?? throw new ArgumentNullException(nameof(document));
            this.name = name ?? "";
            this.category = category;
            document.AddElement(this);
        }

        public Document Document { get; }
        public ElementId Id { get; internal set; }
        public string UniqueId => Document.UniqueIdOf(Id);

        public virtual string Name
        {
            get => name;
            set => Document.Modify(() => name, v => name = (string)v, value);
        }

        public Category Category => category == BuiltInCategory.INVALID ? null : Document.Settings.Categories.get_Item(category);

        /// <summary>Location; the host may set it.</summary>
        public Location Location { get; set; }

        /// <summary>View that owns this element (view-specific elements, viewports, title blocks); Invalid for model elements.</summary>
        public ElementId OwnerViewId { get; set; } = ElementId.InvalidElementId;

        public ParameterSet Parameters => new ParameterSet(AllParameters());
        public ParameterMap ParametersMap => new ParameterMap(AllParameters());

        public Parameter get_Parameter(BuiltInParameter parameterId) => AllParameters().FirstOrDefault(p => p.Id.IntegerValue == (int)parameterId);
        public Parameter LookupParameter(string name) => AllParameters().FirstOrDefault(p => p.Definition.Name == name);

        public ElementId GetTypeId() => typeId ?? ElementId.InvalidElementId;

        public ElementId ChangeTypeId(ElementId typeId)
        {
            if (!(Document.GetElement(typeId) is ElementType)) throw new ArgumentException("The id is not an element type.", nameof(typeId));
            Document.Modify(() => this.typeId, v => this.typeId = (ElementId)v, typeId);
            return typeId;
        }

        /// <summary>The stored box, else one computed where the element's geometry is plain (curves, viewports).</summary>
        public BoundingBoxXYZ get_BoundingBox(View view) => ComputeBoundingBox(view) ?? throw new NotSupportedException("Element.get_BoundingBox: no box is stored on element " + Id + " and none can be computed without Revit's geometry kernel.");

        /// <summary>Host/test: the element's box, as Revit's geometry would give it.</summary>
        public void SetBoundingBox(BoundingBoxXYZ box) => Document.Assign(() => boundingBox, v => boundingBox = (BoundingBoxXYZ)v, box);

        /// <summary>
        /// When this gives null, get_BoundingBox throws NotSupportedException; Revit instead
        /// returns null for an element with no box in the given view.
        /// </summary>
        internal virtual BoundingBoxXYZ ComputeBoundingBox(View view) => boundingBox == null ? null : new BoundingBoxXYZ { Min = boundingBox.Min, Max = boundingBox.Max };

        /// <summary>Host/test: the geometry Revit's kernel would give this element.</summary>
        public GeometryElement Geometry { get; set; }

        /// <summary>
        /// Throws when no geometry was stored; Revit's get_Geometry returns null for an element
        /// that has no geometry.
        /// </summary>
        public GeometryElement get_Geometry(Options options) => Geometry ?? throw new NotSupportedException("Element.get_Geometry: no geometry is stored on element " + Id + " (it needs Revit's geometry kernel).");

        public virtual ExternalFileReference GetExternalFileReference() => null;

        /// <summary>Elements owned by or hosted in this element that pass the filter (null: all).</summary>
        public IList<ElementId> GetDependentElements(ElementFilter filter) =>
            Document.Dependents(this).Where(e => filter == null || filter.PassesFilter(e)).Select(e => e.Id).ToList();

        /// <summary>Host/test: adds (or replaces) a parameter kept on this element.</summary>
        public Parameter AddParameter(BuiltInParameter parameterId, StorageType storageType, object value = null, bool readOnly = false, ForgeTypeId dataType = null) =>
            AddStored(new ElementId(parameterId), BuiltInParameters.NameOf(parameterId), storageType, value, readOnly, dataType);

        /// <summary>Host/test: adds (or replaces) a named (project or shared) parameter kept on this element.</summary>
        public Parameter AddParameter(string name, StorageType storageType, object value = null, bool readOnly = false, ForgeTypeId dataType = null) =>
            AddStored(Document.ParameterIdFor(name), name, storageType, value, readOnly, dataType);

        private Parameter AddStored(ElementId id, string name, StorageType type, object value, bool readOnly, ForgeTypeId dataType)
        {
            var next = stored.Where(s => s.Id != id).ToList();
            // Numbers are kept as the storage type reads them (an int given for a Double parameter, a bool for an Integer one).
            if (value != null && type == StorageType.Double) value = Convert.ToDouble(value);
            if (value != null && type == StorageType.Integer) value = Convert.ToInt32(value);
            next.Add(new StoredValue { Id = id, Name = name, Type = type, Value = value, ReadOnly = readOnly, DataType = dataType });
            Document.Assign(() => stored, v => stored = (List<StoredValue>)v, next);
            return AllParameters().First(p => p.Id == id);
        }

        internal IEnumerable<Parameter> AllParameters()
        {
            var list = new List<Parameter>();
            AddBuiltIns(list);
            foreach (var s in stored)
            {
                var sv = s;
                list.RemoveAll(p => p.Id == sv.Id);
                list.Add(new Parameter(this, sv.Id, new Definition(sv.Name, sv.DataType), sv.Type, () => sv.Value, sv.ReadOnly ? (Action<object>)null : v => sv.Value = v));
            }
            return list;
        }

        /// <summary>Parameters that the element computes from its own state.</summary>
        internal virtual void AddBuiltIns(List<Parameter> list)
        {
            list.Add(Param(BuiltInParameter.ID_PARAM, StorageType.ElementId, () => Id));
        }

        internal Parameter Param(BuiltInParameter id, StorageType type, Func<object> get, Action<object> set = null, ForgeTypeId dataType = null) =>
            new Parameter(this, new ElementId(id), new Definition(BuiltInParameters.NameOf(id), dataType), type, get, set);

        /// <summary>A copy with a new id (for Duplicate and CopyElement).</summary>
        internal Element CopyAs(string newName)
        {
            var copy = (Element)MemberwiseClone();
            copy.stored = stored.Select(s => s.Copy()).ToList();
            copy.name = newName;
            Document.AddElement(copy);
            return copy;
        }

        public override string ToString() => GetType().Name + " " + Id + " '" + Name + "'";
    }

    public class ElementType : Element
    {
        /// <summary>Host/test: makes an element type.</summary>
        public ElementType(Document document, string name, BuiltInCategory category = BuiltInCategory.INVALID) : base(document, name, category) { }

        /// <summary>
        /// Gives the C# class name of this type; Revit gives the name of the family the type
        /// belongs to, such as the name of a system family.
        /// </summary>
        public virtual string FamilyName => GetType().Name;

        public ElementType Duplicate(string name)
        {
            Document.EnsureModifiable();
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("The name must not be empty.", nameof(name));
            if (Document.Elements.Any(e => e.GetType() == GetType() && e.Name == name)) throw new ArgumentException("The name '" + name + "' is already in use.", nameof(name));
            return (ElementType)CopyAs(name);
        }

        internal override void AddBuiltIns(List<Parameter> list)
        {
            base.AddBuiltIns(list);
            list.Add(Param(BuiltInParameter.SYMBOL_NAME_PARAM, StorageType.String, () => Name));
            list.Add(Param(BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM, StorageType.String, () => FamilyName));
        }
    }

    public class Category
    {
        internal Category(BuiltInCategory builtInCategory, string name, bool isTag)
        {
            BuiltInCategory = builtInCategory; Name = name; IsTagCategory = isTag; Id = new ElementId(builtInCategory);
        }

        public ElementId Id { get; }
        public string Name { get; }
        public bool IsTagCategory { get; }
        public BuiltInCategory BuiltInCategory { get; }
        public override string ToString() => Name;
    }

    public class Categories : IEnumerable
    {
        private readonly Dictionary<BuiltInCategory, Category> items = new Dictionary<BuiltInCategory, Category>();

        internal Categories()
        {
            foreach (BuiltInCategory c in Enum.GetValues(typeof(BuiltInCategory)))
            {
                if (c == BuiltInCategory.INVALID) continue;
                items[c] = new Category(c, BuiltInCategories.NameOf(c), c.ToString().EndsWith("Tags"));
            }
        }

        public Category get_Item(BuiltInCategory category) => items.TryGetValue(category, out var c) ? c : null;
        public IEnumerator GetEnumerator() => items.Values.GetEnumerator();
    }

    public class Settings
    {
        internal Settings() { }
        public Categories Categories { get; } = new Categories();
    }

    public class ElementSet : IEnumerable
    {
        private readonly List<Element> items = new List<Element>();
        public bool Insert(Element element) { if (items.Contains(element)) return false; items.Add(element); return true; }
        public int Size => items.Count;
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>
    /// Empty in this stub; Revit's CategorySet has Insert, Contains, Size and enumeration.
    /// </summary>
    public class CategorySet { }

    public enum BuiltInCategory
    {
        INVALID = -1,
        /// <summary>
        /// Members after OST_Walls are numbered in sequence from here, so these integers do not
        /// match Revit's own BuiltInCategory values. A category id saved from Revit will not map to
        /// the same member here.
        /// </summary>
        OST_Walls = -2000100, OST_WallTags, OST_Doors, OST_DoorTags, OST_Windows, OST_WindowTags, OST_Floors, OST_FloorTags,
        OST_Roofs, OST_RoofTags, OST_Ceilings, OST_CeilingTags, OST_Rooms, OST_RoomTags, OST_Columns, OST_StructuralColumns,
        OST_GenericModel, OST_Grids, OST_Levels, OST_Views, OST_Sheets, OST_Schedules, OST_Viewports, OST_TitleBlocks,
        OST_Lines, OST_DetailComponents, OST_Dimensions, OST_TextNotes, OST_Materials, OST_RvtLinks, OST_ProjectBasePoint,
        OST_PointClouds, OST_SketchLines, OST_AnalysisDisplayStyle, OST_Cameras,
        OST_GenericModelTags,
    }

    internal static class BuiltInCategories
    {
        /// <summary>Display name: the enum name without "OST_", words split ("WallTags" -> "Wall Tags").</summary>
        public static string NameOf(BuiltInCategory c)
        {
            // Builds the name from the enum name, so "OST_GenericModel" gives "Generic Model".
            // Revit's category names are localized to its interface language and often differ from
            // the enum name, for example "Generic Models".
            var n = c.ToString().Substring(4);
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < n.Length; i++)
            {
                if (i > 0 && char.IsUpper(n[i]) && !char.IsUpper(n[i - 1])) sb.Append(' ');
                sb.Append(n[i]);
            }
            return sb.ToString();
        }
    }

    public enum BuiltInParameter
    {
        INVALID = -1,
        ID_PARAM = -1002100,
        VIEW_NAME = -1005000, VIEWPORT_DETAIL_NUMBER, VIEWER_DETAIL_NUMBER, VIEW_DETAIL_NUMBER, VIEWPORT_SHEET_NUMBER, SHEET_NUMBER,
        VIEWER_VOLUME_OF_INTEREST_CROP, VIEWER_ANNOTATION_CROP_ACTIVE, VIEWER_CROP_REGION_VISIBLE, VIEW_POINT_CLOUD_APP_VISIBILITY,
        VIEWPORT_ATTR_SHOW_LABEL, VIEWPORT_ATTR_LABEL_TAG, VIEWPORT_ATTR_SHOW_EXTENSION_LINE, ROOM_NAME, ROOM_NUMBER, ROOM_LEVEL_ID,
        ROOM_PERIMETER, CEILING_HEIGHTABOVELEVEL_PARAM, DATUM_TEXT, MATERIAL_NAME, SYMBOL_NAME_PARAM, SYMBOL_FAMILY_NAME_PARAM,
        HOST_ID_PARAM, CURVE_IS_DETAIL, DETAIL_LINE_MULTILINE_ALIGNMENT, WALL_BASE_OFFSET, WALL_USER_HEIGHT_PARAM,
    }

    internal static class BuiltInParameters
    {
        private static readonly Dictionary<BuiltInParameter, string> names = new Dictionary<BuiltInParameter, string>
        {
            { BuiltInParameter.ID_PARAM, "Id" }, { BuiltInParameter.VIEW_NAME, "View Name" },
            { BuiltInParameter.VIEWPORT_DETAIL_NUMBER, "Detail Number" }, { BuiltInParameter.VIEWER_DETAIL_NUMBER, "Detail Number" },
            { BuiltInParameter.VIEW_DETAIL_NUMBER, "Detail Number" }, { BuiltInParameter.VIEWPORT_SHEET_NUMBER, "Sheet Number" },
            { BuiltInParameter.SHEET_NUMBER, "Sheet Number" },
            { BuiltInParameter.VIEWER_VOLUME_OF_INTEREST_CROP, "Scope Box" }, { BuiltInParameter.VIEWER_ANNOTATION_CROP_ACTIVE, "Annotation Crop" },
            { BuiltInParameter.VIEWER_CROP_REGION_VISIBLE, "Crop Region Visible" }, { BuiltInParameter.ROOM_NAME, "Name" },
            { BuiltInParameter.ROOM_NUMBER, "Number" }, { BuiltInParameter.ROOM_LEVEL_ID, "Level" }, { BuiltInParameter.ROOM_PERIMETER, "Perimeter" },
            { BuiltInParameter.CEILING_HEIGHTABOVELEVEL_PARAM, "Height Offset From Level" },
            { BuiltInParameter.DATUM_TEXT, "Name" }, { BuiltInParameter.MATERIAL_NAME, "Name" }, { BuiltInParameter.SYMBOL_NAME_PARAM, "Type Name" },
            { BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM, "Family Name" }, { BuiltInParameter.WALL_BASE_OFFSET, "Base Offset" },
            { BuiltInParameter.WALL_USER_HEIGHT_PARAM, "Unconnected Height" },
        };

        public static string NameOf(BuiltInParameter p) => names.TryGetValue(p, out var n) ? n : p.ToString();
    }
}
