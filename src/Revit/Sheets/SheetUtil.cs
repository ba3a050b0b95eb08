using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalveZo.Common.Math;
using RalveZo.Revit.Extensions;
using RalveZo.Revit.Geometry.Extensions;
using RalveZo.Revit.Views;


namespace RalveZo.Revit.Sheets
{
    public static class SheetUtil
    {
        
        public static IEnumerable<ViewSheet> GetAllSheets(Document doc)
        {
            return doc.NewCollector().OfClass(typeof (ViewSheet)).WhereElementIsNotElementType().ToElements().Cast<ViewSheet>();
        }

        public static List<View> GetAllViewsOnSheet(ViewSheet sheet)
        {
            var doc = sheet.Document;

            // Placed ids that do not resolve to a View are dropped.
            return sheet.GetAllPlacedViews().ToList().Select(vid => doc.GetElement(vid)).OfType<View>().ToList();
        }
        
        public static IEnumerable<Viewport> GetAllViewportsOnSheet(ViewSheet sheet)
        {
            var doc = sheet.Document;

            return sheet.GetAllViewports().Select(vpid => doc.GetElement(vpid)).OfType<Viewport>();
            
        }

        public static View GetViewByDetailNumber(string detailNumber, ViewSheet sheet)
        {
            // Uses an exact, case-sensitive match and returns the first view found, or null.
            return GetAllViewsOnSheet(sheet).FirstOrDefault(v => v.get_Parameter(BuiltInParameter.VIEWPORT_DETAIL_NUMBER).AsString() == detailNumber);
        }
        

        public static FamilyInstance GetTitleBlockInstance(ViewSheet sheet)
        {
            var doc = sheet.Document;

            var titleBlockCatFilter = new ElementCategoryFilter((BuiltInCategory.OST_TitleBlocks));
            // Takes the first title-block element that depends on the sheet and returns null when
            // there is none.
            ElementId titleBlockId = sheet.GetDependentElements(titleBlockCatFilter).FirstOrDefault();

            //Check for titleblock
            if(titleBlockId != null)
            {
                return doc.GetElement(titleBlockId) as FamilyInstance;

            }
            return null;
        }

        public static ElementId GetTitleBlockElementId(ViewSheet s, out ElementId titleblockTypeId)
        {
            var doc = s.Document;
            titleblockTypeId = null;

            // Scoping the collector to the sheet's id limits it to elements owned by that sheet.
            // Only the first title block is returned, and both outputs are null when the sheet has
            // none.
            FilteredElementCollector collector = new FilteredElementCollector(doc, s.Id);
            
            var tb = collector.OfCategory(BuiltInCategory.OST_TitleBlocks).FirstElement();
            if(tb != null)
            {
                titleblockTypeId = tb.GetTypeId();
                return tb.Id;
            }
            return null;
        }


        public static BoundingBoxXYZ GetTitleBlockBoundingBoxFromSheet(ViewSheet sheet, bool showErrorMessage = false)
        {
            var doc = sheet.Document;

            var collector = new FilteredElementCollector(doc, sheet.Id);
            
            IList<FamilyInstance> tbList = collector
                .OfClass(typeof (FamilyInstance))
                .OfCategory(BuiltInCategory.OST_TitleBlocks)
                .Cast<FamilyInstance>()
                .ToList();

            // Returns null both when there is no title block and when there is more than one,
            // since the box would be ambiguous. A dialog is shown only on request.
            if (tbList.Any() == false)
            {
                if (showErrorMessage)
                {
                    UI.UIUtil.ShowRevitDialogMessage("RalveZo Error",
                        "Could not calculate bounding box of title block, because no title blocks could be found on sheet " +
                        sheet.Title);
                }
                return null;
            }

            if (tbList.Count > 1)
            {
                if (showErrorMessage)
                {
                    UI.UIUtil.ShowRevitDialogMessage("RalveZo Error",
                        "Could not calculate bounding box of title block, because more than 1 title block was found on sheet " +
                        sheet.Title);
                }
                return null;
            }

            FamilyInstance tb = tbList.Single();

            // The box is taken in the sheet's coordinates.
            return tb.get_BoundingBox(sheet);
        }

