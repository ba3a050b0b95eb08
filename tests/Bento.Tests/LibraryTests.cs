// Shared Revit library (job 17): sheets, views, families and links, curves and boxes, tags, rooms, dialogs, failures, analytics.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using CSharpAnalytics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RalveZo.Bento.Utilities;
using RalveZo.Common.Analytics;
using RalveZo.Common.Enums.FilterSort;
using RalveZo.Revit;
using RalveZo.Revit.Analytics;
using RalveZo.Revit.Annotations;
using RalveZo.Revit.Elements;
using RalveZo.Revit.Filter;
using RalveZo.Revit.Geometry;
using RalveZo.Revit.Sheets;
using RalveZo.Revit.UI;
using RalveZo.Revit.Views;
using Xunit;

namespace Bento.Tests
{
    public class LibraryTests
    {
        /// <summary>
        /// Bound line in the XY plane (z = 0) from (x0, y0) to (x1, y1).
        /// </summary>
        private static Line L(double x0, double y0, double x1, double y1) => Line.CreateBound(new XYZ(x0, y0, 0), new XYZ(x1, y1, 0));

        /// <summary>
        /// Flattens a UV box to Min.U, Min.V, Max.U, Max.V, each rounded to 9 places, so
        /// floating-point noise from the inset arithmetic cannot break exact array equality.
        /// </summary>
        private static IEnumerable<double> Corners(BoundingBoxUV b) => new[] { b.Min.U, b.Min.V, b.Max.U, b.Max.V }.Select(v => Math.Round(v, 9));

        /// <summary>
        /// Commits setup edits such as view-range changes in a single transaction named "Setup".
        /// </summary>
        private static void InTransaction(Document doc, Action action)
        {
            using (var t = new Transaction(doc, "Setup"))
            {
                t.Start();
                action();
                t.Commit();
            }
        }

        [Fact]
        public void GetTitleblockDrawingArea_InsetsSheetByTitleBlockBorders()
        {
            var s = new TestSession();
            // The title block family has its own document, whose sheet carries the border lines
            // the drawing area is read from.
            var famDoc = new Document(s.App, "Title Block", "", isFamilyDocument: true);
            var famSheet = new ViewSheet(famDoc, "TB", "Title Block") { Outline = new BoundingBoxUV(0, 0, 3, 2) };
            // Vertical border lines at x = 2.9, 0, 3 and 0.2 on a 3 by 2 sheet, given out of
            // order. The inner pair 0.2 and 2.9 bounds the drawing area, not the lines on the
            // sheet edges at 0 and 3.
            foreach (var x in new[] { 2.9, 0, 3, 0.2 })
                new DetailLine(famDoc, famSheet, L(x, 0, x, 2));
            // Horizontal lines at y = 1.9, 2, 0 and 0.1. The inner pair 0.1 and 1.9 becomes the V
            // range.
            foreach (var y in new[] { 1.9, 2, 0, 0.1 })
                new DetailLine(famDoc, famSheet, L(0, y, 3, y));
            var fam = new Family(s.Doc, "Title Block", BuiltInCategory.OST_TitleBlocks) { FamilyDocument = famDoc };
            var sheet = new ViewSheet(s.Doc, "A101", "Plans") { Outline = new BoundingBoxUV(0, 0, 3, 2) };
            var bare = new ViewSheet(s.Doc, "A102", "No Title Block") { Outline = new BoundingBoxUV(0, 0, 3, 2) };
            // Only "sheet" gets a title block instance. "bare" has none, so its result must fall
            // back to the whole sheet outline.
            new FamilyInstance(s.Doc, new FamilySymbol(s.Doc, fam, "A1"), ownerView: sheet);

            var area = SheetUtil.GetTitleblockDrawingArea(sheet);
            var whole = SheetUtil.GetTitleblockDrawingArea(bare);

            // The area is inset to the inner lines: U runs from 0.2 to 2.9 and V from 0.1 to 1.9.
            // The bare sheet keeps its outline of 0, 0, 3, 2.
            Assert.Equal(new[] { 0.2, 0.1, 2.9, 1.9 }, Corners(area));
            Assert.Equal(new[] { 0.0, 0, 3, 2 }, Corners(whole));
        }

