// Stand-in for the Revit API: analysis visualisation (Autodesk.Revit.DB.Analysis), creation (Autodesk.Revit.Creation), attributes, events and the namespaces the add-in only imports.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB.Analysis
{
    public class AnalysisDisplayColoredSurfaceSettings
    {
        public bool ShowGridLines { get; set; }
        public bool ShowContourLines { get; set; }
    }

    public class AnalysisDisplayColorSettings { }

    public class AnalysisDisplayLegendSettings
    {
        public bool ShowLegend { get; set; } = true;
    }

    public class AnalysisDisplayStyle : Element
    {
        private AnalysisDisplayStyle(Document document, string name) : base(document, name, BuiltInCategory.OST_AnalysisDisplayStyle) { }

        public static AnalysisDisplayStyle CreateAnalysisDisplayStyle(Document document, string name, AnalysisDisplayColoredSurfaceSettings coloredSurfaceSettings, AnalysisDisplayColorSettings colorSettings, AnalysisDisplayLegendSettings legendSettings)
        {
            document.EnsureModifiable();
            if (document.Elements.OfType<AnalysisDisplayStyle>().Any(s => s.Name == name)) throw new ArgumentException("Analysis display style '" + name + "' already exists.", nameof(name));
            return new AnalysisDisplayStyle(document, name);
        }
    }

    public class AnalysisResultSchema
    {
        public AnalysisResultSchema(string name, string description) { Name = name; Description = description; }
        public string Name { get; }
        public string Description { get; }
    }

    public class ValueAtPoint
    {
        public ValueAtPoint(IList<double> values) { Values = values.ToList(); }
        public IList<double> Values { get; }
    }

    public class FieldDomainPointsByUV
    {
        public FieldDomainPointsByUV(IList<UV> points) { Points = points.ToList(); }
        public IList<UV> Points { get; }
    }

    public class FieldValues
    {
        public FieldValues(IList<ValueAtPoint> values) { Values = values.ToList(); }
        public IList<ValueAtPoint> Values { get; }
    }

    /// <summary>The analysis results of one view: registered schemas and primitives with their values.</summary>
    public class SpatialFieldManager
    {
        private readonly List<AnalysisResultSchema> schemas = new List<AnalysisResultSchema>();
        private readonly List<Face> primitives = new List<Face>();

        private SpatialFieldManager(View view) { View = view; }

        public View View { get; }

        /// <summary>Values per primitive and result index.</summary>
        public Dictionary<Tuple<int, int>, Tuple<FieldDomainPointsByUV, FieldValues>> Results { get; } = new Dictionary<Tuple<int, int>, Tuple<FieldDomainPointsByUV, FieldValues>>();

        public static SpatialFieldManager GetSpatialFieldManager(View view) => view.spatialFieldManager as SpatialFieldManager;

        /// <summary>
        /// numberOfMeasurements is only checked to be at least one and is then dropped. In Revit it
        /// fixes how many values each point carries.
        /// </summary>
        public static SpatialFieldManager CreateSpatialFieldManager(View view, int numberOfMeasurements)
        {
            if (GetSpatialFieldManager(view) != null) throw new InvalidOperationException("The view already has a spatial field manager.");
            if (numberOfMeasurements < 1) throw new ArgumentException("At least one measurement is needed.", nameof(numberOfMeasurements));
            var m = new SpatialFieldManager(view);
            view.spatialFieldManager = m;
            return m;
        }

        public IList<int> GetRegisteredResults() => Enumerable.Range(0, schemas.Count).ToList();

        public int RegisterResult(AnalysisResultSchema resultSchema)
        {
            if (schemas.Any(s => s.Name == resultSchema.Name)) throw new ArgumentException("A result schema named '" + resultSchema.Name + "' is already registered.");
            schemas.Add(resultSchema);
            return schemas.Count - 1;
        }

        /// <summary>
        /// The transform is ignored here, and only the face is kept. Revit uses it to place the
        /// primitive.
        /// </summary>
        public int AddSpatialFieldPrimitive(Face face, Transform trf)
        {
            primitives.Add(face);
            return primitives.Count - 1;
        }

        public void UpdateSpatialFieldPrimitive(int idx, FieldDomainPointsByUV fieldDomainPoints, FieldValues fieldValues, int resultIndex)
        {
            if (idx < 0 || idx >= primitives.Count) throw new ArgumentException("No primitive " + idx + ".", nameof(idx));
            if (resultIndex < 0 || resultIndex >= schemas.Count) throw new ArgumentException("No result " + resultIndex + ".", nameof(resultIndex));
            if (fieldDomainPoints.Points.Count != fieldValues.Values.Count) throw new ArgumentException("Points and values differ in number.");
            Results[Tuple.Create(idx, resultIndex)] = Tuple.Create(fieldDomainPoints, fieldValues);
        }
    }
}