        public static BoundingBoxUV GetTitleblockDrawingArea(ViewSheet sheet)
        {
            double rightBorder, topBorder, leftBorder, bottomBorder;
            GetTitleBlockBorderWidths(sheet, out rightBorder, out topBorder, out leftBorder, out bottomBorder);

            var tbBB = sheet.Outline;

            var ptMin = tbBB.Min;
            var ptMax = tbBB.Max;

            // BoundingBoxUV takes the corners (minU, minV, maxU, maxV), so the borders move them
            // inward. For example, an outline of (0,0)-(3,2) with borders L 0.2, B 0.1, R
            // 0.1, T 0.1 gives (0.2,0.1)-(2.9,1.9).
            var newPtMaxU = ptMax.U - rightBorder;
            var newPtMaxV = ptMax.V - topBorder;
            var newPtMinU = ptMin.U + leftBorder;
            var newPtMinV = ptMin.V + bottomBorder;

            return new BoundingBoxUV(newPtMinU, newPtMinV, newPtMaxU, newPtMaxV);
        }

        
        /// <summary>
        /// Measures the title block's margins by opening its family and reading its detail lines.
        /// All four widths stay 0 when the symbol is null, when the owning document is modifiable,
        /// or when either ray below crosses no border line on one side of the centre. The family
        /// document is closed again once its lines are read.
        /// </summary>
        public static void GetTitleBlockBorderWidths(FamilySymbol titleblockFamily, out double rightBorder, out double topBorder, out double leftBorder, out double bottomBorder)
        {
            rightBorder = 0;
            topBorder = 0;
            leftBorder = 0;
            bottomBorder = 0;

            if (titleblockFamily == null)
            {
                return;
            }

            Document tbDoc = titleblockFamily.Document;
            // EditFamily cannot be called while the document has an open transaction, so inside
            // one this returns with zero widths.
            if (tbDoc.IsModifiable)
            {
                return;
            }

            Document famDoc = tbDoc.EditFamily(titleblockFamily.Family);
            var fm = famDoc.FamilyManager;

            CurveElementFilter cfilter = new CurveElementFilter(CurveElementType.DetailCurve);
            FilteredElementCollector dColl = new FilteredElementCollector(famDoc);
            var tbDetailCurves = dColl.WherePasses(cfilter).ToElements().Cast<DetailCurve>(); //Get actual DetailCurve objects from tb

            //Vertical line segements that are not associated with nested titleblock family. X Ascending
            var verticalSegmentList = tbDetailCurves
                .Where(d =>
                {
                    var p = d.get_Parameter(BuiltInParameter.DETAIL_LINE_MULTILINE_ALIGNMENT);
                    bool shouldInclude = true;
                    if (p != null)
                    {
                        shouldInclude = fm.GetAssociatedFamilyParameter(p) == null;
                    }
                    return shouldInclude;
                })
                .Select(d => d.GeometryCurve) //Get line geometry of tb border
                .Where(c => (c is Line) && ((Line) c).Direction.IsParallel(XYZ.BasisY, 0.0001)) //Ensure that the geometry curve is a Line, and is the correct direction for our use
                .OrderBy(x => ((Line) x).Origin.X) //Order from left of Tb to right
                .Cast<Line>()
                .ToList();
            
            //Horizontal line segments 
            var horizontalSegmentList = tbDetailCurves
                .Select(d => d.GeometryCurve) //Get line geometry of tb border
                .Where(c => (c is Line) && ((Line) c).Direction.IsParallel(XYZ.BasisX, 0.0001)) //Ensure that the geometry curve is a Line, and is the correct direction for our use
                .OrderBy(x => ((Line) x).Origin.Y) //Order from bottom of Tb to top
                .Cast<Line>()
                .ToList();

            var tbViewSheet =
                new FilteredElementCollector(famDoc).OfClass(typeof (ViewSheet)).ToElements().OfType<ViewSheet>()
                    .FirstOrDefault();
            
            //Calculate Midpoint of Titleblock Box. 
            var obb = tbViewSheet.Outline;
            var tbUMin = obb.Min.U;
            var tbUMax = obb.Max.U;
            var tbVMin = obb.Min.V;
            var tbVMax = obb.Max.V;
            famDoc.Close(false);
            
            var uAvg = (tbUMax + tbUMin) / 2;
            var vAvg = (tbVMax + tbVMin) / 2;

            
            var tbMidpoint = new XYZ(uAvg, vAvg, 0);

            // A horizontal ray through the centre. The last vertical line it crosses left of the
            // centre is remembered by its position in the list plus one, and the first crossing at
            // or right of the centre is kept as the right-hand border line.
            var l1 = Line.CreateUnbound(tbMidpoint, XYZ.BasisX);
            int i = 0;
            Line rightCropBorderLine = null;
            foreach (var borderLine in verticalSegmentList)
            {
                IntersectionResultArray intersectionResult1;

                var x = l1.Intersect(borderLine, out intersectionResult1);
                if (x == SetComparisonResult.Overlap)
                {
                    //Determine if the intersection point is greater or less than the mid point of the inclined line
                    if (intersectionResult1[0].XYZPoint.X < uAvg)
                    {
                        i = verticalSegmentList.IndexOf(borderLine) + 1;
                    }
                    else
                    {
                        rightCropBorderLine = borderLine.Clone() as Line;
                        rightCropBorderLine.MakeUnbound();
                        break;
                    }
                }
            }


            //Find where the Left border would be. Go back 1 iteration from above, and intersect with titleblock midpoint
            if (i == 0 || rightCropBorderLine == null)
            { 
                //Something went wrong, and we will not be able to properly find the correct Titleblock Sheet border width 
                return;
            }

            // The last line crossed left of the centre, at index i - 1 of the X-sorted list, is taken
            // as the left-hand border and extended to infinity so it can meet the bottom line.
            Curve leftCropBorderLine = verticalSegmentList[i - 1].Clone();
            leftCropBorderLine.MakeUnbound();

            // The same walk upward: the first horizontal line crossed at or above the centre is
            // the top border, and the last one crossed below it (index i - 1) is the bottom border.
            var l2 = Line.CreateUnbound(tbMidpoint, XYZ.BasisY);

            i = 0;
            Line topCropBorderLine = null;
            foreach (var borderLine in horizontalSegmentList)
            {
                IntersectionResultArray intersectionResult2;
                var x = l2.Intersect(borderLine, out intersectionResult2);
                if (x == SetComparisonResult.Overlap)
                {
                    //Determine if the intersection point is less than or greater than the mid point of the inclined line
                    if (intersectionResult2[0].XYZPoint.Y < vAvg)
                    {
                        i = horizontalSegmentList.IndexOf(borderLine) + 1;
                    }
                    else
                    {
                        topCropBorderLine = borderLine.Clone() as Line;
                        topCropBorderLine.MakeUnbound();
                        break;
                    }
                }
            }
            
            if (i == 0 || topCropBorderLine == null)
            {
                //Something went wrong, and we will not be able to properly find the correct Titleblock Sheet border width 
                return;
            }
            Curve bottomBorderLine = horizontalSegmentList[i - 1].Clone();
            bottomBorderLine.MakeUnbound();

            XYZ topRight = null; //The intersection point is the spot where the right border comes together with the top border line
            IntersectionResultArray intersectionResult;
            if (topCropBorderLine.Intersect(rightCropBorderLine, out intersectionResult) == SetComparisonResult.Overlap)
            {
                topRight = intersectionResult[0].XYZPoint; //The first intersection
            }

            XYZ bottomLeft = null; //The intersection point is the spot where the left border comes together with the bottom border line
            IntersectionResultArray intersectionResult3;
            if (bottomBorderLine.Intersect(leftCropBorderLine, out intersectionResult3) == SetComparisonResult.Overlap)
            {
                bottomLeft = intersectionResult3[0].XYZPoint; //The first intersection
            }

            // Widths are distances from the outline edges to the border corners. For example, with
            // U max 3 and a top-right corner X of 2.9, the right border is 0.1.
            rightBorder = tbUMax - topRight.X;
            topBorder = tbVMax - topRight.Y;
            leftBorder = bottomLeft.X - tbUMin;
            bottomBorder = bottomLeft.Y - tbVMin;
        }