        [Fact]
        public void GetPlanCutPlaneElevation_LevelPlusCutOffsetAboveBasePoint()
        {
            var s = new TestSession();
            // Expected 12 = level elevation 10 + cut plane offset 4 - base point Elev 2. The E/W
            // and N/S values play no part in the height.
            var plan = new ViewPlan(s.Doc, new Level(s.Doc, "Level 2", 10), "Level 2 Plan");
            var basePoint = new Element(s.Doc, "Project Base Point", BuiltInCategory.OST_ProjectBasePoint);
            basePoint.AddParameter("E/W", StorageType.Double, 5.0);
            basePoint.AddParameter("N/S", StorageType.Double, 7.0);
            basePoint.AddParameter("Elev", StorageType.Double, 2.0);
            InTransaction(s.Doc, () =>
            {
                var range = plan.GetViewRange();
                // The view range is read, changed and written back inside a transaction, because
                // SetViewRange modifies the view.
                range.SetOffset(PlanViewPlane.CutPlane, 4);
                plan.SetViewRange(range);
            });

            Assert.Equal(12.0, ViewUtil.GetPlanCutPlaneElevation(plan), 9);
        }

        [Fact]
        public void GetPlanTemplates_KeepsTemplatesNamedFloorPlan()
        {
            var s = new TestSession();
            var level = new Level(s.Doc, "Level 1", 0);
            // Templates are made with a null level. Of the three templates, only this one is a
            // floor plan template.
            var planTemplate = new ViewPlan(s.Doc, null, "Floor Plan - Architectural", ViewType.FloorPlan, isTemplate: true);
            new ViewPlan(s.Doc, level, "Floor Plan - Working");
            new ViewPlan(s.Doc, null, "Ceiling Plan - Architectural", ViewType.CeilingPlan, isTemplate: true);
            var sectionTemplate = new ViewSection(s.Doc, "Section - Building", isTemplate: true);

            // The floor plan template is the only plan template and the section template the only
            // section template. The non-template working plan is left out of all lists, so three
            // templates are found in total.
            Assert.Equal(new[] { planTemplate.Id }, ViewTemplateUtil.GetPlanTemplates(s.Doc).Select(v => v.Id));
            Assert.Equal(new[] { sectionTemplate.Id }, ViewTemplateUtil.GetSectionTemplates(s.Doc).Select(v => v.Id));
            Assert.Equal(3, ViewTemplateUtil.GetAllViewTemplates(s.Doc).Count);
        }

        [Fact]
        public void GetFamilyInstancesOfElementType_OnlyPlacedInstancesOfFamilySymbols()
        {
            var s = new TestSession();
            var doors = new Family(s.Doc, "Single Door", BuiltInCategory.OST_Doors);
            var narrow = new FamilySymbol(s.Doc, doors, "30\" x 84\"");
            var wide = new FamilySymbol(s.Doc, doors, "36\" x 84\"");
            var unplaced = new FamilySymbol(s.Doc, doors, "42\" x 84\"");
            // Two instances use "narrow", one uses "wide" and none uses "unplaced". The wall type
            // is not a FamilySymbol.
            var a = new FamilyInstance(s.Doc, narrow, XYZ.Zero);
            var b = new FamilyInstance(s.Doc, narrow, new XYZ(5, 0, 0));
            new FamilyInstance(s.Doc, wide, new XYZ(10, 0, 0));
            var wallType = new WallType(s.Doc, "Generic 8\"");

            // Only instances of the given symbol are returned, in creation order. A type that is
            // not a family symbol gives an empty result.
            Assert.Equal(new[] { a.Id, b.Id }, FamilyElementUtil.GetFamilyInstancesOfElementType(s.Doc, narrow.Id));
            // The single-instance form returns the first match, a, and null for a symbol with no
            // placed instance.
            Assert.Same(a, FamilyElementUtil.GetFamilyInstanceOfElementType(narrow));
            Assert.Null(FamilyElementUtil.GetFamilyInstanceOfElementType(unplaced));
            Assert.Empty(FamilyElementUtil.GetFamilyInstancesOfElementType(s.Doc, wallType.Id));
        }