namespace Autodesk.Revit.Creation
{
    public class Application
    {
        internal Application() { }
        public Options NewGeometryOptions() => new Options();
    }

    /// <summary>Element creation of a document (doc.Create); every call needs an open transaction.</summary>
    public class Document
    {
        private readonly Autodesk.Revit.DB.Document document;
        internal Document(Autodesk.Revit.DB.Document document) { this.document = document; }

        public DetailCurve NewDetailCurve(View view, Curve geometryCurve)
        {
            document.EnsureModifiable();
            if (view == null || view.Document != document) throw new ArgumentException("The view is not in this document.", nameof(view));
            if (!geometryCurve.IsBound) throw new ArgumentException("The curve must be bound.", nameof(geometryCurve));
            return geometryCurve is Line line ? new DetailLine(document, view, line) : new DetailCurve(document, view, geometryCurve);
        }

        public ModelCurve NewModelCurve(Curve geometryCurve, SketchPlane sketchPlane)
        {
            document.EnsureModifiable();
            if (!geometryCurve.IsBound) throw new ArgumentException("The curve must be bound.", nameof(geometryCurve));
            return geometryCurve is Line line ? new ModelLine(document, line, sketchPlane) : new ModelCurve(document, geometryCurve, sketchPlane);
        }

        public Dimension NewDimension(View view, Line line, ReferenceArray references) => NewDimension(view, line, references, null);

        public Dimension NewDimension(View view, Line line, ReferenceArray references, DimensionType dimensionType)
        {
            document.EnsureModifiable();
            if (references.Size < 2) throw new ArgumentException("A dimension needs at least two references.", nameof(references));
            return new Dimension(document, view, line, references, dimensionType);
        }

        public Autodesk.Revit.DB.Architecture.RoomTag NewRoomTag(LinkElementId roomId, UV point, ElementId viewId)
        {
            document.EnsureModifiable();
            // Only the host id is looked up, so this stub can only tag rooms in this document. In
            // Revit, LinkElementId can also point at a room in a linked model.
            if (!(document.GetElement(roomId.HostElementId) is Autodesk.Revit.DB.Architecture.Room)) throw new ArgumentException("The id is not a room.", nameof(roomId));
            if (!(document.GetElement(viewId) is View view)) throw new ArgumentException("The id is not a view.", nameof(viewId));
            return new Autodesk.Revit.DB.Architecture.RoomTag(document, roomId.HostElementId, point, view);
        }
    }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual, ReadOnly }
    public enum RegenerationOption { Manual }
    public enum JournalingMode { UsingCommandData, NoCommandData, UserCommandOnly }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode) { Mode = mode; }
        public TransactionMode Mode { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RegenerationAttribute : Attribute
    {
        public RegenerationAttribute(RegenerationOption option) { Option = option; }
        public RegenerationOption Option { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class JournalingAttribute : Attribute
    {
        public JournalingAttribute(JournalingMode mode) { Mode = mode; }
        public JournalingMode Mode { get; }
    }
}

namespace Autodesk.Revit.DB.Events
{
    public class ApplicationInitializedEventArgs : EventArgs { }
}

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    /// <summary>Nothing is stored here; the type exists so that the namespace resolves for files that import it.</summary>
    public sealed class Schema { private Schema() { } }
}

namespace Autodesk.Revit.DB.Structure
{
    /// <summary>Exists so that the namespace resolves for files that import it.</summary>
    public enum StructuralType { NonStructural, Column, Beam, Brace, Footing }
}
