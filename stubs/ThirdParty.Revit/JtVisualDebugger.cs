// Stand-in for the outside ThirdParty.Revit JtVisualDebugger: draws a model line between two points.
using System;
using Autodesk.Revit.DB;

namespace ThirdParty.Revit
{
    public static class JtVisualDebugger
    {
        /// <summary>
        /// Needs an open transaction. The line is hosted on a new sketch plane that contains it.
        /// </summary>
        public static ModelLine CreateModelLine(Document doc, XYZ p, XYZ q)
        {
            XYZ v = q - p;
            // The plane normal is across the line, against Z unless the line is vertical.
            XYZ w = Math.Abs(v.X) + Math.Abs(v.Y) > JtUtil.TolPointOnPlane ? XYZ.BasisZ : XYZ.BasisY;
            XYZ normal = v.CrossProduct(w).Normalize();
            SketchPlane sketchPlane = SketchPlane.Create(doc, Plane.CreateByNormalAndOrigin(normal, p));
            return doc.Create.NewModelCurve(Line.CreateBound(p, q), sketchPlane) as ModelLine;
        }
    }
}