        [Fact]
        public void TrySetHost_FalseWhenHostParameterRefusesTheValue()
        {
            var s = new TestSession();
            var door = new FamilyInstance(s.Doc, new FamilySymbol(s.Doc, new Family(s.Doc, "Single Door", BuiltInCategory.OST_Doors), "36\" x 84\""), XYZ.Zero);
            // The door carries a HOST_ID_PARAM of -1 that, per the test's name, refuses a new host
            // value. TrySetHost must then return false without throwing.
            door.AddParameter(BuiltInParameter.HOST_ID_PARAM, StorageType.Integer, -1);

            Assert.False(door.TrySetHost(new HostObject(s.Doc, "Wall", BuiltInCategory.OST_Walls)));
        }

        [Fact]
        public void LinkUtil_FindsLoadedLinkDocumentsAndLinkedElements()
        {
            var s = new TestSession("Host");
            // The link document sits at a temp path, so its PathName can be turned into a model
            // path for the link type.
            var linkDoc = new Document(s.App, "Structure", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Structure.rvt"));
            var column = new Element(linkDoc, "Column C1", BuiltInCategory.OST_StructuralColumns);
            var linkType = new RevitLinkType(s.Doc, "Structure.rvt", ModelPathUtils.ConvertUserVisiblePathToModelPath(linkDoc.PathName));
            // A second link type points at a path with no document and no instance, so it must not
            // appear among the linked documents.
            new RevitLinkType(s.Doc, "Unloaded.rvt", ModelPathUtils.ConvertUserVisiblePathToModelPath(@"C:\models\Unloaded.rvt"));
            var instance = new RevitLinkInstance(s.Doc, linkType, linkDoc);

            Assert.Equal(new[] { linkDoc }, LinkUtil.GetLinkedDocuments(s.Doc));
            // A Reference on the link instance with LinkedElementId set resolves to the element
            // inside the linked document, not the host.
            Assert.Same(column, LinkUtil.GetElementFromLinkElement(s.Doc, new Reference(instance) { LinkedElementId = column.Id }));
        }

        [Fact]
        public void GetRevitLinkInstanceDocument_LinkedDocumentNotHostWhoseTitleIsInTheName()
        {
            // The host's title "Tower" is contained in the link's name. The lookup must still
            // return the linked document and not the host.
            var s = new TestSession("Tower");
            var linkDoc = new Document(s.App, "Tower Structure", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Tower Structure.rvt"));
            var linkType = new RevitLinkType(s.Doc, "Tower Structure.rvt", ModelPathUtils.ConvertUserVisiblePathToModelPath(linkDoc.PathName));

            Assert.Same(linkDoc, LinkUtil.GetRevitLinkInstanceDocument(s.Doc, new RevitLinkInstance(s.Doc, linkType, linkDoc)));
        }

        [Fact]
        public void OrderCurvesIntoContinuousCurveLoop_ReordersAndFlipsCurves()
        {
            // An unordered square with sides bottom, top, left and right. In loop order the right
            // side follows the bottom, then comes the top reversed to run from (10,10) to (0,10),
            // then the left side as given.
            var curves = new List<Curve> { L(0, 0, 10, 0), L(0, 10, 10, 10), L(0, 10, 0, 0), L(10, 0, 10, 10) };

            var loop = CurveUtil.OrderCurvesIntoContinuousCurveLoop(curves).ToList();

            Assert.Equal(4, loop.Count);
            // Each curve's end must meet the next curve's start, including the wrap from the last
            // curve back to the first.
            for (int i = 0; i < 4; i++)
                Assert.True(loop[i].GetEndPoint(1).IsAlmostEqualTo(loop[(i + 1) % 4].GetEndPoint(0)), "curve " + i + " does not meet the next");
            // The third curve is the flipped top side, so it starts at (10,10).
            Assert.True(loop[2].GetEndPoint(0).IsAlmostEqualTo(new XYZ(10, 10, 0)));
        }

        [Fact]
        public void JoinCollinearCurvesFromUnorderedList_JoinsTouchingLinesNotOffsetOnes()
        {
            // The two touching halves on y = 0 join into one line from (0,0) to (10,0). The line
            // on y = 1 is parallel but offset, so it stays separate. The tolerance passed in is
            // 1e-6.
            var joined = CurveUtil.JoinCollinearCurvesFromUnorderedList(new List<Curve> { L(0, 0, 5, 0), L(5, 0, 10, 0), L(0, 1, 10, 1) }, 1e-6);

            // Curves are compared through their endpoint strings, with the order of the result
            // included.
            Func<Curve, string> ends = c => c.GetEndPoint(0) + "-" + c.GetEndPoint(1);
            Assert.Equal(new[] { L(0, 0, 10, 0), L(0, 1, 10, 1) }.Select(ends), joined.Select(ends));
        }

        [Fact]
        public void PointsAlongCurve_GivesTheNumberAsked()
        {
            // Eleven points are asked for on a line of length 10, and exactly eleven come back.
            Assert.Equal(11, CurveUtil.PointsAlongCurve(L(0, 0, 10, 0), 11).Count);
        }

        [Fact]
        public void MakeBoundingBoxFromElements_BoxHoldsEveryElement()
        {
            var s = new TestSession();
            var plan = new ViewPlan(s.Doc, new Level(s.Doc, "Level 1", 0), "Plan");
            // Three boxes whose union runs from (-3,-1,-1) to (6,3,4). On every axis the min and
            // the max come from different boxes, so no single box gives the answer.
            var boxes = new[] { (new XYZ(0, 0, 0), new XYZ(2, 2, 2)), (new XYZ(5, -1, 1), new XYZ(6, 1, 4)), (new XYZ(-3, 0, -1), new XYZ(-2, 3, 0)) };
            var elements = boxes.Select(b =>
            {
                var e = new Element(s.Doc, "Box", BuiltInCategory.OST_GenericModel);
                e.SetBoundingBox(new BoundingBoxXYZ { Min = b.Item1, Max = b.Item2 });
                return e;
            }).ToList();

            var box = BoundingBoxUtil.MakeBoundingBoxFromElements(plan, elements);

            Assert.True(box.Min.IsAlmostEqualTo(new XYZ(-3, -1, -1)) && box.Max.IsAlmostEqualTo(new XYZ(6, 3, 4)), box.Min + " " + box.Max);
            // The center is the midpoint per axis: ((-3 + 6) / 2, (-1 + 3) / 2, (-1 + 4) / 2) =
            // (1.5, 1, 1.5).
            Assert.True(BoundingBoxUtil.GetBoundingBoxCenter(box).IsAlmostEqualTo(new XYZ(1.5, 1, 1.5)));
        }

        [Fact]
        public void TagUtil_MapsCategoriesAndFindsTagTypes()
        {
            var s = new TestSession();
            var doorTag = new FamilySymbol(s.Doc, new Family(s.Doc, "Door Tag", BuiltInCategory.OST_DoorTags), "Standard");
            new FamilySymbol(s.Doc, new Family(s.Doc, "Single Door", BuiltInCategory.OST_Doors), "36\" x 84\"");
            // Door symbols and room tag symbols sit in other categories, so only the door tag
            // symbol may come back for door tags.
            new FamilySymbol(s.Doc, new Family(s.Doc, "Room Tag", BuiltInCategory.OST_RoomTags), "Standard");

            var tagCategory = TagUtil.GetTagCategoryFromCategory(s.Doc, BuiltInCategory.OST_Doors);

            Assert.Equal(BuiltInCategory.OST_DoorTags, tagCategory);
            Assert.Equal(new[] { doorTag.Id }, TagUtil.GetAllTagTypesByBuiltInCategory(s.Doc, tagCategory).Select(t => t.Id));
            // The mapping works both ways: from a tag category back to the category it tags.
            Assert.Equal(BuiltInCategory.OST_Rooms, TagUtil.GetCategoryFromTagCategory(s.Doc, BuiltInCategory.OST_RoomTags));
            // Levels have no tag category in this document, and the result is
            // (BuiltInCategory)(-1).
            Assert.Equal((BuiltInCategory)(-1), TagUtil.GetTagCategoryFromCategory(s.Doc, BuiltInCategory.OST_Levels));
        }

        [Fact]
        public void GetTagCategoryFromCategory_TagNameIsCategoryNamePlusTags()
        {
            // No tag family exists in this session, so the generic model tag category has to come
            // from the category's name, as the test's title states.
            Assert.Equal(BuiltInCategory.OST_GenericModelTags, TagUtil.GetTagCategoryFromCategory(new TestSession().Doc, BuiltInCategory.OST_GenericModel));
        }

        [Fact]
        public void TagCreate_FreeLeaderEndMovedAttachedLeft()
        {
            var s = new TestSession();
            var plan = new ViewPlan(s.Doc, new Level(s.Doc, "Level 1", 0), "Plan");
            var tagType = new FamilySymbol(s.Doc, new Family(s.Doc, "Door Tag", BuiltInCategory.OST_DoorTags), "Standard");
            var door = new FamilyInstance(s.Doc, new FamilySymbol(s.Doc, new Family(s.Doc, "Single Door", BuiltInCategory.OST_Doors), "36\" x 84\""), XYZ.Zero);

            // The same call is made with Free and with Attached leader ends. With Free, the leader
            // end is placed at the last point (1,1,0). With Attached, LeaderEnd stays null.
            var tag = (IndependentTag)TagCreation.TagCreate(plan, tagType, door, true, TagOrientation.Horizontal, LeaderEndCondition.Free, new XYZ(5, 5, 0), new XYZ(1, 1, 0));
            var attached = (IndependentTag)TagCreation.TagCreate(plan, tagType, door, true, TagOrientation.Horizontal, LeaderEndCondition.Attached, new XYZ(5, 5, 0), new XYZ(1, 1, 0));

            // Condition and point are compared together, with the point compared as text.
            Assert.Equal((LeaderEndCondition.Free, new XYZ(1, 1, 0).ToString()), (tag.LeaderEndCondition, tag.LeaderEnd.ToString()));
            Assert.Null(attached.LeaderEnd);
        }

        [Fact]
        public void RoomUtil_BoundRoomsAndJoinedOffsetOuterBoundary()
        {
            var s = new TestSession();
            var level = new Level(s.Doc, "Level 1", 0);
            var office = new Room(s.Doc, level, "Office", "101", 10);
            office.SetBoundary(CurveLoop.Create(new List<Curve>
                { L(5, 0, 10, 0), L(10, 0, 10, 4), L(10, 4, 10, 10), L(10, 10, 0, 10), L(0, 10, 0, 0), L(0, 0, 5, 0) }));
            // Made with no boundary and no area, so it is not a placed bound room. Both boundary
            // calls give null for it.
            var unplaced = new Room(s.Doc, level, "Storage", "102");

            var outer = RoomUtil.GetRoomOuterBoundary(office, 1).ToList();

            Assert.Equal(new[] { office.Id }, RoomUtil.GetAllPlacedBoundRooms(s.Doc).Select(r => r.Id));
            Assert.Equal(4, outer.Count);
            Assert.Equal(48.0, outer.Sum(c => c.Length), 9);
            Assert.Null(RoomUtil.GetRoomOuterBoundary(unplaced));
            Assert.Null(RoomUtil.GetRoomBoundaries(unplaced));
        }

        [Fact]
        public void ShowRevitDialogMessageYesNo_UserAnswerOrDefaultWhenHalted()
        {
            var s = new TestSession();
            // The session answers the next dialog with No.
            s.App.DialogAnswers.Enqueue(TaskDialogResult.No);

            var answered = UIUtil.ShowRevitDialogMessageYesNo("Renumber", "Push the other views along?", "Details");
            TaskDialogResult halted;
            // HaltInternalDialogs is static, so it is reset in finally to keep it from affecting
            // later tests. While it is set, no dialog is shown: the yes/no call returns the
            // default passed in, and the plain message is dropped.
            UIUtil.HaltInternalDialogs = true;
            try
            {
                halted = UIUtil.ShowRevitDialogMessageYesNo("Renumber", "Again?", null, TaskDialogResult.No);
                UIUtil.ShowRevitDialogMessage("Note", "Not shown");
            }
            finally { UIUtil.HaltInternalDialogs = false; }

            Assert.Equal(TaskDialogResult.No, answered);
            Assert.Equal(TaskDialogResult.No, halted);
            // Only the first dialog was shown. Its title, instruction and expanded details come
            // from the arguments, and it offers Yes and No buttons.
            var shown = Assert.Single(s.App.DialogsShown);
            Assert.Equal(("Renumber", "Push the other views along?", "Details"), (shown.Title, shown.MainInstruction, shown.ExpandedContent));
            Assert.Equal(TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No, shown.CommonButtons);
        }

        [Fact]
        public void ShowRevitDialogMessageWithChoices_ReturnsPickedChoiceOfFirstFour()
        {
            var s = new TestSession();
            var choices = new List<string> { "One", "Two", "Three", "Four", "Five" };
            // CommandLink3 picks the third choice. Close on the second dialog makes the call
            // return null.
            s.App.DialogAnswers.Enqueue(TaskDialogResult.CommandLink3);
            s.App.DialogAnswers.Enqueue(TaskDialogResult.Close);

            Assert.Equal("Three", UIUtil.ShowRevitDialogMessageWithChoices("Pick", "Which one?", choices));
            Assert.Null(UIUtil.ShowRevitDialogMessageWithChoices("Pick", "Which one?", choices));
            // Five choices are given, but only the first four are offered as command links.
            Assert.Equal(choices.Take(4), s.App.DialogsShown[0].CommandLinks.Select(l => l.Value));
        }

        [Theory]
        [InlineData(FailureSeverity.Warning, true, TransactionStatus.Committed, "Renamed")]
        [InlineData(FailureSeverity.Error, true, TransactionStatus.Committed, "Renamed")]
        [InlineData(FailureSeverity.Error, false, TransactionStatus.RolledBack, "Level 1")]
        public void SetFailureHandling_HandlerReadsFailureAndRollsBackUnresolvedErrors(FailureSeverity severity, bool resolvable, TransactionStatus expected, string nameAfter)
        {
            var s = new TestSession();
            var level = new Level(s.Doc, "Level 1", 0);
            var handler = new RalveZo.Bento.Utilities.FailureHandlingOptions.FailureHandler();
            TransactionStatus status;
            using (var t = new Transaction(s.Doc, "Rename").SetFailureHandling(handler))
            {
                t.Start();
                level.Name = "Renamed";
                // The failure is posted inside the transaction, so Commit passes it through the
                // handler. A resolvable error carries DeleteElements as its only resolution.
                s.Doc.PostFailure(severity, "Something is off", resolvable ? new[] { FailureResolutionType.DeleteElements } : new FailureResolutionType[0]);
                status = t.Commit();
            }

            Assert.Equal((expected, nameAfter), (status, level.Name));
            // Whatever the outcome, the handler keeps the failure's text and its severity name,
            // and no dialog appears.
            Assert.Equal(("Something is off", severity.ToString()), (handler.ErrorMessage, handler.ErrorSeverity));
            Assert.Empty(s.App.DialogsShown);
        }

        /// <summary>
        /// Concatenates the names of the elements the filter keeps, in input order, so "AC" means
        /// the first and third elements.
        /// </summary>
        private static string FilterNames(IFilter filter, IEnumerable<Element> elements) => string.Concat(filter.FilterElements(elements).Select(e => e.Name));

        /// <summary>
        /// Reuses the generic model elements already in the document in order, and makes new ones
        /// named A, B, C and so on only past that. It adds the parameter with the i-th value to
        /// each, so calling it twice puts both parameters on the same elements.
        /// </summary>
        private static List<Element> ElementsWith(Document doc, string name, StorageType type, ForgeTypeId dataType, params object[] values)
        {
            var existing = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_GenericModel).ToList();
            return values.Select((v, i) =>
            {
                var e = i < existing.Count ? existing[i] : new Element(doc, ((char)('A' + i)).ToString(), BuiltInCategory.OST_GenericModel);
                e.AddParameter(name, type, v, dataType: dataType);
                return e;
            }).ToList();
        }

        /// <summary>
        /// Width greater than 2.5 keeps only 3.0 (C). Count less than 2 keeps 1 (A), and not equal
        /// to 2 keeps A and C. "mm" is found only in Gamma. Id 20 is B's. Yes/No values are stored
        /// as 1 and 0, so "True" keeps B and "False" keeps A and C.
        /// </summary>
        [Theory]
        [InlineData("Mark", FilterEvaluator.Equals, "Beta", "B")]
        [InlineData("Mark", FilterEvaluator.Contains, "mm", "C")]
        [InlineData("Width", FilterEvaluator.GreaterThan, "2.5", "C")]
        [InlineData("Count", FilterEvaluator.LesserThan, "2", "A")]
        [InlineData("Count", FilterEvaluator.DoesNotEqual, "2", "AC")]
        [InlineData("Linked Room", FilterEvaluator.Equals, "20", "B")]
        [InlineData("Fire Rated", FilterEvaluator.Equals, "True", "B")]
        [InlineData("Fire Rated", FilterEvaluator.Equals, "False", "AC")]
        public void FilterFactory_FilterKeepsElementsWhoseParameterMatches(string parameter, FilterEvaluator evaluator, string input, string expected)
        {
            var s = new TestSession();
            var elements =
                parameter == "Mark" ? ElementsWith(s.Doc, parameter, StorageType.String, null, "Alpha", "Beta", "Gamma") :
                parameter == "Width" ? ElementsWith(s.Doc, parameter, StorageType.Double, SpecTypeId.Length, 1.0, 2.0, 3.0) :
                parameter == "Count" ? ElementsWith(s.Doc, parameter, StorageType.Integer, null, 1, 2, 3) :
                parameter == "Fire Rated" ? ElementsWith(s.Doc, parameter, StorageType.Integer, SpecTypeId.Boolean.YesNo, 0, 1, 0) :
                ElementsWith(s.Doc, parameter, StorageType.ElementId, null, new ElementId(10), new ElementId(20), new ElementId(30));
            // The parameter is taken from the first element and used for its definition and
            // storage type.
            var p = elements[0].LookupParameter(parameter);

            // The input text is parsed against the parameter before the filter is built.
            var filter = new FilterFactory(p, evaluator).ParseInputValue(input, p).BuildFilter();

            Assert.Equal(expected, FilterNames(filter, elements));
        }

        [Fact]
        public void FilterSet_JsonRoundTripFiltersAlike()
        {
            var s = new TestSession();
            ElementsWith(s.Doc, "Mark", StorageType.String, null, "Alpha", "Beta", "Gamma");
            // Both parameters land on the same three elements A, B and C, because ElementsWith
            // reuses existing generic models.
            var elements = ElementsWith(s.Doc, "Width", StorageType.Double, SpecTypeId.Length, 1.0, 2.0, 3.0);
            var set = new FilterSet(s.Doc);
            set.CreateFilterInSet(elements[0].LookupParameter("Mark"), FilterEvaluator.DoesNotEqual, "Alpha");
            // The second filter is given a double, not text. Mark not Alpha together with Width
            // below 2.5 leaves only B.
            set.CreateFilterInSet(elements[0].LookupParameter("Width"), FilterEvaluator.LesserThan, 2.5);
            // TypeNameHandling.Auto writes type names where the runtime type differs from the
            // declared one, so the filters inside the set come back as their concrete types.
            var settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };

            var back = JsonConvert.DeserializeObject<FilterSet>(JsonConvert.SerializeObject(set, settings), settings);

            Assert.Equal("B", FilterNames(set, elements));
            Assert.Equal("B", FilterNames(back, elements));
        }

