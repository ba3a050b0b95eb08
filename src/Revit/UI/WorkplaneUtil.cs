/*
 * Makes a sketch plane the active view's work plane, built from a picked reference, given as a
 * SketchPlane or built from a geometric Plane. Each overload opens its own transaction only when
 * the document is not already modifiable, so it runs inside a caller's transaction or alone. It
 * commits only a transaction it started.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace RalveZo.Revit.UI
{
    public static class WorkplaneUtil
    {
        public static void SetActiveWorkPlane(Document doc, Reference plane)
        {
            using (Transaction t = new Transaction(doc))
            {
                if (!doc.IsModifiable)
                {
                    t.Start("Set Workplane");
                }
                // A new SketchPlane element is created on each call, here from the referenced
                // geometry.
                SketchPlane sp = SketchPlane.Create(doc, plane);
                doc.ActiveView.SketchPlane = sp;
                // Regenerate runs in both cases so the new work plane is in effect before the
                // method returns.
                doc.Regenerate();

                if (t.HasStarted())
                {
                    t.Commit();
                }
            }
        }

        public static void SetActiveWorkPlane(Document doc, SketchPlane sp)
        {
            using (Transaction t = new Transaction(doc))
            {
                if (!doc.IsModifiable)
                {
                    t.Start("Set Workplane");
                }
                doc.ActiveView.SketchPlane = sp;
                doc.Regenerate();

                if (t.HasStarted())
                {
                    t.Commit();
                }
            }
        }

        public static void SetActiveWorkPlane(Document doc, Plane plane)
        {
            using (Transaction t = new Transaction(doc))
            {
                if (!doc.IsModifiable)
                {
                    t.Start("Set Workplane");
                }
                SketchPlane sp = SketchPlane.Create(doc, plane);
                doc.ActiveView.SketchPlane = sp;
                doc.Regenerate();

                if (t.HasStarted())
                {
                    t.Commit();
                }
            }
        }
    }
}