        public static void GetTitleBlockBorderWidths(ViewSheet sheet, out double rightBorder, out double topBorder,
            out double leftBorder, out double bottomBorder)
        {
            var titleBlock = GetTitleBlockInstance(sheet);
            // A sheet without a title block passes null, which yields zero widths.
            GetTitleBlockBorderWidths(titleBlock != null ? titleBlock.Symbol : null, out rightBorder, out topBorder, out leftBorder, out bottomBorder);
        }



        /// <summary>
        /// Removes the View Title, then recreates it using the new type.
        /// </summary>
        /// <remarks>
        /// Temporarily sets the view properties to isolate the plot region and pan the view to the desired view title location
        /// </remarks>
        [Obsolete("For Revit 2022 or later, use the Viewport.LabelOffset property instead")]
        public static Viewport MoveViewTitle(Document doc, Viewport viewport, ElementId viewTitleTypeId, XYZ viewTitleOriginPosition, double desiredViewTitleLength = 0)
        {
            // Every step runs in its own transaction inside one group. Assimilate merges them into
            // a single undo entry, and any early exit or exception rolls the whole group back.
            using (TransactionGroup transactionGroup = new TransactionGroup(doc))
            {
                Transaction tx1 = null;
                try
                {
                    transactionGroup.Start("Move View Title");

                    //If there was no view to begin with, or if the view title has no visible line, it would be pointless to continue
                    if (viewport == null || (doc.GetElement(viewTitleTypeId) as ElementType).get_Parameter(BuiltInParameter.VIEWPORT_ATTR_SHOW_LABEL).AsInteger() == 0 || (doc.GetElement(viewTitleTypeId) as ElementType).get_Parameter(BuiltInParameter.VIEWPORT_ATTR_LABEL_TAG).AsElementId() == ElementId.InvalidElementId)
                    {
                        transactionGroup.RollBack();
                        return null;
                    }

                    ViewSheet sheet = doc.GetElement(viewport.SheetId) as ViewSheet;
                    if (!revitDebugPause(doc, transactionGroup, "1"))
                    {
                        return null;
                    }

                    View viewToEdit = doc.GetElement(viewport.ViewId) as View;
                    ElementId viewTemplate = viewToEdit.ViewTemplateId;
                    ElementId viewCropRegion = viewToEdit.get_Parameter(BuiltInParameter.VIEWER_VOLUME_OF_INTEREST_CROP).AsElementId();
                    int cropRegionVisible = viewToEdit.get_Parameter(BuiltInParameter.VIEWER_CROP_REGION_VISIBLE).AsInteger();
                    int annotationCropVisible = viewToEdit.get_Parameter(BuiltInParameter.VIEWER_ANNOTATION_CROP_ACTIVE).AsInteger();
                    string viewDetailNumber = viewport.get_Parameter(BuiltInParameter.VIEWPORT_DETAIL_NUMBER).AsString();
                    var viewportDefaultTitleType = doc.GetDefaultElementTypeId(ElementTypeGroup.ViewportType);
                    if (!revitDebugPause(doc, transactionGroup, "2"))
                    {
                        return null;
                    }

                    //Create temp default viewtitle to use later on
                    ElementType viewportLabelType = doc.GetElement(viewTitleTypeId) as ElementType;
                    if (!Convert.ToBoolean(viewportLabelType.get_Parameter(BuiltInParameter.VIEWPORT_ATTR_SHOW_LABEL).AsInteger()))
                    {
                        transactionGroup.RollBack();
                        return null;
                    }
                        
                    if (!revitDebugPause(doc, transactionGroup, "3"))
                    {
                        return null;
                    }
                    tx1 = new Transaction(doc);
                    tx1.Start("Create new default view title type");

                    // The temporary type has its label and extension line switched off and becomes
                    // the default viewport type while the view is re-placed. The original default
                    // is saved above so it can be restored at the end.
                    var newNoTitleLabelType = ((doc.GetElement(viewport.GetTypeId())) as ElementType).Duplicate("tempNoTitleViewportType");

                    newNoTitleLabelType.get_Parameter(BuiltInParameter.VIEWPORT_ATTR_SHOW_LABEL).Set(1);
                    newNoTitleLabelType.get_Parameter(BuiltInParameter.VIEWPORT_ATTR_LABEL_TAG).Set(ElementId.InvalidElementId);
                    newNoTitleLabelType.get_Parameter(BuiltInParameter.VIEWPORT_ATTR_SHOW_EXTENSION_LINE).Set(0);
                    newNoTitleLabelType.get_Parameter(BuiltInParameter.VIEWPORT_ATTR_SHOW_LABEL).Set(0);

                    doc.SetDefaultElementTypeId(ElementTypeGroup.ViewportType, newNoTitleLabelType.Id);
                    tx1.Commit();
                    if (!revitDebugPause(doc, transactionGroup, "4"))
                    {
                        return null;
                    }

                    tx1 = new Transaction(doc);
                    tx1.Start("Remove View Properties");
                    //Apply temp properties to view
                    viewToEdit.ViewTemplateId = ElementId.InvalidElementId;
                    viewToEdit.get_Parameter(BuiltInParameter.VIEWER_VOLUME_OF_INTEREST_CROP).Set(ElementId.InvalidElementId); //Remove scope box
                    viewToEdit.get_Parameter(BuiltInParameter.VIEWER_ANNOTATION_CROP_ACTIVE).Set(0); //Annotation crop border visible off
                    viewToEdit.get_Parameter(BuiltInParameter.VIEWER_CROP_REGION_VISIBLE).Set(1); //Crop Region Visible Yes
                    tx1.Commit();
                    if (!revitDebugPause(doc, transactionGroup, "5"))
                    {
                        return null;
                    }

                    //Temporarily Isolate Crop Region
                    tx1 = new Transaction(doc);
                    tx1.Start("Temporarily Isolate Crop Region");
                    ElementId cropBoxElementId = ViewCropUtil.GetCropBoxForView(viewToEdit);
                    // Only the crop box is left visible, so the viewport's extent follows the crop
                    // region.
                    viewToEdit.IsolateElementTemporary(cropBoxElementId);
                    tx1.Commit();
                    if (!revitDebugPause(doc, transactionGroup, "4"))
                    {
                        return null;
                    }

                    //SET UP AND SHIFT TEMP CROP REGION
                    XYZ viewCropCenter = viewport.GetBoxCenter();
                    BoundingBoxXYZ cropBox = viewToEdit.CropBox;
                    var cropBoxWidth = (cropBox.Max.X - cropBox.Min.X);
                    var cropBoxHeight = (cropBox.Max.Y - cropBox.Min.Y);

                    // Crop sizes are in model units, and dividing by the view scale gives sheet
                    // size. For example, 20 ft at scale 100 is 0.2 ft on the sheet.
                    var pwRegionWidth = cropBoxWidth / viewToEdit.Scale;
                    var pwRegionHeight = cropBoxHeight / viewToEdit.Scale; //This is the plot window "Height"
                    XYZ cropOrigin = new XYZ(viewCropCenter.X - (pwRegionWidth / 2), viewCropCenter.Y - (pwRegionHeight / 2), 0);

                    // This is the sheet-space offset from the viewport's lower-left corner to the
                    // requested title origin. It is scaled back to model units to shift the crop
                    // shape. The placement point moves by the unscaled offset, so the content
                    // keeps its sheet position.
                    XYZ boundOffsetXYZ = new XYZ(viewTitleOriginPosition.X - cropOrigin.X, viewTitleOriginPosition.Y - cropOrigin.Y, 0);
                    var boundOffset = boundOffsetXYZ.Multiply(viewToEdit.Scale);
                    var elementTransform = Transform.CreateTranslation(boundOffset);

                    var translate2d = Transform.CreateTranslation(boundOffsetXYZ); //Use for 2D point of viewport later
                    //Move cropbox
                    if (!revitDebugPause(doc, transactionGroup, "7"))
                    {
                        return null;
                    }
                    XYZ viewportNewPoint = translate2d.OfPoint(viewCropCenter);

                    var vcrsm = viewToEdit.GetCropRegionShapeManager();
                    // Only the first loop of the crop shape is moved.
                    var newCropShape = CurveLoop.CreateViaTransform(vcrsm.GetCropShape().First(), elementTransform);

                    tx1 = new Transaction(doc);
                    tx1.Start("Temporarily Update View's Crop Region");
                    vcrsm.SetCropShape(newCropShape);
                    tx1.Commit();

                    //TEMP ISOLATE TOP
                    if (!revitDebugPause(doc, transactionGroup, "8"))
                    {
                        return null;
                    }
                    tx1 = new Transaction(doc);
                    tx1.Start("Temporarily Isolate Crop Region again");
                    viewToEdit.IsolateElementTemporary(ViewCropUtil.GetCropBoxForView(viewToEdit));
                    tx1.Commit();

                    if (!revitDebugPause(doc, transactionGroup, "9"))
                    {
                        return null;
                    }
                    //Title Line
                    bool isLineVisible = Convert.ToBoolean(
                        viewportLabelType.get_Parameter(BuiltInParameter.VIEWPORT_ATTR_SHOW_EXTENSION_LINE)
                            .AsInteger());
                    if (desiredViewTitleLength > 0 && isLineVisible)
                    {
                        // The title line spans the viewport's width, so the right edge is trimmed
                        // to leave it at the requested sheet length. For example, width 0.5 and
                        // desired 0.3 give deltaX 0.2, and at scale 50 the right corners move 10
                        // ft left.
                        var deltaX = (pwRegionWidth - desiredViewTitleLength);

                        var deltaDrawing = deltaX * viewToEdit.Scale;
                        var vcrsm3 = viewToEdit.GetCropRegionShapeManager();
                        var corners =
                            vcrsm3.GetCropShape()
                                .First()
                                .Select(c => c.GetEndPoint(0)); //CCW direction (start at lower left)

                        var xMax = corners.Max(x => x.X);
                        List<XYZ> updatedCorners = new List<XYZ>();
                        foreach (XYZ corner in corners)
                        {
                            // Corners at the maximum X within 1e-6 are the right edge. The loop is
                            // rebuilt from exactly four corners in their original order, so the
                            // crop shape must be a four-cornered loop.
                            if (RalveZo.Common.Math.Math.IsAlmostEqual(corner.X, xMax, 0.000001))
                            {
                                var addPoint = new XYZ(corner.X - deltaDrawing, corner.Y, corner.Z);
                                updatedCorners.Add(addPoint);
                            }
                            else
                            {
                                updatedCorners.Add(corner);
                            }
                        }

                        CurveLoop newBounds = CurveLoop.Create(new List<Curve>()
                        {
                            Line.CreateBound(updatedCorners[0], updatedCorners[1]),
                            Line.CreateBound(updatedCorners[1], updatedCorners[2]),
                            Line.CreateBound(updatedCorners[2], updatedCorners[3]),
                            Line.CreateBound(updatedCorners[3], updatedCorners[0]),
                        });

                        tx1 = new Transaction(doc);
                        tx1.Start("Temporarily Update View's Crop Region again");
                        vcrsm3.SetCropShape(newBounds);
                        tx1.Commit();

                        // Trimming the right edge moves the box centre left by half the trim, e.g.
                        // 0.1 for a trim of 0.2. The placement point follows so the left end stays
                        // put.
                        viewportNewPoint = new XYZ(viewportNewPoint.X - deltaX / 2, viewportNewPoint.Y, viewportNewPoint.Z); //Line start referencing label position

                        if (!revitDebugPause(doc, transactionGroup, "10"))
                        {
                            return null;
                        }

                        tx1 = new Transaction(doc);
                        tx1.Start("Temporarily Isolate Crop Region again");
                        // The crop box is isolated again after each shape change so the viewport
                        // extent matches the new crop.
                        viewToEdit.IsolateElementTemporary(ViewCropUtil.GetCropBoxForView(viewToEdit));
                        tx1.Commit();
                    }


                    //TEMP ISOLATE 
                    if (!revitDebugPause(doc, transactionGroup, "11"))
                    {
                        return null;
                    }
                    tx1 = new Transaction(doc);
                    tx1.Start("Remove View from Sheet");
                    // Deleting and re-creating the viewport makes it pick up the label-less
                    // default type with the new extent and position.
                    doc.Delete(viewport.Id);
                    tx1.Commit();

                    if (!revitDebugPause(doc, transactionGroup, "12"))
                    {
                        return null;
                    }
                    tx1 = new Transaction(doc);
                    tx1.Start("Place View on Sheet Again");

                    Viewport.CanAddViewToSheet(doc, sheet.Id, viewToEdit.Id);
                    viewport = Viewport.Create(doc, sheet.Id, viewToEdit.Id, viewportNewPoint);
                    tx1.Commit();
                    if (!revitDebugPause(doc, transactionGroup, "13"))
                    {
                        return null;
                    }

                    tx1 = new Transaction(doc);
                    tx1.Start("Reset Crop Region");
                    viewToEdit.GetCropRegionShapeManager().RemoveCropRegionShape();
                    tx1.Commit();

                    if (!revitDebugPause(doc, transactionGroup, "14"))
                    {
                        return null;
                    }

                    tx1 = new Transaction(doc);
                    tx1.Start("Reassign View Properties");

                    // The template is restored before the parameters, and parameters it makes
                    // read-only are skipped.
                    viewToEdit.ViewTemplateId = viewTemplate;
                    Parameter p0 = viewToEdit.get_Parameter(BuiltInParameter.VIEWER_VOLUME_OF_INTEREST_CROP);
                    if (!p0.IsReadOnly)
                    {
                        p0.Set(viewCropRegion);
                    }
                    Parameter p1 = viewToEdit.get_Parameter(BuiltInParameter.VIEWER_ANNOTATION_CROP_ACTIVE);
                    if (!p1.IsReadOnly)
                    {
                        p1.Set(annotationCropVisible);
                    }
                    Parameter p2 = viewToEdit.get_Parameter(BuiltInParameter.VIEWER_CROP_REGION_VISIBLE);
                    if (!p2.IsReadOnly)
                    {
                        p2.Set(cropRegionVisible);
                    }
                    // The recreated viewport does not keep the old detail number, so the saved one
                    // is set back before switching to the requested title type.
                    viewport.get_Parameter(BuiltInParameter.VIEWPORT_DETAIL_NUMBER).Set(viewDetailNumber);
                    ((Element) viewport).ChangeTypeId(viewTitleTypeId);
                    tx1.Commit();

                    if (!revitDebugPause(doc, transactionGroup, "15"))
                    {
                        return null;
                    }

                    tx1 = new Transaction(doc);
                    tx1.Start("Undo Temporarily Isolate");
                    viewToEdit.DisableTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate);
                    tx1.Commit();
                    if (!revitDebugPause(doc, transactionGroup, "16"))
                    {
                        return null;
                    }

                    //Delete temp label type, and revert the default to original
                    tx1 = new Transaction(doc);
                    tx1.Start("Delete Temp Veiwport Title Type");
                    // The default is switched back before the temporary type is deleted, so the
                    // deleted type is no longer the default.
                    doc.SetDefaultElementTypeId(ElementTypeGroup.ViewportType, viewportDefaultTitleType);
                    doc.Delete(newNoTitleLabelType.Id);
                    tx1.Commit();
                    if (!revitDebugPause(doc, transactionGroup, "17"))
                    {
                        return null;
                    }

                    transactionGroup.Assimilate();
                    return viewport;

                }
                catch (Exception)
                {
                    // An open inner transaction is rolled back before the group, because the group
                    // cannot be rolled back while a transaction inside it is still open.
                    if (tx1 != null)
                    {
                        if (tx1.GetStatus() == TransactionStatus.Started)
                        {
                            tx1.RollBack();
                        }
                    }
                    if (transactionGroup.HasStarted())
                    {
                        transactionGroup.RollBack();
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// Always returns true, so none of the step checks ever ends the method early.
        /// </summary>
        private static bool revitDebugPause(Document doc, TransactionGroup currentTransactionGroup, string stepNumber)
        {

            return true;

        }
    }
}