        [Fact]
        public void Filter_ElementWithoutTheParameterIsLeftOut()
        {
            var s = new TestSession();
            var elements = ElementsWith(s.Doc, "Mark", StorageType.String, null, "Alpha", "Beta");
            // C has no Mark parameter at all. It must simply be left out.
            elements.Add(new Element(s.Doc, "C", BuiltInCategory.OST_GenericModel));
            var p = elements[0].LookupParameter("Mark");

            Assert.Equal("B", FilterNames(new FilterFactory(p, FilterEvaluator.Equals).ParseInputValue("Beta", p).BuildFilter(), elements));
        }

        [Theory]
        [InlineData(false, "2")]
        [InlineData(true, "20")]
        public void Filter_JsonRoundTripKeepsIntegerAndIdValues(bool id, string input)
        {
            var s = new TestSession();
            // One case uses integers and one uses element ids. After the round trip, 2 must still
            // match B's integer 2, and 20 must still match B's id 20.
            var elements = id ? ElementsWith(s.Doc, "Count", StorageType.ElementId, null, new ElementId(10), new ElementId(20), new ElementId(30))
                : ElementsWith(s.Doc, "Count", StorageType.Integer, null, 1, 2, 3);
            var p = elements[0].LookupParameter("Count");
            var settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };

