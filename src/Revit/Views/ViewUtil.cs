/*
 * Static helpers for Revit views: unique naming, finding view family types and views by built-in
 * parameter filters, locating the sheet a view sits on, deleting views, rotating crop regions,
 * computing cut-plane elevations, collecting detail lines and clearing temporary hide/isolate.
 * Most lookups build an ElementParameterFilter on one built-in parameter and take the first match
 * from a collector, giving null when nothing matches. Methods that change the model either start
 * their own transaction or reuse one already open. FindAngleToRotate derives a radian angle from a
 * crop loop of the kind RotateView accepts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalveZo.Common.Utils;
using RalveZo.Revit.Extensions;
using RalveZo.Revit.Geometry.Extensions;

namespace RalveZo.Revit.Views
{
    public static class ViewUtil
    {
        /// <summary>
        /// Returns name unchanged when it is not in existingNames; otherwise loops until a free
        /// value is produced. List.Contains compares strings exactly, so "a" and "A" count as
        /// different names.
        /// </summary>
        public static string GetUniqueViewName(string name, IList<string> existingNames)
        {
            string value = name;
            while (existingNames.Contains(value))
            {
                // The first collision appends " Copy0" (unless the name already ends with it). After
                // that, IncrementAlphanumString is applied until the name is free, for example "A",
                // then "A Copy0", then "A Copy1".
                if (value != name || value.EndsWith(" Copy0"))
                {
                    value = StringUtil.IncrementAlphanumString(value);
                }
                else
                {
                    value += " Copy0";
                }
            }

            return value;
        }


        /// <summary>
        /// Matches on the family name (SYMBOL_FAMILY_NAME_PARAM) containing stringToSearch rather
        /// than equalling it, so a short search text can match several families and only the first
        /// in collector order is returned, or null when none match.
        /// </summary>
        public static ElementId GetViewTypeIdByName(Document doc, string stringToSearch)
        {
            ParameterValueProvider provider = new ParameterValueProvider(new ElementId(BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM));
            FilterStringRuleEvaluator evaluator = new FilterStringContains();

            ElementFilter nameFilter = new ElementParameterFilter(new FilterStringRule(provider, evaluator, stringToSearch));

            FilteredElementCollector pvtCol = new FilteredElementCollector(doc);

            return pvtCol.OfClass(typeof(ViewFamilyType)).WherePasses(nameFilter).ToElementIds().FirstOrDefault();
        }

        /// <summary>
        /// Starts from the active view's direction and replaces it with the owner view's direction
        /// only when OwnerViewId resolves to a View.
        /// </summary>
        public static XYZ GetViewDirectionForOwnerView(FilledRegion filledRegion)
        {
            Document doc = filledRegion.Document;
            var viewId = filledRegion.OwnerViewId;
            var ownerView = doc.GetElement(viewId) as View;
            XYZ viewDir = doc.ActiveView.ViewDirection;

            if (ownerView != null)
            {
                viewDir = ownerView.ViewDirection;
            }

            return viewDir;
        }

        /// <summary>
        /// View types outside the eight listed cases return null before any query runs. The lookup
        /// needs a type name exactly equal (FilterStringEquals on SYMBOL_NAME_PARAM) to the mapped
        /// text, so a project whose types were renamed gets no match from FirstElementId.
        /// </summary>
        public static ElementId GetViewTypeIdByType(Document doc, ViewType vt)
        {
            string viewTypeName;

            switch (vt)
            {
                case ViewType.FloorPlan:
                    viewTypeName = "Floor Plan";
                    break;
                case ViewType.CeilingPlan:
                    viewTypeName = "Ceiling Plan";
                    break;
                case ViewType.Elevation:
                    viewTypeName = "Elevation";
                    break;
                case ViewType.Section:
                    viewTypeName = "Section";
                    break;
                case ViewType.ThreeD:
                    viewTypeName = "3D View";
                    break;
                case ViewType.Detail:
                    viewTypeName = "Detail";
                    break;
                case ViewType.AreaPlan:
                    viewTypeName = "Area Plan";
                    break;
                case ViewType.EngineeringPlan:
                    viewTypeName = "Structural Plan";
                    break;
                default:
                    return null;
            }

            ParameterValueProvider provider = new ParameterValueProvider(new ElementId(BuiltInParameter.SYMBOL_NAME_PARAM));

            FilterStringRuleEvaluator evaluator = new FilterStringEquals();

            ElementFilter typeFilter = new ElementParameterFilter(new FilterStringRule(provider, evaluator, viewTypeName));

            return doc.NewCollector()
                .OfClass(typeof(ViewFamilyType))
                .WherePasses(typeFilter)
                .FirstElementId();
        }

        /// <summary>
        /// The foreach casts every element to View, so viewsToFilter must hold only views or an
        /// InvalidCastException is thrown. Views without a type are skipped, and the type-name test
        /// is an ordinal, case-sensitive substring match.
        /// </summary>
        private static List<View> FilterViewsByTypeName(ICollection<Element> viewsToFilter, string stringTypeNameShouldContain, Document doc)
        {
            List<View> views = new List<View>();
            foreach (View v in viewsToFilter)
            {
                ElementId typeId = v.GetTypeId();
                if (typeId != ElementId.InvalidElementId)
                {
                    string typeName = doc.GetElement(typeId).Name;
                    if (typeName.Contains(stringTypeNameShouldContain))
                    {
                        views.Add(v);
                    }
                }
            }

            return views;
        }

        /// <summary>
        /// Elevation is level elevation plus the cut-plane offset, made relative to the project
        /// base point. Example: level at 10.0, cut offset 4.0 and base point Z 2.0 give 10.0 + 4.0
        /// - 2.0 = 12.0, in internal units.
        /// </summary>
        public static double GetPlanCutPlaneElevation(ViewPlan plan)
        {
            PlanViewRange range = plan.GetViewRange();

            var lvlElevation = plan.GenLevel.Elevation;
            var cutOffset = range.GetOffset(PlanViewPlane.CutPlane);

            var elevation = lvlElevation + cutOffset;

            var projectBasePoint = SiteUtil.GetProjectBasePointXYZ(plan.Document);

            return elevation - projectBasePoint.Z;
        }

        /// <summary>
        /// Needs an exact match on VIEW_NAME; OfClass(View) also covers templates and sheets, and
        /// the first match or null is returned.
        /// </summary>
        public static ElementId GetViewByName(Document doc, string viewName)
        {
            ParameterValueProvider provider = new ParameterValueProvider(new ElementId(BuiltInParameter.VIEW_NAME));
            FilterStringRuleEvaluator evaluator = new FilterStringEquals();
            ElementFilter viewNameFilter = new ElementParameterFilter(new FilterStringRule(provider, evaluator, viewName));

            FilteredElementCollector viewCol = new FilteredElementCollector(doc);
            return viewCol.OfClass(typeof(View)).WherePasses(viewNameFilter).ToElementIds().FirstOrDefault();
        }

        /// <summary>
        /// Same query as GetViewByName but with a substring rule, so the first view in collector
        /// order whose name contains the text wins.
        /// </summary>
        public static ElementId GetFirstViewWhosNameContains(Document doc, string stringViewNameShouldContain)
        {
            ParameterValueProvider provider = new ParameterValueProvider(new ElementId(BuiltInParameter.VIEW_NAME));
            FilterStringRuleEvaluator evaluator = new FilterStringContains();
            ElementFilter viewNameFilter = new ElementParameterFilter(new FilterStringRule(provider, evaluator, stringViewNameShouldContain));

            FilteredElementCollector viewCol = new FilteredElementCollector(doc);
            return viewCol.OfClass(typeof(View)).WherePasses(viewNameFilter).ToElementIds().FirstOrDefault();
        }

        /// <summary>
        /// Legend views, a missing VIEWPORT_SHEET_NUMBER parameter and a null or empty sheet number
        /// all return null. Otherwise sheets are scanned in order and the first drawing sheet whose
        /// SheetNumber exactly equals the view's value is returned.
        /// </summary>
        public static ElementId GetSheetFromView(View view)
        {
            Document doc = view.Document;

            if (view.ViewType == ViewType.Legend)
            {
                return null;
            }

            Parameter sheetNumberParam = view.get_Parameter(BuiltInParameter.VIEWPORT_SHEET_NUMBER);

            if (sheetNumberParam == null)
            {
                return null;
            }

            string sheetNumber = sheetNumberParam.AsString();

            if (sheetNumber == null || sheetNumber == "")
            {
                return null;
            }
            else
            {
                FilteredElementCollector cSheets = new FilteredElementCollector(doc);
                foreach (ElementId sheetId in cSheets
                    .OfCategory(BuiltInCategory.OST_Sheets)
                    .OfClass(typeof(ViewSheet)).ToElementIds())
                {
                    if (doc.GetElement(sheetId) is ViewSheet sheet
                        && sheet.ViewType == ViewType.DrawingSheet
                        && sheet.SheetNumber == sheetNumber)
                    {
                        return sheetId;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Switches the active view away from any view in the list before deleting, since Revit
        /// will not delete the active view. The switch is done before the transaction opens, and
        /// the transaction is started unconditionally, so this cannot be called inside an already
        /// open transaction.
        /// </summary>
        public static void DeleteViews(UIDocument uidoc, List<ElementId> viewsToDelete)
        {
            Document doc = uidoc.Document;

            // Activate a view not in list to delete
            if (viewsToDelete.Contains(uidoc.ActiveView.Id))
            {
                // Prefers a 3D view; if none exists or it is itself being deleted, the first
                // ordinary non-template view not in the list is activated instead.
                View v3d = ViewUtil.Get3dView(doc);
                if (v3d != null && !viewsToDelete.Contains(v3d.Id))
                {
                    uidoc.ActiveView = v3d;
                }
                else
                {
                    FilteredElementCollector cViews = new FilteredElementCollector(doc);
                    foreach (ElementId viewId in cViews.OfClass(typeof(View)).ToElementIds())
                    {
                        if (doc.GetElement(viewId) is View view
                            && !viewsToDelete.Contains(view.Id)
                            && !view.IsTemplate
                            && view.ViewType != ViewType.Undefined
                            && view.ViewType != ViewType.ProjectBrowser
                            && view.ViewType != ViewType.SystemBrowser
                            && view.ViewType != ViewType.Internal)
                        {
                            uidoc.ActiveView = view;
                            break;
                        }
                    }
                }
            }

            // Delete Views
            using (Transaction t = new Transaction(doc))
            {
                t.Start("Delete Views");
                // ToList hands doc.Delete a separate list, so the caller's list is not passed to
                // Revit directly.
                doc.Delete(viewsToDelete.ToList());
                t.Commit();
            }
        }

        /// <summary>
        /// Returns the active view when it is 3D; otherwise the first non-template View3D in
        /// collector order, or null if the document has none.
        /// </summary>
        public static View3D Get3dView(Document doc)
        {
            if (doc.ActiveView is View3D)
            {
                return doc.ActiveView as View3D;
            }

            FilteredElementCollector cViews = new FilteredElementCollector(doc);
            return cViews.OfClass(typeof(View3D)).Cast<View3D>().FirstOrDefault(x => !x.IsTemplate);
        }

        /// <summary>
        /// Matches the open UI views by ViewId against the document's active view; returns null
        /// when no open UI view has that id.
        /// </summary>
        public static UIView GetActiveUiView(UIDocument uidoc)
        {
            Autodesk.Revit.DB.View view = uidoc.Document.ActiveView;

            IList<UIView> views = uidoc.GetOpenUIViews();
            UIView uiview = null;
            foreach (UIView uv in views)
            {
                if (uv.ViewId.Equals(view.Id))
                {
                    uiview = uv;
                    break;
                }
            }

            return uiview;
        }

        /// <summary>
        /// Rotates the crop box element about a vertical axis through the midpoint of the crop box
        /// Min and Max; angle is in radians, as RotateElement expects. The same view object is
        /// returned.
        /// </summary>
        public static View RotateView(View viewToRotate, double angle)
        {
            Document doc = viewToRotate.Document;

            //get crop box
            ElementId cropBoxId = ViewCropUtil.GetCropBoxForView(viewToRotate);
            Element cropBox = doc.GetElement(cropBoxId);

            //get center point of the crop 
            BoundingBoxXYZ bb = viewToRotate.CropBox;
            XYZ center = 0.5 * (bb.Max + bb.Min);

            //create a unit vertical (Z) line at that center
            Line line = Line.CreateBound(center, center + XYZ.BasisZ);

            //rotate the viewCrop Element
            ElementTransformUtils.RotateElement(doc, cropBox.Id, line, angle);

            return viewToRotate;
        }

        /// <summary>
        /// Gives the rotation, folded into 0 to about 0.79 radians (45 degrees), of the dominant
        /// edge direction in the loop. Each curve's angle from the X axis about Z is taken modulo
        /// 90 degrees and rounded to two decimals, so parallel and perpendicular edges share one
        /// value. An empty loop makes Last throw.
        /// </summary>
        public static double FindAngleToRotate(CurveLoop cropLoop)
        {
            IList<double> rotURads = new List<double>();

            IList<IList<Curve>> curvesByDirection = new List<IList<Curve>>();

            foreach (Curve curve in cropLoop)
            {
                XYZ curveDir = curve.Direction();

                double rotAngle = Math.Abs(Math.Round(XYZ.BasisX.AngleOnPlaneTo(curveDir, XYZ.BasisZ) % RalveZo.Common.Math.Math.Angle2Rads(90), 2));
                // Angles above 45 degrees are folded to their distance from 90 degrees. Example:
                // an edge at 60 degrees gives 1.05 rad, and |1.05 - 1.5708| rounds to 0.52, the
                // same as an edge at 30 degrees, so the sign of the rotation is not kept.
                if (rotAngle > RalveZo.Common.Math.Math.Angle2Rads(45))
                {
                    rotAngle = Math.Abs(Math.Round(rotAngle - RalveZo.Common.Math.Math.Angle2Rads(90), 2));
                }

                // Grouping relies on exact equality of the rounded doubles; the two-decimal
                // rounding is what lets nearly parallel edges land in one group.
                if (rotURads.Contains(rotAngle))
                {
                    var index = rotURads.IndexOf(rotAngle);
                    curvesByDirection[index].Add(curve);
                }
                else
                {
                    rotURads.Add(rotAngle);

                    curvesByDirection.Add(new List<Curve> { curve });
                }
            }

            // Groups are ordered by total curve length and the last is taken; OrderBy is stable,
            // so on a tie the group first created later wins.
            var largestDir = curvesByDirection
                .OrderBy(list => list.Sum(line => line.Length))
                .Last();

            var largestIndex = curvesByDirection.IndexOf(largestDir);

            return rotURads[largestIndex];
        }

        /// <summary>
        /// Collects curve elements owned by the view whose CURVE_IS_DETAIL is 1, then keeps only
        /// DetailLine instances, so other detail curve subclasses that pass the filter are dropped.
        /// </summary>
        public static List<DetailLine> GetDetailLinesInView(Document doc, View view)
        {
            ElementParameterFilter paramFilter = new ElementParameterFilter(
                        new FilterIntegerRule(
                            new ParameterValueProvider(
                                new ElementId(BuiltInParameter.CURVE_IS_DETAIL)),
                            new FilterNumericEquals(), 1));

            FilteredElementCollector collector = new FilteredElementCollector(doc, view.Id);
            IList<Element> allElementsInView = collector.OfClass(typeof(CurveElement)).WherePasses(paramFilter).ToElements();

            List<DetailLine> lines = new List<DetailLine>();
            foreach (var e in allElementsInView)
            {
                if (e is DetailLine dl)
                {
                    lines.Add(dl);
                }
            }

            return lines;
        }


        [Obsolete("Use ViewCropUtil.GetCropBoxForView() method.")]
        public static ElementId GetCropBoxFor(View view)
        {
            // Selects elements whose ID_PARAM value equals the view's id, then skips the view
            // itself and returns the first other id, or null.
            var Param = new ParameterValueProvider(new ElementId(BuiltInParameter.ID_PARAM)); //-1002100
            var ParamCriteria = new FilterElementIdRule(Param, new FilterNumericEquals(), view.Id);

            var ParamFilter = new ElementParameterFilter(ParamCriteria);

            // return first element
            return new FilteredElementCollector(view.Document).WherePasses(ParamFilter).ToElementIds()
                .FirstOrDefault(a => !(a.IntegerValue == view.Id.IntegerValue));
        }

        /// <summary>
        /// True only for area, ceiling, elevation, floor, section and engineering plan views; every
        /// other view type, including 3D and drafting, gives false.
        /// </summary>
        public static bool IsViewDimensionable(View v)
        {
            return v.ViewType == ViewType.AreaPlan ||
                   v.ViewType == ViewType.CeilingPlan ||
                   v.ViewType == ViewType.Elevation ||
                   v.ViewType == ViewType.FloorPlan ||
                   v.ViewType == ViewType.Section ||
                   v.ViewType == ViewType.EngineeringPlan;
        }

        public static void ResetTemporaryHideElements(View viewToReset)
        {
            Document doc = viewToReset.Document;
            using (Transaction t = new Transaction(doc))
            {
                // A transaction is started only when none is open; otherwise the change joins the
                // caller's transaction.
                if (!doc.IsModifiable) { t.Start("Reset Hide"); }

                viewToReset.DisableTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate);

                // HasStarted is true only if Start ran here, so a caller's transaction is left for
                // the caller to commit.
                if (t.HasStarted()) { t.Commit(); }
            }
        }

        public static void ResetTemporaryHideElementsInAllDocumentViews(UIDocument uidoc)
        {
            Document doc = uidoc.Document;
            using (Transaction t = new Transaction(doc))
            {
                if (!doc.IsModifiable) { t.Start("Reset Hide"); }

                // Visits every open UI view and skips ids that do not resolve to a View or views
                // that cannot use temporary visibility modes, since disabling the mode there is
                // not allowed.
                foreach (var v in uidoc.GetOpenUIViews())
                {
                    var view = doc.GetElement(v.ViewId) as View;

                    if (view != null && view.CanUseTemporaryVisibilityModes())
                    {
                        view.DisableTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate);
                    }
                }

                if (t.HasStarted()) { t.Commit(); }
            }
        }
    }
}
