/*
 * Colours a solid or a face in the document's active view with one analysis value, using Revit's
 * analysis visualization framework. PaintGeometryAVF first makes sure the view has an analysis
 * display style and a spatial field manager, and registers a result schema when needed. It then
 * hands each face to AddSpatialPrimitives, which attaches the value at a single UV point. The
 * static schemaId is shared by every call. CreateSphereAt separately builds a solid sphere by
 * revolving a closed half-disc.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using XYZ = Autodesk.Revit.DB.XYZ;

namespace RalveZo.Revit.Geometry
{
    public static class AVF
    {
        /// <summary>
        /// -1 means no result is registered; otherwise this holds the index from RegisterResult and
        /// is reused by later calls.
        /// </summary>
        public static int schemaId = -1;

        public static void PaintGeometryAVF(Document doc, object geometry, double value)
        {
            View v = doc.ActiveView;

            // A style is created only when the view has none, so an existing style is kept.
            if (v.AnalysisDisplayStyleId == ElementId.InvalidElementId)
            {
                CreateAVFDisplayStyle(doc, v);
            }
            Autodesk.Revit.DB.Analysis.SpatialFieldManager sfm = Autodesk.Revit.DB.Analysis.SpatialFieldManager.GetSpatialFieldManager(v);
            // A missing manager is created with one measurement per point, matching the
            // single-value lists built in AddSpatialPrimitives.
            if (sfm == null)
                sfm = Autodesk.Revit.DB.Analysis.SpatialFieldManager.CreateSpatialFieldManager(v, 1);

            // A cached id may come from another view's manager or a removed result, so it is
            // dropped when this manager does not list it.
            if (schemaId != -1)
            {
                if (!sfm.GetRegisteredResults().Contains(schemaId))
                {
                    schemaId = -1;
                }
            }

            if (schemaId == -1)
            {
                // The timestamp in the name keeps schemas from separate registrations distinctly
                // named.
                Autodesk.Revit.DB.Analysis.AnalysisResultSchema s = new Autodesk.Revit.DB.Analysis.AnalysisResultSchema("Nimbus Analysis Surface: " + DateTime.Now.ToString(), "Nimbus Analysis Surface");
                schemaId = sfm.RegisterResult(s);
            }

            // The identity transform places faces where they already are.
            Transform transform = Transform.Identity;

            // Geometry that is neither a Solid nor a Face is ignored without error.
            if (geometry is Solid)
            {
                foreach (Face f in ((Solid)geometry).Faces)
                {
                    AddSpatialPrimitives(sfm, f, transform, value);
                }
            }
            else if (geometry is Face)
            {
                AddSpatialPrimitives(sfm, (Face)geometry, transform, value);
            }
        }

        /// <summary>
        /// Each face becomes its own primitive, and the returned primitive id is not kept.
        /// </summary>
        public static void AddSpatialPrimitives(Autodesk.Revit.DB.Analysis.SpatialFieldManager sfm, Face face, Transform trf, double value)
        {
            int primId = sfm.AddSpatialFieldPrimitive(face, trf);
            IList<Autodesk.Revit.DB.UV> uvPts = new List<Autodesk.Revit.DB.UV>();
            var doubleList = new List<double>();
            List<Autodesk.Revit.DB.Analysis.ValueAtPoint> valList = new List<Autodesk.Revit.DB.Analysis.ValueAtPoint>();

            // can currently only pass UV points to sfm through FieldDomainPointsByUV class.
            BoundingBoxUV boundingBoxUV = face.GetBoundingBox();
            // A single sample at the minimum UV corner carries the whole value for the face.
            uvPts.Add(boundingBoxUV.Min);
            doubleList.Add(value);
            valList.Add(new Autodesk.Revit.DB.Analysis.ValueAtPoint(doubleList));

            Autodesk.Revit.DB.Analysis.FieldDomainPointsByUV pnts = new Autodesk.Revit.DB.Analysis.FieldDomainPointsByUV(uvPts);
            Autodesk.Revit.DB.Analysis.FieldValues vals = new Autodesk.Revit.DB.Analysis.FieldValues(valList);

            // Relies on the static schemaId, so a result must already be registered on this
            // manager.
            sfm.UpdateSpatialFieldPrimitive(primId, pnts, vals, schemaId);
        }

        public static void CreateAVFDisplayStyle(Document doc, View view)
        {
            Autodesk.Revit.DB.Analysis.AnalysisDisplayColoredSurfaceSettings cssSettings = new Autodesk.Revit.DB.Analysis.AnalysisDisplayColoredSurfaceSettings();
            cssSettings.ShowGridLines = false;
            cssSettings.ShowContourLines = true;
            Autodesk.Revit.DB.Analysis.AnalysisDisplayColorSettings colorSettings = new Autodesk.Revit.DB.Analysis.AnalysisDisplayColorSettings();
            Autodesk.Revit.DB.Analysis.AnalysisDisplayLegendSettings legendSettings = new Autodesk.Revit.DB.Analysis.AnalysisDisplayLegendSettings();
            // Contour lines are on, grid lines and the legend are off, and colour settings are
            // left at their defaults.
            legendSettings.ShowLegend = false;

            Autodesk.Revit.DB.Analysis.AnalysisDisplayStyle analysisDisplayStyle =
                       Autodesk.Revit.DB.Analysis.AnalysisDisplayStyle.CreateAnalysisDisplayStyle(doc, "Collisions: " + DateTime.Now.ToString(), cssSettings, colorSettings, legendSettings);

            view.AnalysisDisplayStyleId = analysisDisplayStyle.Id;
        }

        public static Solid CreateSphereAt(this XYZ centre, double radius)
        {
            Frame frame = new Frame(centre, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);
            // The arc runs from the bottom pole to the top pole through the +X point, giving a
            // half circle in the XZ plane.
            Arc lArc = Arc.Create(
                centre - radius * XYZ.BasisZ,
                centre + radius * XYZ.BasisZ,
                centre + radius * XYZ.BasisX);

            // This diameter goes from the top pole back to the bottom pole and closes the profile.
            Line diameter = Line.CreateBound(
              lArc.GetEndPoint(1),
              lArc.GetEndPoint(0));

            CurveLoop halfCircle = new CurveLoop();
            halfCircle.Append(lArc);
            halfCircle.Append(diameter);

            // Revolving the closed half-disc a full 2π about the frame's Z axis sweeps out the
            // sphere.
            List<CurveLoop> list = new List<CurveLoop>(1);
            list.Add(halfCircle);

            //Cannot create revolved geometry with an open curve loop. All curve loop must be closed.
            return GeometryCreationUtilities.CreateRevolvedGeometry(frame, list, 0,
              2 * Math.PI);
        }
    }
}