            // Serialized with IFilter as the declared type, so the concrete filter type name is
            // written and can be read back.
            var back = JsonConvert.DeserializeObject<IFilter>(JsonConvert.SerializeObject(new FilterFactory(p, FilterEvaluator.Equals).ParseInputValue(input, p).BuildFilter(), typeof(IFilter), settings), settings);

            Assert.Equal("B", FilterNames(back, elements));
        }

        [Theory]
        [InlineData("Inches", 1.5 / 12, "1 1/2\"")]
        [InlineData("FeetInches", 1.5 + 1 / 96.0, "1' - 6 1/8\"")]
        [InlineData("FeetInches", 1.5 + 1 / 384.0, "1' - 6 1/16\"")]
        public void FormatFractional_WritesInchFractionsRoundedToPrecision(string unit, double feet, string expected)
        {
            var text = unit == "Inches" ? UnitUtil.FormatFractionalInches(feet) : UnitUtil.FormatFractionalFeetInches(feet, 1 / 192.0);
            Assert.Equal(expected, text);
        }

        [Theory]
        [InlineData("Inches", "6 1/2\"", 6.5 / 12)]
        [InlineData("Inches", "3", 0.25)]
        [InlineData("Inches", "-3", -0.25)]
        [InlineData("Inches", "abc", double.NaN)]
        [InlineData("FeetInches", "1' 6 1/2\"", 1.5 + 0.5 / 12)]
        [InlineData("FeetInches", "2", 2.0)]
        [InlineData("FeetInches", "abc", double.NaN)]
        public void ParseFeet_ReadsFractionsOrFallsBackToPlainNumber(string unit, string text, double feet)
        {
            var value = unit == "Inches" ? UnitUtil.ParseFeetFromFracInches(text) : UnitUtil.ParseFeetFromFracFeetInches(text, 1 / 192.0);
            Assert.Equal(feet, value, 9);
        }

