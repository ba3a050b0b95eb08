/*
 * Adjusts crop regions and scope boxes of Revit views. Methods that open their own Transaction
 * start it only when the document is not already modifiable, so they work both inside and outside
 * a caller's transaction. The elevation methods work out a bottom and top Z from wall parameters,
 * room height or a ray cast, then all pass them to AdjustElevationCropBoundaryToElevations, which
 * rebuilds the crop rectangle. Ray casts need a 3D view, which is then removed again, either by
 * rolling back a SubTransaction or by deleting it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using RalveZo.Common.Math;
using RalveZo.Revit.Elements;
using RalveZo.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalveZo.Revit.Views
{
    public static class ViewCropUtil
    {
        public static void CropViewToCurveLoop(View v, CurveLoop loop)
        {
            // Open or non-planar loops are rejected with a dialog before anything changes, because
            // a crop shape must be a closed loop lying in one plane.
            if (loop.IsOpen() || !loop.HasPlane())
            {
                UIUtil.ShowRevitDialogMessage("Error with CurveLoop in {CropViewToCurveLoop} method", "Loop is either open or non-planar.");
                return;
            }

            Document doc = v.Document;
            ViewCropRegionShapeManager cropRegionShapeMgr = v.GetCropRegionShapeManager();

            // A shape the manager rejects returns silently, with no dialog and no change to the
            // view.
            if (!cropRegionShapeMgr.IsCropRegionShapeValid(loop))
                return;

            using (Transaction t = new Transaction(doc))
            {
                // If the caller already holds a transaction, the changes join it; the HasStarted
                // check below commits only a transaction this method started itself.
                if (!doc.IsModifiable)
                    t.Start("Crop View");

                v.CropBoxActive = true;
                cropRegionShapeMgr.SetCropShape(loop);

                if (t.HasStarted())
                    t.Commit();
            }
        }

        /// <summary>
        /// Opens no transaction, so the caller must already have the document modifiable.
        /// </summary>
        public static void CropViewToBoundingBox(View v, BoundingBoxXYZ bb)
        {
            v.CropBoxActive = true;
            v.CropBox = bb;
        }

        public static bool SetViewScopeBox(View v, Element scopeBox)
        {
            return SetViewScopeBox(v, scopeBox.Id);
        }

        /// <summary>
        /// Writes the scope box id into VIEWER_VOLUME_OF_INTEREST_CROP and returns Parameter.Set's
        /// result, so false means the view did not accept the value.
        /// </summary>
        public static bool SetViewScopeBox(View v, ElementId scopeBoxId)
        {
            Document doc = v.Document;

            bool rtn = false;

            using (Transaction t = new Transaction(doc))
            {
                if (!doc.IsModifiable)
                    t.Start("Set Scope Box");
                
                rtn = v.get_Parameter(BuiltInParameter.VIEWER_VOLUME_OF_INTEREST_CROP).Set(scopeBoxId);
                
                if (t.HasStarted())
                    t.Commit();
            }

            return rtn;
        }

        [Obsolete("Use GetCropBoxForView method.")]
        public static ElementId GetViewsCropBoxId(View view)
        {
            // Finds elements whose ID_PARAM equals the view's id; the view itself matches too, so
            // it is skipped and the first other match is returned, or null when there is none.
            var paramFilter = new ElementParameterFilter(
                                              new FilterElementIdRule(
                                              new ParameterValueProvider(
                                              new ElementId(BuiltInParameter.ID_PARAM)),
                                              new FilterNumericEquals(),
                                              view.Id));

            return new FilteredElementCollector(view.Document)
                                         .WherePasses(paramFilter)
                                         .ToElementIds()
                                         .FirstOrDefault(id => id.IntegerValue != view.Id.IntegerValue);
        }

        public static ViewSection AdjustElevationCropBoundaryToTopOfWall(ViewSection elevation, Wall wall)
        {
            // Bottom is the level's project elevation plus the base offset, and top adds the
            // unconnected height: a level at 10 ft with a 0.5 ft offset and a 9 ft height gives
            // 10.5 to 19.5.
            double level = (wall.Document.GetElement(wall.LevelId) as Level).ProjectElevation
                + wall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).AsDouble();
            double height = wall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble();
            double top = level + height;

            return AdjustElevationCropBoundaryToElevations(elevation, level, top);
        }

        /// <summary>
        /// Must run inside an open transaction, like the other crop adjustments. Only the crop is
        /// kept; the sub-transaction only exists so inserts can be deleted and a 3D view created for
        /// ray casting, and is rolled back.
        /// </summary>
        public static ViewSection AdjustElevationCropBoundaryToTopOfWall(ViewSection elevation, Room r)
        {
            Document doc = elevation.Document;

            Wall closeWall = null;
            using (SubTransaction t = new SubTransaction(doc))
            {
                t.Start();

                SpatialElementBoundaryOptions boundaryOptions = new SpatialElementBoundaryOptions();

                // Segments are flattened across all boundary loops, and only those in the host
                // document are resolved. Inserts in each boundary host are deleted so the ray can
                // reach the wall itself; ids that no longer resolve, such as ones already deleted
                // through an earlier segment, are skipped.
                foreach (BoundarySegment seg in r.GetBoundarySegments(boundaryOptions).SelectMany(x => x.Select(y => y)).ToList())
                {
                    Element e = null;
                    if (seg.LinkElementId == ElementId.InvalidElementId)
                        e = doc.GetElement(seg.ElementId);

                    if (e is HostObject wall)
                        foreach (var id in wall.FindInserts(true, false, true, false))
                            if (doc.GetElement(id) != null)
                                doc.Delete(id);
                }

                ElementCategoryFilter wallCat = new ElementCategoryFilter(BuiltInCategory.OST_Walls);

                // ReferenceIntersector needs a 3D view; if no perspective view is made, an
                // isometric one is built from the first three-dimensional view family type.
                View3D isoView = View3D.CreatePerspective(doc, ViewUtil.GetViewTypeIdByName(doc, "3D View"));

                if (isoView == null)
                {
                    var collector = new FilteredElementCollector(doc);
                    ViewFamilyType threeDeeType = collector.OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>().FirstOrDefault(k => k.ViewFamily == ViewFamily.ThreeDimensional);               

                    isoView = View3D.CreateIsometric(doc, threeDeeType.Id);
                }

                // The ray starts 4 ft above the room's location point and runs along the
                // elevation's view direction; the first wall element it hits is taken.
                ReferenceWithContext nearest = new ReferenceIntersector(wallCat, FindReferenceTarget.Element, isoView)
                                                                    .FindNearest((r.Location as LocationPoint).Point+new XYZ(0,0,4), elevation.ViewDirection);

                if (nearest != null)
                {
                    Reference wallRef = nearest.GetReference();

                    if (wallRef.LinkedElementId != ElementId.InvalidElementId)
                        closeWall = LinkUtil.GetElementFromLinkElement(doc, wallRef) as Wall;
                    else
                        closeWall = doc.GetElement(wallRef.ElementId) as Wall;
                }

                // Rolling back restores the deleted inserts and removes the 3D view. The wall
                // found was not deleted, so closeWall stays usable.
                t.RollBack();
            }

            // Falls back to the room's own height when no wall was hit.
            return closeWall != null ? AdjustElevationCropBoundaryToTopOfWall(elevation, closeWall) : AdjustElevationCropBoundaryToRoomHeight(elevation, r);
        }

        public static ViewSection AdjustElevationCropBoundaryToRoomHeight(ViewSection elevation, Room r)
        {
            // Bottom is the level elevation plus the room's base offset, and top adds the
            // unbounded height.
            double level = r.Level.Elevation + r.BaseOffset;
            double height = r.UnboundedHeight;
            double top = level + height;

            return AdjustElevationCropBoundaryToElevations(elevation, level, top);
        }



        public static ViewSection AdjustElevationCropBoundaryToFloorRoofAbove(ViewSection elevation, Room r)
        {
            XYZ originPt = (r.Location as LocationPoint).Point;

            return AdjustElevationCropBoundaryToFloorRoofAbove(elevation, originPt);
        }

        /// <summary>
        /// Must run inside an open transaction; the 3D view for the ray cast is made in a
        /// sub-transaction that is rolled back. topElevation stays at 1.0 when nothing is hit
        /// above, so the crop then runs from the point's Z up to Z = 1.0.
        /// </summary>
        public static ViewSection AdjustElevationCropBoundaryToFloorRoofAbove(ViewSection elevation, XYZ originPt)
        {
            Document doc = elevation.Document;
            double topElevation = 1.0;
            using (SubTransaction t = new SubTransaction(doc))
            {
                t.Start();

                View3D isoView = View3D.CreatePerspective(doc, ViewUtil.GetViewTypeIdByName(doc, "3D View"));
                if (isoView == null)
                {
                    var collector = new FilteredElementCollector(doc);
                    ViewFamilyType threeDeeType = collector.OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>().FirstOrDefault(k => k.ViewFamily == ViewFamily.ThreeDimensional);               
                    isoView = View3D.CreateIsometric(doc, threeDeeType.Id);
                }

                ElementCategoryFilter floorCategoryFilter = new ElementCategoryFilter(BuiltInCategory.OST_Floors);
                ElementCategoryFilter roofCategoryFilter = new ElementCategoryFilter(BuiltInCategory.OST_Roofs);

                // The ray starts InToFt(0.5) above the point and runs along +Z, so only floor or
                // roof faces above it are found. The Z of the hit point becomes the crop top.
                ReferenceWithContext nearest = new ReferenceIntersector(new LogicalOrFilter(floorCategoryFilter, roofCategoryFilter), FindReferenceTarget.Face, isoView)
                            .FindNearest(originPt + XYZ.BasisZ * RalveZo.Common.Math.Math.InToFt(0.5), XYZ.BasisZ);
                if (nearest != null)
                {
                    Reference floorRoofRef = nearest.GetReference();

                    topElevation = floorRoofRef.GlobalPoint.Z;
                }
                t.RollBack();
            }

            return AdjustElevationCropBoundaryToElevations(elevation, originPt.Z, topElevation);
        }

        
        /// <summary>
        /// Same lookup as GetViewsCropBoxId: the first element other than the view whose ID_PARAM
        /// equals the view's id, or null.
        /// </summary>
        public static ElementId GetCropBoxForView(View view)
        {
            var paramFilter = new ElementParameterFilter(
                                              new FilterElementIdRule(
                                              new ParameterValueProvider(new ElementId(BuiltInParameter.ID_PARAM)),
                                              new FilterNumericEquals(),
                                              view.Id));

            return new FilteredElementCollector(view.Document)
                                          .WherePasses(paramFilter)
                                          .ToElementIds()
                                          .FirstOrDefault(id => id.IntegerValue != view.Id.IntegerValue);

        }


        /// <summary>
        /// Sets view properties and the crop shape without opening a transaction, so the caller
        /// must have one open. Only the vertical extent changes; the bottom edge's X and Y are
        /// kept.
        /// </summary>
        public static ViewSection AdjustElevationCropBoundaryToElevations(ViewSection elevation, double bottomElevation, double topElevation)
        {
            elevation.CropBoxActive = true;
            elevation.CropBoxVisible = true;
  
            ViewCropRegionShapeManager vsm = elevation.GetCropRegionShapeManager();
            CurveLoop cLoop0 = vsm.GetCropShape().First();         //Only ever 1 loop for elevations.
            if (cLoop0 == null)
                return elevation;

            //Order by the first Z endpoint first.
            Curve c1 = cLoop0.OrderBy(c => c.GetEndPoint(0).Z)
                             .ThenBy(c => c.GetEndPoint(1).Z).ToList().FirstOrDefault();

            if (c1 == null) 
                return elevation;

            //Move the lowest line to the bottom elevation and build the rectangle up to the top elevation.
            XYZ p1 = c1.GetEndPoint(0);
            XYZ p2 = c1.GetEndPoint(1);
            // P1 to P2 lies along the bottom at bottomElevation, P3 sits above P2 and P4 above P1,
            // so the four lines close the loop in order. With bottom 10.5 and top 19.5, the
            // rectangle spans those Z values.
            XYZ newP1 = new XYZ(p1.X, p1.Y, bottomElevation);
            XYZ newP2 = new XYZ(p2.X, p2.Y, bottomElevation);
            XYZ newP4 = new XYZ(newP1.X, newP1.Y, topElevation);
            XYZ newP3 = new XYZ(newP2.X, newP2.Y, topElevation);

            Line l1a = Line.CreateBound(newP1, newP2);
            Line l1b = Line.CreateBound(newP2, newP3);
            Line l1c = Line.CreateBound(newP3, newP4);
            Line l1d = Line.CreateBound(newP4, newP1);


            CurveLoop cLoop = CurveLoop.Create(new List<Curve>() { l1a, l1b, l1c, l1d });
            if (cLoop == null) 
                return elevation;

            vsm.SetCropShape(cLoop);

            return elevation;
        }

        /// <summary>
        /// Casts from the view origin along the view direction and stops at the first wall, window
        /// or door. It returns null when nothing is hit or when the hit is neither a wall nor
        /// hosted by one. The 3D view is deleted directly, with no sub-transaction, so a
        /// transaction must be open.
        /// </summary>
        public static Wall GetWallInElevationView(ViewSection elevation)
        {
            Document doc = elevation.Document;

            View3D isoView = View3D.CreatePerspective(doc, ViewUtil.GetViewTypeIdByName(doc, "3D View"));

            // The ray starts at the view origin.
            XYZ viewOrigin = elevation.Origin;
            ElementCategoryFilter wallCat = new ElementCategoryFilter(BuiltInCategory.OST_Walls);
            ElementCategoryFilter windowCat = new ElementCategoryFilter(BuiltInCategory.OST_Windows);
            ElementCategoryFilter doorCat = new ElementCategoryFilter(BuiltInCategory.OST_Doors);

            ReferenceWithContext nearest = new ReferenceIntersector(new LogicalOrFilter(new List<ElementFilter>() { wallCat, windowCat, doorCat }), FindReferenceTarget.Element, isoView)
                            .FindNearest(viewOrigin, elevation.ViewDirection);

            if (nearest == null)
            {
                doc.Delete(isoView.Id);
                return null;
            }

            Reference closestRef = nearest.GetReference();


            Element e;

            if (closestRef.LinkedElementId == ElementId.InvalidElementId)
                e = doc.GetElement(closestRef.ElementId);
            else
                e = LinkUtil.GetElementFromLinkElement(doc, closestRef);


            Wall rtnWall = null;

            if (e is Wall wall)
                rtnWall = wall;

            // A window or door resolves to its host only when that host is a Wall; otherwise the
            // result stays null.
            if (e is FamilyInstance fi)
                rtnWall = fi.Host as Wall;

            doc.Delete(isoView.Id);


            return rtnWall;
        }
    }
}