        [Fact]
        public void TriggerAnalyticsEvent_SendsSerializedEventAndResetsCounter()
        {
            var s = new TestSession();
            var analytics = new EvolveRevitAnalytics(s.UiApp, "UA-TEST", "Bento", "1.2.3");
            // The shared static counter is raised to 3 before the event. Sending must reset it to
            // 0.
            EvolveRevitAnalytics.IncreaseStaticMemberCounter(3);

            analytics.TriggerAnalyticsEvent("Renumber #Views", "Pressed", true, "Views", 2);

            // The measurement property is non-public, so it is read by reflection to reach the
            // events its client recorded.
            var measurement = (WinFormAutoMeasurement)typeof(EvolveRevitAnalytics)
                .GetProperty("WfAutoMeasure", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(analytics);
            var sent = Assert.Single(measurement.Client.TrackedEvents);
            // The event's action is a JSON string that carries the details.
            var json = JObject.Parse(sent.Action);
            Assert.Equal("Renumber #Views", sent.Category);
            // The category sent as such keeps "#", while the ECategory copy in the JSON has it
            // removed.
            Assert.Equal("Renumber Views", (string)json["ECategory"]);
            // IsButtonPress is written as the string "true", not as a JSON boolean.
            Assert.Equal(JTokenType.String, json["IsButtonPress"].Type);
            Assert.Equal("true", (string)json["IsButtonPress"]);
            // ElementsProcessedCount is 2, the value passed to this call, not the static 3 added
            // earlier.
            Assert.Equal(2, (int)json["ElementsProcessedCount"]);
            // App name and version are the ones given to the constructor. The program version
            // strings are taken from the session's application.
            Assert.Equal(("Bento", "1.2.3", "24.0.4.427", "2024"),
                ((string)json["AppName"], (string)json["AppVersion"], (string)json["ProgramVersion"], (string)json["ProgramVersionYear"]));
            Assert.Equal(0, EvolveAnalyticsEventAbstract.ElementsProcessedCountStatic);
        }
    }
}
