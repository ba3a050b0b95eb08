/*
 * Runs in-Revit checks of the detail-view renumbering logic, the string incrementers it relies on,
 * and the colour helpers, against one specific project document. Execute queues a run through
 * RevitUnitTestExecutor.RunTestsFor with this instance, and each method tagged RevitUnitTest
 * builds its inputs, calls StaticRefs, StringUtil, SheetUtil or UpdateAllDetailNumbers, and
 * reports a result through Assert under its own name. Most document tests find elements by fixed
 * ElementId values, so they only hold against the project those ids belong to. Several tests
 * commit new detail numbers or change the active view and selection, so the document and UI state
 * a test sees can depend on which tests ran before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalveZo.Revit.Application;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Events;
using RalveZo.Revit.CommandQueue;
using System.Security.AccessControl;
using RalveZo.RevitTestKit;
using RalveZo.Bento.RenumberViews.Utilities;
using RalveZo.Revit.Sheets;
using RalveZo.Common.Utils;

namespace RalveZo.Bento.RenumberViews.Revit.Commands
{
    /// <summary>
    /// Manual mode means Revit opens no transaction around the command, so any test that edits the
    /// model must open and commit its own, as the recursive renumbering tests do.
    /// </summary>
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class UnitTests : EvolveRevitCommand
    {
        /// <summary>
        /// Re-read from RevitState on every access, so each test works on whatever document is
        /// current when it runs, not when the command object was created.
        /// </summary>
        private Document Doc => Bento.Revit.BentoExtApp.RevitState.CurrentDocument;
        private UIDocument UiDoc => Bento.Revit.BentoExtApp.RevitState.CurrentUIDocument;

        /// <summary>
        /// Builds no test data itself; it only hands the test run to the execution queue and
        /// reports back to Revit.
        /// </summary>
        public override Result Execute(UIApplication uiapp)
        {
            // The list passed to RunTestsFor holds only this instance, so only the tests declared
            // in this class are run. The main window handle comes from the current UI document, so
            // UiDoc must be non-null when the command starts.
            RevitExecutionQueue.Enqueue(RevitUnitTestExecutor.RunTestsFor(
                    UiDoc.Application.MainWindowHandle,
                    new List<object>() { this }
                ));

            // Succeeded is returned whatever the tests report, because nothing here reads a result
            // from the queued work.
            return Result.Succeeded;
        }

        #region Unit Tests

        // getAndCheckUserSelection
        [RevitUnitTest("","")]
        private void GetAndCheckUserSelection_NothingSelected()
        {
            // An empty selection list is expected to produce nothingSelected; selectedView is not
            // checked, so only the error value matters here.
            var testName = "GetAndCheckUserSelection_NothingSelected";
            var userSelection = new List<ElementId>();
            var expectedErrorType = renumberDetailViewUserSelectionError.nothingSelected;

            StaticRefs.getAndCheckUserSelection(Doc, userSelection, out var selectedView, out var errorType);

            Assert.IsTrue(testName, expectedErrorType == errorType);
        }

        [RevitUnitTest("", "")]
        private void GetAndCheckUserSelection_MultipleElementsSelected()
        {
            var testName = "GetAndCheckUserSelection_MultipleElementsSelected";
            // Both entries are the same id, so multipleElementsSelected is expected to depend on
            // the number of entries in the list, not on how many distinct elements they name.
            var userSelection = new List<ElementId>() { new ElementId(0), new ElementId(0)};
            var expectedErrorType = renumberDetailViewUserSelectionError.multipleElementsSelected;

            StaticRefs.getAndCheckUserSelection(Doc, userSelection, out var selectedView, out var errorType);

            Assert.IsTrue(testName, expectedErrorType == errorType);
        }

        [RevitUnitTest("", "")]
        private void GetAndCheckUserSelection_IncorrectElementTypeSelected()
        {
            var testName = "GetAndCheckUserSelection_IncorrectElementTypeSelected";
            // The element exists but is neither a view nor a viewport, which is expected to give
            // incorrectElementTypeSelected rather than nothingSelected.
            var userSelection = new List<ElementId>() { new ElementId(428745) }; // wall in test project
            var expectedErrorType = renumberDetailViewUserSelectionError.incorrectElementTypeSelected;

            StaticRefs.getAndCheckUserSelection(Doc, userSelection, out var selectedView, out var errorType);

            Assert.IsTrue(testName, expectedErrorType == errorType);
        }

        [RevitUnitTest("", "")]
        private void GetAndCheckUserSelection_ViewNotOnSheet()
        {
            var testName = "GetAndCheckUserSelection_ViewNotOnSheet";
            // The selected view exists but has no viewport on any sheet, which must give
            // selectedViewNotPlacedOnSheet; if that view gets placed on a sheet in the test
            // project, the expected value no longer holds.
            var userSelection = new List<ElementId>() { new ElementId(1104037) }; // view not on sheet in test project
            var expectedErrorType = renumberDetailViewUserSelectionError.selectedViewNotPlacedOnSheet;

            StaticRefs.getAndCheckUserSelection(Doc, userSelection, out var selectedView, out var errorType);

            Assert.IsTrue(testName, expectedErrorType == errorType);
        }

        [RevitUnitTest("", "")]
        private void GetAndCheckUserSelection_ViewHasNoDetailNumberParam()
        {
            var testName = "GetAndCheckUserSelection_ViewHasNoDetailNumberParam";
            // Kept apart from the not-on-sheet case: a view whose type lacks the detail number
            // parameter must give selectedViewTypeNotSupported.
            var userSelection = new List<ElementId>() { new ElementId(1103324) }; // view has no detail number param it test project
            var expectedErrorType = renumberDetailViewUserSelectionError.selectedViewTypeNotSupported;

            StaticRefs.getAndCheckUserSelection(Doc, userSelection, out var selectedView, out var errorType);

            Assert.IsTrue(testName, expectedErrorType == errorType);
        }

        [RevitUnitTest("", "")]
        private void GetAndCheckUserSelection_ViewportOnSheet()
        {
            var testName = "GetAndCheckUserSelection_ViewportOnSheet";
            ElementId vpid = new ElementId(1103065); // viewport in test project
            // Requires that id to be a Viewport in the open document; otherwise vp is null and
            // reading vp.ViewId throws before the check runs.
            var vp = Doc.GetElement(vpid) as Viewport;
            var expectedView = Doc.GetElement(vp.ViewId) as View;
            var userSelection = new List<ElementId>() { vpid };
            var expectedErrorType = renumberDetailViewUserSelectionError.none;

            StaticRefs.getAndCheckUserSelection(Doc, userSelection, out var selectedView, out var errorType);

            // Selecting a viewport must resolve to the view it shows, so both the error value and
            // the returned view id are checked, e.g. viewport 1103065 must yield the id stored in
            // its ViewId.
            Assert.IsTrue(testName, expectedErrorType == errorType && selectedView.Id == expectedView.Id);
        }

        [RevitUnitTest("", "")]
        private void GetAndCheckUserSelection_ViewOnSheetSelectedElsewhere()
        {
            var testName = "GetAndCheckUserSelection_ViewOnSheetSelectedElsewhere";
            ElementId vid = new ElementId(1102849); // view in test project
            var userSelection = new List<ElementId>() { vid };
            var expectedErrorType = renumberDetailViewUserSelectionError.none;

            StaticRefs.getAndCheckUserSelection(Doc, userSelection, out var selectedView, out var errorType);

            // Selecting the view itself, rather than its viewport, must return that same view with
            // no error, so both selection routes lead to one result.
            Assert.IsTrue(testName, expectedErrorType == errorType && selectedView.Id == vid);
        }

        // getViewByDetailNumber
        [RevitUnitTest("", "")]
        private void GetViewByDetailNumber_FoundMatchingView()
        {
            var testName = "GetViewByDetailNumber_FoundMatchingView";
            // Matches on the current value of the detail number on that sheet, so the expected
            // view only holds while 1102849 still carries "1"; the renumbering tests that write to
            // this sheet can change that.
            var detailNumber = "1";
            var sheet = Doc.GetElement(new ElementId(1102932)) as ViewSheet; // test sheet with multiple views
            var expectedViewId = new ElementId(1102849); // expected matching view

            var view = SheetUtil.GetViewByDetailNumber(detailNumber, sheet);

            Assert.IsTrue(testName, view.Id == expectedViewId);
        }

        [RevitUnitTest("", "")]
        private void GetViewByDetailNumber_DidNotFindMatchingView()
        {
            var testName = "GetViewByDetailNumber_DidNotFindMatchingView";
            // A number that no viewport on the sheet uses must give null back rather than throw; a
            // thrown exception ends the test without reaching the assertion.
            var detailNumber = "azSdf213aasd213sd";
            var sheet = Doc.GetElement(new ElementId(1102932)) as ViewSheet; // test sheet with multiple views

            var view = SheetUtil.GetViewByDetailNumber(detailNumber, sheet);

            Assert.IsTrue(testName, view == null);
        }

        // incrimentStringDetailNumber
        [RevitUnitTest("", "")]
        private void IncrimentStringOfCapitalLetters_A()
        {
            var testName = "IncrimentStringOfCapitalLetters_A";
            var str = "A";
            // Single-letter case with no carry: "A" moves one letter on to "B".
            var expectedOutput = "B";

            var output = StringUtil.IncrementStringOfCapitalLetters(str);

            Assert.AreEqual(testName, expectedOutput, output);
        }

        [RevitUnitTest("", "")]
        private void IncrimentStringOfCapitalLetters_Z()
        {
            var testName = "IncrimentStringOfCapitalLetters_Z";
            var str = "Z";
            // Carry past the last letter: "Z" wraps to "A" and a new leading "A" is added, so "Z"
            // gives "AA" and the length grows by one.
            var expectedOutput = "AA";

            var output = StringUtil.IncrementStringOfCapitalLetters(str);

            Assert.IsTrue(testName, expectedOutput == output);
        }

        [RevitUnitTest("", "")]
        private void IncrimentStringOfCapitalLetters_AB()
        {
            var testName = "IncrimentStringOfCapitalLetters_AB";
            // Only the last letter changes when it is not "Z": "AA" gives "AB".
            var str = "AA";
            var expectedOutput = "AB";

            var output = StringUtil.IncrementStringOfCapitalLetters(str);

            Assert.IsTrue(testName, expectedOutput == output);
        }

        [RevitUnitTest("", "")]
        private void IncrimentStringOfCapitalLetters_AAZZ()
        {
            var testName = "IncrimentStringOfCapitalLetters_AAZZ";
            var str = "AAZZ";
            // Carry runs right to left: the last "Z" wraps to "A" with a carry, the next "Z" does
            // the same, then the carry turns the second "A" into "B", so "AAZZ" becomes "ABAA".
            var expectedOutput = "ABAA";

            var output = StringUtil.IncrementStringOfCapitalLetters(str);

            Assert.IsTrue(testName, expectedOutput == output);
        }

        [RevitUnitTest("", "")]
        public void IncrimentStringOfCapitalLetters_ZZ()
        {
            var testName = "IncrimentStringOfCapitalLetters_ZZ";
            var str = "ZZ";
            // Every position carries, so a new letter is added in front: "ZZ" becomes "AAA".
            var expectedOutput = "AAA";

            var output = StringUtil.IncrementStringOfCapitalLetters(str);

            Assert.IsTrue(testName, expectedOutput == output);
        }

        [RevitUnitTest("", "")]
        private void IncrimentStringOfCapitalLetters_ArgumentException()
        {
            var testName = "IncrimentStringOfCapitalLetters_ArgumentException";

            try
            {
                // Lower-case input is outside the capital-letter range and must throw
                // ArgumentException; the false assertion below only runs if no exception was
                // thrown.
                var output = StringUtil.IncrementStringOfCapitalLetters("a");
                Assert.IsTrue(testName, false);
            }
            catch (ArgumentException)
            {
                // Only ArgumentException is caught; any other exception type passes out of the
                // test method.
                Assert.IsTrue(testName, true);
            }
        }

        // incrimentAlphanumericString
        [RevitUnitTest("", "")]
        private void IncrimentAlphanumericString_0()
        {
            var testName = "IncrimentAlphanumericString_0";
            var str = "0";
            // Plain single digit with no carry: "0" gives "1".
            var expectedOutput = "1";

            var output = StringUtil.IncrementAlphanumString(str);

            Assert.IsTrue(testName, expectedOutput == output);
        }

        [RevitUnitTest("", "")]
        private void IncrimentAlphanumericString_0004()
        {
            var testName = "IncrimentAlphanumericString_0004";
            var str = "0004";
            // Leading zeros keep the width: "0004" gives "0005", not "5".
            var expectedOutput = "0005";

            var output = StringUtil.IncrementAlphanumString(str);

            Assert.IsTrue(testName, expectedOutput == output);
        }

        [RevitUnitTest("", "")]
        private void IncrimentAlphanumericString_009()
        {
            var testName = "IncrimentAlphanumericString_009";
            var str = "009";
            // A digit carry keeps the width as well: the last "9" wraps to "0" and carries into
            // the middle "0", so "009" gives "010".
            var expectedOutput = "010";

            var output = StringUtil.IncrementAlphanumString(str);

            Assert.IsTrue(testName, expectedOutput == output);
        }

        [RevitUnitTest("", "")]
        private void IncrimentAlphanumericString_A001()
        {
            var testName = "IncrimentAlphanumericString_A001";
            var str = "A001";
            // A letter prefix is left alone when the digits after it don't overflow: "A001" gives
            // "A002".
            var expectedOutput = "A002";

            var output = StringUtil.IncrementAlphanumString(str);

            Assert.IsTrue(testName, expectedOutput == output);
        }

        [RevitUnitTest("", "")]
        private void IncrimentAlphanumericString_12060AB()
        {
            var testName = "IncrimentAlphanumericString_12060AB";
            var str = "12060AB";
            // Only the trailing run of letters changes, and the digits before it stay as they are:
            // "AB" gives "AC", so "12060AB" gives "12060AC".
            var expectedOutput = "12060AC";

            var output = StringUtil.IncrementAlphanumString(str);

            Assert.IsTrue(testName, expectedOutput == output);
        }

        [RevitUnitTest("", "")]
        private void IncrimentAlphanumericString_NonAlphaNumChar_1()
        {
            var testName = "IncrimentAlphanumericString_NonAlphaNumChar_1";
            var str = "A1a1a1A1-z";
            // A lower-case "z" after a symbol wraps like the capital case but stays lower-case, so
            // "-z" becomes "-aa"; the part before the "-" is not touched.
            var expectedOutput = "A1a1a1A1-aa";

            var output = StringUtil.IncrementAlphanumString(str);

            Assert.IsTrue(testName, expectedOutput == output);
        }

        [RevitUnitTest("", "")]
        private void IncrimentAlphanumericString_NonAlphaNumChar_2()
        {
            var testName = "IncrimentAlphanumericString_NonAlphaNumChar_2";
            var str = "prefix-zz-!@#$";
            // Trailing symbols are skipped and kept as they are, and the last run of letters
            // ("zz") is incremented with a carry into a new letter, giving "aaa".
            var expectedOutput = "prefix-aaa-!@#$";

            var output = StringUtil.IncrementAlphanumString(str);

            Assert.IsTrue(testName, expectedOutput == output);
        }

        [RevitUnitTest("", "")]
        private void IncrimentAlphanumericString_InvalidArgsException()
        {
            var testName = "IncrimentAlphanumericString_InvalidArgsException";

            try
            {
                // A string with no letter or digit has nothing to increment and must throw
                // ArgumentException; the false assertion is only reached if the call returns.
                var output = StringUtil.IncrementAlphanumString("!@#$%^&*()_-");
                Assert.IsTrue(testName, false);
            }
            catch (ArgumentException)
            {
                Assert.IsTrue(testName, true);
            }
        }

        // updateDetailNumberRecursive
        [RevitUnitTest("", "")]
        private void UpdateDetailNumberRecursive_Integers()
        {
            // One renumbering call on the main view is expected to update the detail numbers of
            // all eleven listed views, so the check reads back every one of them, not only the
            // view passed in.
            var testName = "UpdateDetailNumberRecursive_Integers";

            // define view ids and expected new detail numbers
            var t1 = Doc.GetElement(new ElementId(1102849)) as View; // 3, not on sheet with plan d = 1
            var t2 = Doc.GetElement(new ElementId(1103066)) as View; // 4, not on sheet, d = 2
            var t3 = Doc.GetElement(new ElementId(1103075)) as View; // section B/A4 - MAIN VIEW, d = parameter ? "3" : 3
            var t4 = Doc.GetElement(new ElementId(1103084)) as View; // 15, on sheet where valid, d = 5
            var t5 = Doc.GetElement(new ElementId(1103093)) as View; // 16, on sheet not where valid, d = 6
            var t6 = Doc.GetElement(new ElementId(1103102)) as View; // 17, on sheet where editable, d = 7
            var t7 = Doc.GetElement(new ElementId(1103111)) as View; // 18, on sheet not where editable, d = 8
            var t8 = Doc.GetElement(new ElementId(1103144)) as View; // 22, on sheet where editable but drafting, d = 9
            var t9 = Doc.GetElement(new ElementId(1103136)) as View; // 21, on sheet not where valid and drafting, d = 10
            var t10 = Doc.GetElement(new ElementId(1103128)) as View; // 20, on sheet where valid and drafting, d = 11
            var t11 = Doc.GetElement(new ElementId(1103120)) as View; // 19, on sheet not where valid and editable, d = 12
            var d1 = "1";
            var d2 = "2";
            var d3 = "3";
            var d4 = "4";
            var d5 = "5";
            var d6 = "6";
            var d7 = "7";
            var d8 = "8";
            var d9 = "9";
            var d10 = "10";
            var d11 = "11";

            // view on reference sheet
            var sheet = Doc.GetElement(StaticRefs.GetSheet(Doc, t3)) as ViewSheet;
            // Setting a detail number edits the model, which Revit only allows inside an open
            // transaction; with TransactionMode.Manual the test must start one itself.
            using(var t = new Autodesk.Revit.DB.Transaction(Doc))
            {
                t.Start("Test View Renumbering");
                // Sets the main view to "3" on its own sheet. The other ten views are expected to
                // end up with the numbers in d1 to d11.
                StaticRefs.updateDetailNumberRecursive(Doc, t3, sheet, newDetailNumberString: "3"); // ISO nested 3 times
                t.Commit();
            }

            // Read after Commit, so each value is the committed detail number; a view without this
            // parameter would give null here and throw on AsString.
            var p1 = t1.get_Parameter(BuiltInParameter.VIEWPORT_DETAIL_NUMBER).AsString();
            var p2 = t2.get_Parameter(BuiltInParameter.VIEWPORT_DETAIL_NUMBER).AsString();
            var p3 = t3.get_Parameter(BuiltInParameter.VIEWPORT_DETAIL_NUMBER).AsString(); 
            var p4 = t4.get_Parameter(BuiltInParameter.VIEWPORT_DETAIL_NUMBER).AsString();
            var p5 = t5.get_Parameter(BuiltInParameter.VIEWPORT_DETAIL_NUMBER).AsString();
            var p6 = t6.get_Parameter(BuiltInParameter.VIEWPORT_DETAIL_NUMBER).AsString();
            var p7 = t7.get_Parameter(BuiltInParameter.VIEWPORT_DETAIL_NUMBER).AsString();
            var p8 = t8.get_Parameter(BuiltInParameter.VIEWPORT_DETAIL_NUMBER).AsString();
            var p9 = t9.get_Parameter(BuiltInParameter.VIEWPORT_DETAIL_NUMBER).AsString();
            var p10 = t10.get_Parameter(BuiltInParameter.VIEWPORT_DETAIL_NUMBER).AsString();
            var p11 = t11.get_Parameter(BuiltInParameter.VIEWPORT_DETAIL_NUMBER).AsString();

            var bp1 = d1 == p1;
            var bp2 = d2 == p2;
            var bp3 = d3 == p3;
            var bp4 = d4 == p4;
            var bp5 = d5 == p5;
            var bp6 = d6 == p6;
            var bp7 = d7 == p7;
            var bp8 = d8 == p8;
            var bp9 = d9 == p9;
            var bp10 = d10 == p10;
            var bp11 = d11 == p11;

            // Non-short-circuit & joins all eleven results into one pass or fail, so the assertion
            // does not say which view differed.
            var allTestParamsMatch = bp1 & bp2 & bp3 & bp4 & bp5 & bp6 & bp7 & bp8 & bp9 & bp10 & bp11;
            
            Assert.IsTrue(testName, allTestParamsMatch);
        }

        [RevitUnitTest("", "")]
        private void UpdateDetailNumberRecursive_Letter()
        {
            var testName = "UpdateDetailNumberRecursive_Letter";

            // define view ids and expected new detail numbers
            var t1 = Doc.GetElement(new ElementId(1104080)) as View; // 13, on sheet where valid
            var t2 = Doc.GetElement(new ElementId(1104089)) as View; // 14, on sheet where valid
            var t3 = Doc.GetElement(new ElementId(1104098)) as View; // 15, on sheet where valid
            var t4 = Doc.GetElement(new ElementId(1104112)) as View; // section A/A1 - MAIN VIEW
            var d1 = "A";
            var d2 = "B";
            var d3 = "C";
            var d4 = "D";

            // view on reference sheet
            var sheet = Doc.GetElement(StaticRefs.GetSheet(Doc, t1)) as ViewSheet;

            using (var t = new Autodesk.Revit.DB.Transaction(Doc))
            {
                t.Start("Test View Renumbering");
                // Starting the first view at "A" is expected to push the three other views on the
                // same sheet to "B", "C" and "D", one letter each, in the order listed.
                StaticRefs.updateDetailNumberRecursive(Doc, t1, sheet, newDetailNumberString: "A");
                t.Commit();
            }

            var p1 = t1.get_Parameter(BuiltInParameter.VIEWPORT_DETAIL_NUMBER).AsString();
            var p2 = t2.get_Parameter(BuiltInParameter.VIEWPORT_DETAIL_NUMBER).AsString();
            var p3 = t3.get_Parameter(BuiltInParameter.VIEWPORT_DETAIL_NUMBER).AsString();
            var p4 = t4.get_Parameter(BuiltInParameter.VIEWPORT_DETAIL_NUMBER).AsString();

            var bp1 = d1 == p1;
            var bp2 = d2 == p2;
            var bp3 = d3 == p3;
            var bp4 = d4 == p4;
            var allTestParamsMatch = bp1 & bp2 & bp3 & bp4 ;

            Assert.IsTrue(testName, allTestParamsMatch);
        }

        [RevitUnitTest("", "")]
        private void UpdateDetailNumberRecursive_LetterWrapping()
        {
            var testName = "UpdateDetailNumberRecursive_LetterWrapping";

            // define view ids and expected new detail numbers
            var t1 = Doc.GetElement(new ElementId(1104122)) as View; // 1 USING 'y'; 16, on sheet where valid
            var t2 = Doc.GetElement(new ElementId(1104131)) as View; // 2 USING 'z'; 17, on sheet where valid
            var t3 = Doc.GetElement(new ElementId(1104140)) as View; // 3 USING 'aa'; 18, on sheet where valid
            var t4 = Doc.GetElement(new ElementId(1104149)) as View; // 4 USING 'ab'; 19, on sheet where valid
            var d1 = "y";
            var d2 = "z";
            var d3 = "aa";
            var d4 = "ab";

            // view on reference sheet
            var sheet = Doc.GetElement(StaticRefs.GetSheet(Doc, t1)) as ViewSheet;

            using (var t = new Autodesk.Revit.DB.Transaction(Doc))
            {
                t.Start("Test View Renumbering");
                // Lower-case letters wrap the same way the string incrementer does: "y", "z", then
                // "aa" and "ab", so the run carries past "z" partway through.
                StaticRefs.updateDetailNumberRecursive(Doc, t1, sheet, newDetailNumberString: "y");
                t.Commit();
            }

            var p1 = t1.get_Parameter(BuiltInParameter.VIEWPORT_DETAIL_NUMBER).AsString();
            var p2 = t2.get_Parameter(BuiltInParameter.VIEWPORT_DETAIL_NUMBER).AsString();
            var p3 = t3.get_Parameter(BuiltInParameter.VIEWPORT_DETAIL_NUMBER).AsString();
            var p4 = t4.get_Parameter(BuiltInParameter.VIEWPORT_DETAIL_NUMBER).AsString();

            var bp1 = d1 == p1;
            var bp2 = d2 == p2;
            var bp3 = d3 == p3;
            var bp4 = d4 == p4;
            var allTestParamsMatch = bp1 & bp2 & bp3 & bp4;

            Assert.IsTrue(testName, allTestParamsMatch);
        }

        [RevitUnitTest("", "")]
        private void UpdateDetailNumberRecursive_LettersNumbersAndSymbols()
        {
            var testName = "UpdateDetailNumberRecursive_LettersNumbersAndSymbols";

            // define view ids and expected new detail numbers
            var t1 = Doc.GetElement(new ElementId(1104162)) as View; // "A-008" 20, on sheet where valid
            var t2 = Doc.GetElement(new ElementId(1104171)) as View; // "A-009" 21, on sheet where valid
            var t3 = Doc.GetElement(new ElementId(1104180)) as View; // "A-010" 22, on sheet where valid
            var t4 = Doc.GetElement(new ElementId(1104189)) as View; // "A-011" 23, on sheet where valid
            var d1 = "A-008";
            var d2 = "A-009";
            var d3 = "A-010";
            var d4 = "A-011";

            // view on reference sheet
            var sheet = Doc.GetElement(StaticRefs.GetSheet(Doc, t1)) as ViewSheet;

            using (var t = new Autodesk.Revit.DB.Transaction(Doc))
            {
                t.Start("Test View Renumbering");
                // The digit run keeps its width and carries across "009" to "010", while the "A-"
                // prefix stays as it is: "A-008" to "A-011".
                StaticRefs.updateDetailNumberRecursive(Doc, t1, sheet, newDetailNumberString: "A-008");
                t.Commit();
            }

            var p1 = t1.get_Parameter(BuiltInParameter.VIEWPORT_DETAIL_NUMBER).AsString();
            var p2 = t2.get_Parameter(BuiltInParameter.VIEWPORT_DETAIL_NUMBER).AsString();
            var p3 = t3.get_Parameter(BuiltInParameter.VIEWPORT_DETAIL_NUMBER).AsString();
            var p4 = t4.get_Parameter(BuiltInParameter.VIEWPORT_DETAIL_NUMBER).AsString();

            var bp1 = d1 == p1;
            var bp2 = d2 == p2;
            var bp3 = d3 == p3;
            var bp4 = d4 == p4;
            var allTestParamsMatch = bp1 & bp2 & bp3 & bp4;

            Assert.IsTrue(testName, allTestParamsMatch);
        }

        //isActiveViewOrUserSelectionValid
        [RevitUnitTest("", "")]
        private void IsActiveViewOrUserSelectionValid_ActiveViewIsNotASheet()
        {
            var testName = "IsActiveViewOrUserSelectionValid_ActiveViewIsNotASheet";
            var vid = new ElementId(1103075); // section B/A4 - MAIN VIEW
            var view = Doc.GetElement(vid) as View;

            // Changes the active view in the Revit UI itself, and that change stays in place for
            // later tests that read UiDoc.ActiveView.
            UiDoc.ActiveView = view;
            var userSelection = UiDoc.Selection.GetElementIds();
            // The selection is whatever UiDoc holds at this point. The query is lazy, so
            // Doc.GetElement runs only when the method under test enumerates it, and ids that are
            // not sheets are dropped because the as cast gives null.
            var selectedSheets = userSelection.Select(id => { return Doc.GetElement(id) as ViewSheet; }).Where(e => e != null);
            var expectedIsValid = false;
            var expectedErrorType = renumberDetailViewsUserSelectionError.activeViewIsNotASheet;

            // With a section as the active view, the expected result is invalid with
            // activeViewIsNotASheet.
            bool isValid = UpdateAllDetailNumbers.isActiveViewOrUserSelectionValid(UiDoc.ActiveView, userSelection, selectedSheets, out var errorType);

            Assert.IsTrue(testName, expectedIsValid == isValid && expectedErrorType == errorType);
        }

        [RevitUnitTest("", "")]
        private void IsActiveViewOrUserSelectionValid_NoSheetsSelected()
        {
            var testName = "IsActiveViewOrUserSelectionValid_NoSheetsSelected";
            var vid = new ElementId(1103075); // section B/A4 - MAIN VIEW
            var view = Doc.GetElement(vid) as View;
            var expectedIsValid = false;
            var expectedErrorType = renumberDetailViewsUserSelectionError.noSheetsSelected;

            UiDoc.ActiveView = view;
            // Selecting a view that is not a sheet leaves the filtered sheet list empty, so the
            // expected error here is noSheetsSelected rather than the active-view error.
            UiDoc.Selection.SetElementIds(new List<ElementId>() { view.Id });
            var userSelection = UiDoc.Selection.GetElementIds();
            var selectedSheets = userSelection.Select(id => { return Doc.GetElement(id) as ViewSheet; }).Where(e => e != null);

            bool isValid = UpdateAllDetailNumbers.isActiveViewOrUserSelectionValid(UiDoc.ActiveView, userSelection, selectedSheets, out var errorType);

            Assert.IsTrue(testName, expectedIsValid == isValid && expectedErrorType == errorType);
        }

        [RevitUnitTest("", "")]
        private void IsActiveViewOrUserSelectionValid_MultipleSheetsSelected()
        {
            var testName = "IsActiveViewOrUserSelectionValid_MultipleSheetsSelected";
            var sid1 = new ElementId(1102932); // sheet in test file
            var sid2 = new ElementId(1104056); // sheet in test file
            var vid = new ElementId(1103075); // section B/A4 - MAIN VIEW
            var view = Doc.GetElement(vid) as View;
            var expectedIsValid = false;
            var expectedErrorType = renumberDetailViewsUserSelectionError.multipleSheetsSelected;

            UiDoc.ActiveView = view;
            // Two distinct sheets in the selection both pass the ViewSheet filter, which must give
            // multipleSheetsSelected.
            UiDoc.Selection.SetElementIds(new List<ElementId>() { sid1, sid2 });
            var userSelection = UiDoc.Selection.GetElementIds();
            var selectedSheets = userSelection.Select(id => { return Doc.GetElement(id) as ViewSheet; }).Where(e => e != null);

            bool isValid = UpdateAllDetailNumbers.isActiveViewOrUserSelectionValid(UiDoc.ActiveView, userSelection, selectedSheets, out var errorType);

            Assert.IsTrue(testName, expectedIsValid == isValid && expectedErrorType == errorType);
        }
        //isSheetValidForRenumbering
        [RevitUnitTest("", "")]
        private void IsSheetValidForRenumbering_SheetContainsNoViews()
        {
            var testName = "IsSheetValidForRenumbering_SheetContainsNoViews";
            var sheet = Doc.GetElement(new ElementId(1105190)) as ViewSheet;
            bool expectedIsValid = false;
            var expectedErrorType = renumberDetailViewsUserSelectionError.sheetContainsNoViews;

            // A sheet with no placed views must be reported as invalid with sheetContainsNoViews.
            var isValid = UpdateAllDetailNumbers.isSheetValidForRenumbering(sheet, out var errorType);

            Assert.IsTrue(testName, expectedIsValid == isValid && expectedErrorType == errorType);
        }

        [RevitUnitTest("", "")]
        private void IsSheetValidForRenumbering_SheetContainsNoValidViews()
        {
            var testName = "IsSheetValidForRenumbering_SheetContainsNoValidViews";
            var sheet = Doc.GetElement(new ElementId(1105214)) as ViewSheet;
            bool expectedIsValid = false;
            var expectedErrorType = renumberDetailViewsUserSelectionError.sheetContainsNoValidViews;

            // This sheet has views, but none that qualify, which must give the separate
            // sheetContainsNoValidViews error rather than the empty-sheet one.
            var isValid = UpdateAllDetailNumbers.isSheetValidForRenumbering(sheet, out var errorType);

            Assert.IsTrue(testName, expectedIsValid == isValid && expectedErrorType == errorType);
        }

        // hasAlphaNumChars
        [RevitUnitTest("", "")]
        private void DoesStringHaveAnyAlphanumChars_Abc123()
        {
            var testName = "DoesStringHaveAnyAlphanumChars_Abc123";
            // Covers the ends of each range in one string: "a", "Z", "0" and "9".
            var str = "aZ09";
            var expectedOut = true;

            var output = StringUtil.DoesStringHaveAnyAlphanumChars(str);

            Assert.IsTrue(testName, expectedOut == output);
        }

        [RevitUnitTest("", "")]
        private void DoesStringHaveAnyAlphanumChars_AllSymbols()
        {
            var testName = "DoesStringHaveAnyAlphanumChars_AllSymbols";
            // Punctuation, a space, a tab and a newline only; none of them count, so the result
            // must be false.
            var str = "~!@#$%^&*()_+*/-+.<?/;:\"\\~'[{}]+_ \t\n";
            var expectedOut = false;

            var output = StringUtil.DoesStringHaveAnyAlphanumChars(str);

            Assert.IsTrue(testName, expectedOut == output);
        }

        [RevitUnitTest("", "")]
        private void DoesStringHaveAnyAlphanumChars_LowerCaseA()
        {
            var testName = "DoesStringHaveAnyAlphanumChars_LowerCaseA";
            var str = "a";
            var expectedOut = true;

            var output = StringUtil.DoesStringHaveAnyAlphanumChars(str);

            Assert.IsTrue(testName, expectedOut == output);
        }

        [RevitUnitTest("", "")]
        private void DoesStringHaveAnyAlphanumChars_LowerCaseZ()
        {
            var testName = "DoesStringHaveAnyAlphanumChars_LowerCaseZ";
            var str = "z";
            var expectedOut = true;

            var output = StringUtil.DoesStringHaveAnyAlphanumChars(str);

            Assert.IsTrue(testName, expectedOut == output);
        }

        [RevitUnitTest("", "")]
        private void DoesStringHaveAnyAlphanumChars_A()
        {
            var testName = "DoesStringHaveAnyAlphanumChars_A";
            var str = "A";
            var expectedOut = true;

            var output = StringUtil.DoesStringHaveAnyAlphanumChars(str);

            Assert.IsTrue(testName, expectedOut == output);
        }

        [RevitUnitTest("", "")]
        private void DoesStringHaveAnyAlphanumChars_Z()
        {
            var testName = "DoesStringHaveAnyAlphanumChars_Z";
            var str = "Z";
            var expectedOut = true;

            var output = StringUtil.DoesStringHaveAnyAlphanumChars(str);

            Assert.IsTrue(testName, expectedOut == output);
        }

        [RevitUnitTest("", "")]
        private void DoesStringHaveAnyAlphanumChars_0()
        {
            var testName = "DoesStringHaveAnyAlphanumChars_0";
            var str = "0";
            var expectedOut = true;

            var output = StringUtil.DoesStringHaveAnyAlphanumChars(str);

            Assert.IsTrue(testName, expectedOut == output);
        }

        [RevitUnitTest("", "")]
        private void DoesStringHaveAnyAlphanumChars_9()
        {
            var testName = "DoesStringHaveAnyAlphanumChars_9";
            var str = "9";
            var expectedOut = true;

            var output = StringUtil.DoesStringHaveAnyAlphanumChars(str);

            Assert.IsTrue(testName, expectedOut == output);
        }

        [RevitUnitTest("", "")]
        private void DoesStringHaveAnyAlphanumChars_MostlySymbols1()
        {
            var testName = "DoesStringHaveAnyAlphanumChars_MostlySymbols1";
            // Same symbol run as the all-symbols case with one "a" at the end, so a single
            // alphanumeric character anywhere is enough for true.
            var str = "~!@#$%^&*()_+*/-+.<?/;:\"\\~'[{}]+_ \t\na";
            var expectedOut = true;

            var output = StringUtil.DoesStringHaveAnyAlphanumChars(str);

            Assert.IsTrue(testName, expectedOut == output);
        }

        [RevitUnitTest("", "")]
        private void DoesStringHaveAnyAlphanumChars_MostlySymbols2()
        {
            var testName = "DoesStringHaveAnyAlphanumChars_MostlySymbols2";
            // An alphanumeric at each end of the symbol run still gives true.
            var str = "0~!@#$%^&*()_+*/-+.<?/;:\"\\~'[{}]+_ \t\na";
            var expectedOut = true;

            var output = StringUtil.DoesStringHaveAnyAlphanumChars(str);

            Assert.IsTrue(testName, expectedOut == output);
        }

        [RevitUnitTest("", "")]
        private void DoesStringHaveAnyAlphanumChars_Accents()
        {
            var testName = "DoesStringHaveAnyAlphanumChars_Accents";
            // Accented letters and Spanish punctuation must give false, so only the plain ASCII
            // letters and digits count as alphanumeric here.
            var str = "áéíóúñü¡¿ÁÉÍÓÚÜÑ";
            var expectedOut = false;

            var output = StringUtil.DoesStringHaveAnyAlphanumChars(str);

            Assert.IsTrue(testName, expectedOut == output);
        }

        // updateAllDetailNumbersIncrimentally
        [RevitUnitTest("", "")]
        private void UpdateAllDetailNumbersIncrimentally_TestSheet1()
        {
            var testName = "UpdateAllDetailNumbersIncrimentally_TestSheet1";

            // Takes every view placed on the sheet and drops those whose ViewType is in
            // StaticRefs.invalidViewTypes, giving the same list of views the renumbering is
            // expected to handle.
            var updatableViews = (Doc.GetElement(new ElementId(1102932)) as ViewSheet) // last view is in viewports tool tab
                .GetAllPlacedViews()
                .ToList()
                .Select(viewId => { return Doc.GetElement(viewId) as View; })
                .Where(v => !StaticRefs.invalidViewTypes.Contains(v.ViewType)).ToList();

            var detailNumberStart = "B-02";
            var nextDetailNumber = detailNumberStart;
            var expectedDetailNumbers = new List<string>();
            // Builds the expected numbers by applying IncrementAlphanumString once per view, so
            // view i must get the start value incremented i times, e.g. "B-02", "B-03", "B-04".
            for (int i = 0; i < updatableViews.Count(); i++)
            {
                expectedDetailNumbers.Add(nextDetailNumber);
                nextDetailNumber = StringUtil.IncrementAlphanumString(nextDetailNumber);
            }

            // Called with no transaction opened here, and the results are read straight after it.
            StaticRefs.updateAllDetailNumbersIncrimentally(Doc, updatableViews, detailNumberStart);
            var allPassed = true;
            // Compares by index, so the method must assign numbers in the order of the list it was
            // given; a mismatch clears allPassed but the loop keeps going.
            for (int i = 0; i < updatableViews.Count; i++)
            {
                var actualParameter = updatableViews[i].get_Parameter(BuiltInParameter.VIEWPORT_DETAIL_NUMBER).AsString();
                if (expectedDetailNumbers[i] != actualParameter)
                {
                    allPassed = false;
                }
            }

            Assert.IsTrue(testName, allPassed);
        }

        
        [RevitUnitTest("", "")]
        private void UpdateAllDetailNumbersIncrimentally_NewStartingDetailNumberMatchesExistingDetailNumber()
        {
            var testName = "UpdateAllDetailNumbersIncrimentally_NewStartingDetailNumberMatchesExistingDetailNumber";

            var updatableViews = (Doc.GetElement(new ElementId(1102932)) as ViewSheet) // last view is in viewports tool tab
                            .GetAllPlacedViews()
                            .ToList()
                            .Select(viewId => { return Doc.GetElement(viewId) as View; })
                            .Where(v => !StaticRefs.invalidViewTypes.Contains(v.ViewType)).ToList();

            // A start value of "1" may already belong to a view on this sheet (the detail-number
            // lookup test expects that), and the expected list is still "1", "2", "3" in order, so
            // an existing number must not get in the way.
            var detailNumberStart = "1";
            var nextDetailNumber = detailNumberStart;
            var expectedDetailNumbers = new List<string>();
            for (int i = 0; i < updatableViews.Count(); i++)
            {
                expectedDetailNumbers.Add(nextDetailNumber);
                nextDetailNumber = StringUtil.IncrementAlphanumString(nextDetailNumber);
            }

            StaticRefs.updateAllDetailNumbersIncrimentally(Doc, updatableViews, detailNumberStart);
            var allPassed = true;
            for (int i = 0; i < updatableViews.Count; i++)
            {
                var actualParameter = updatableViews[i].get_Parameter(BuiltInParameter.VIEWPORT_DETAIL_NUMBER).AsString();
                if (expectedDetailNumbers[i] != actualParameter)
                {
                    allPassed = false;
                }
            }

            Assert.IsTrue(testName, allPassed);
        }

        [RevitUnitTest("", "")]
        private void UpdateAllDetailNumbersIncrimentally_DheetWithOnlyOneView()
        {
            var testName = "UpdateAllDetailNumbersIncrimentally_DheetWithOnlyOneView";

            // First throws if the sheet has no placed views, so the sheet must keep exactly the
            // one view this test relies on.
            var vid = (Doc.GetElement(new ElementId(1105247)) as ViewSheet) // only has one view placed
                .GetAllPlacedViews()
                .ToList().First();

            var updatableViews = new List<View>() { Doc.GetElement(vid) as View };

            // With only one view nothing is incremented, so even a start value with spaces,
            // symbols and a dot must be written unchanged.
            var detailNumberStart = "HELLO test&@^3.1 v";
            var expectedDetailNumber = detailNumberStart;

            StaticRefs.updateAllDetailNumbersIncrimentally(Doc, updatableViews, detailNumberStart);

            var actualParameter = updatableViews.Single().get_Parameter(BuiltInParameter.VIEWPORT_DETAIL_NUMBER).AsString();

            Assert.AreEqual(testName, expectedDetailNumber, actualParameter);
        }

        // hslToRgb
        [RevitUnitTest("", "")]
        private void HSL2RGB_Red()
        {
            var testName = "HSL2RGB_Red";
            var expectedColor = new Autodesk.Revit.DB.Color(255, 0, 0);
            // Hue is given in degrees and saturation and luminance on a 0–100 scale, as the named
            // colours show: full saturation at half luminance and hue 0 gives pure red.
            double hue = 0.0, saturation = 100.0, luminance = 50.0;

            var rgbColor = StaticRefs.convertHSLtoRGB(hue, saturation, luminance);

            Assert.IsTrue(testName, rgbColor.Red == expectedColor.Red && rgbColor.Green == expectedColor.Green && rgbColor.Blue == expectedColor.Blue);
        }

        [RevitUnitTest("", "")]
        private void HSL2RGB_Orange()
        {
            var testName = "HSL2RGB_Orange";
            // The expected green of 166 needs rounding to the nearest value: hue 39 gives 39/60 =
            // 0.65 of full green, and 0.65 × 255 = 165.75, which rounds to 166.
            var expectedColor = new Autodesk.Revit.DB.Color(255, 166, 0);
            double hue = 39.0, saturation = 100.0, luminance = 50.0;

            var rgbColor = StaticRefs.convertHSLtoRGB(hue, saturation, luminance);

            Assert.IsTrue(testName, rgbColor.Red == expectedColor.Red && rgbColor.Green == expectedColor.Green && rgbColor.Blue == expectedColor.Blue);
        }

        [RevitUnitTest("", "")]
        private void HSL2RGB_Yellow()
        {
            var testName = "HSL2RGB_Yellow";
            var expectedColor = new Autodesk.Revit.DB.Color(255, 255, 0);
            double hue = 60.0, saturation = 100.0, luminance = 50.0;

            var rgbColor = StaticRefs.convertHSLtoRGB(hue, saturation, luminance);

            Assert.IsTrue(testName, rgbColor.Red == expectedColor.Red && rgbColor.Green == expectedColor.Green && rgbColor.Blue == expectedColor.Blue);
        }

        [RevitUnitTest("", "")]
        private void HSL2RGB_Green()
        {
            var testName = "HSL2RGB_Green";
            var expectedColor = new Autodesk.Revit.DB.Color(0, 255, 0);
            double hue = 120.0, saturation = 100.0, luminance = 50.0;

            var rgbColor = StaticRefs.convertHSLtoRGB(hue, saturation, luminance);

            Assert.IsTrue(testName, rgbColor.Red == expectedColor.Red && rgbColor.Green == expectedColor.Green && rgbColor.Blue == expectedColor.Blue);
        }

        [RevitUnitTest("", "")]
        private void HSL2RGB_Blue()
        {
            var testName = "HSL2RGB_Blue";
            var expectedColor = new Autodesk.Revit.DB.Color(0, 0, 255);
            double hue = 240.0, saturation = 100.0, luminance = 50.0;

            var rgbColor = StaticRefs.convertHSLtoRGB(hue, saturation, luminance);

            // Blue is checked with a tolerance of 1 on each channel, unlike the exact checks for
            // the other colours.
            Assert.IsTrue(testName, 
                Math.Abs(rgbColor.Red - expectedColor.Red) <= 1 && 
                Math.Abs(rgbColor.Green - expectedColor.Green) <= 1 && 
                Math.Abs(rgbColor.Blue - expectedColor.Blue) <= 1
                );
        }

        [RevitUnitTest("", "")]
        private void HSL2RGB_Purple()
        {
            var testName = "HSL2RGB_Purple";
            var expectedColor = new Autodesk.Revit.DB.Color(255, 0 ,255);
            // Hue 300 lies where red and blue are both at full strength and green is zero.
            double hue = 300.0, saturation = 100.0, luminance = 50.0;

            var rgbColor = StaticRefs.convertHSLtoRGB(hue, saturation, luminance);

            Assert.IsTrue(testName, rgbColor.Red == expectedColor.Red && rgbColor.Green == expectedColor.Green && rgbColor.Blue == expectedColor.Blue);
        }

        [RevitUnitTest("", "")]
        private void HSL2RGB_WhiteTest1()
        {
            var testName = "HSL2RGB_WhiteTest1";
            var expectedColor = new Autodesk.Revit.DB.Color(255, 255, 255);
            // At full luminance the result is white whatever the hue and saturation; the next test
            // checks the same thing with non-zero hue and saturation.
            double hue = 0, saturation = 0, luminance = 100;

            var rgbColor = StaticRefs.convertHSLtoRGB(hue, saturation, luminance);

            Assert.IsTrue(testName, rgbColor.Red == expectedColor.Red && rgbColor.Green == expectedColor.Green && rgbColor.Blue == expectedColor.Blue);
        }

        [RevitUnitTest("", "")]
        private void HSL2RGB_WhiteTest2()
        {
            var testName = "HSL2RGB_WhiteTest2";
            var expectedColor = new Autodesk.Revit.DB.Color(255, 255, 255);
            // Non-zero hue and saturation must not change the result at luminance 100.
            double hue = 28.7, saturation = 54.2, luminance = 100;

            var rgbColor = StaticRefs.convertHSLtoRGB(hue, saturation, luminance);

            Assert.IsTrue(testName, rgbColor.Red == expectedColor.Red && rgbColor.Green == expectedColor.Green && rgbColor.Blue == expectedColor.Blue);
        }

        [RevitUnitTest("", "")]
        private void HSL2RGB_BlackTest1()
        {
            var testName = "HSL2RGB_BlackTest1";
            var expectedColor = new Autodesk.Revit.DB.Color(0, 0, 0);
            double hue = 0, saturation = 0, luminance = 0;

            var rgbColor = StaticRefs.convertHSLtoRGB(hue, saturation, luminance);

            Assert.IsTrue(testName, rgbColor.Red == expectedColor.Red && rgbColor.Green == expectedColor.Green && rgbColor.Blue == expectedColor.Blue);
        }

        [RevitUnitTest("", "")]
        private void HSL2RGB_BlackTest2()
        {
            var testName = "HSL2RGB_BlackTest2";
            var expectedColor = new Autodesk.Revit.DB.Color(0, 0, 0);
            // Zero luminance gives black even with hue 300 and saturation 78.
            double hue = 300, saturation = 78, luminance = 0;

            var rgbColor = StaticRefs.convertHSLtoRGB(hue, saturation, luminance);

            Assert.IsTrue(testName, rgbColor.Red == expectedColor.Red && rgbColor.Green == expectedColor.Green && rgbColor.Blue == expectedColor.Blue);
        }

        [RevitUnitTest("", "")]
        private void HSL2RGB_Hray()
        {
            var testName = "HSL2RGB_Hray";
            var expectedColor = new Autodesk.Revit.DB.Color(128, 128, 128);
            // Zero saturation gives grey with all three channels equal; 0.5 × 255 = 127.5, which
            // is expected to round up to 128.
            double hue = 0.0, saturation = 0.0, luminance = 50.0;

            var rgbColor = StaticRefs.convertHSLtoRGB(hue, saturation, luminance);

            Assert.IsTrue(testName, rgbColor.Red == expectedColor.Red && rgbColor.Green == expectedColor.Green && rgbColor.Blue == expectedColor.Blue);
        }

        // generateRainbowColors
        [RevitUnitTest("", "")]
        private void GenerateRainbowColors_1Color()
        {
            var testName = "GenerateRainbowColors_1Color";
            var numColors = 1;
            var expectedNumColors = 1;

            // With one colour there is no hue order to check, so only the count is tested.
            var colors = StaticRefs.generateRainbowColors(numColors);

            Assert.AreEqual(testName, expectedNumColors, colors.Count);
        }

        [RevitUnitTest("", "")]
        private void GenerateRainbowColors_2Colors()
        {
            var testName = "GenerateRainbowColors_2Colors";
            var numColors = 2;

            var colors =  StaticRefs.generateRainbowColors(numColors);
            var isIncreasingHue = true;
            // Starts below any real hue so that a first colour with hue 0 passes the
            // strictly-greater test.
            var hue = -1.0;
            foreach (var c in colors)
            {
                StaticRefs.convertRGBtoHSL(c, out double newHue, out double s, out double l);
                // A hue reported as 360 is the same angle as 0 and is folded to 0, so it counts as
                // the lowest hue rather than the highest.
                if (newHue >= 360) newHue = 0.0;
                // Hues must rise strictly from colour to colour; an equal or lower hue fails the
                // test at once, which with 100 colours also requires neighbouring colours to stay
                // distinct after conversion to 8-bit RGB.
                if (newHue > hue) { hue = newHue; } else { isIncreasingHue = false; break; }
            }

            Assert.IsTrue(testName, numColors == colors.Count && isIncreasingHue);
        }

        [RevitUnitTest("", "")]
        private void GenerateRainbowColors_5Colors()
        {
            var testName = "GenerateRainbowColors_5Colors";
            var numColors = 5;

            var colors = StaticRefs.generateRainbowColors(numColors);
            var isIncreasingHue = true;
            var hue = -1.0;
            foreach (var c in colors)
            {
                StaticRefs.convertRGBtoHSL(c, out double newHue, out double s, out double l);
                if (newHue >= 360) newHue = 0.0;
                if (newHue > hue) { hue = newHue; } else { isIncreasingHue = false; break; }
            }

            Assert.IsTrue(testName, numColors == colors.Count && isIncreasingHue);
        }

        [RevitUnitTest("", "")]
        private void GenerateRainbowColors_100Colors()
        {
            var testName = "GenerateRainbowColors_100Colors";
            var numColors = 100;

            var colors = StaticRefs.generateRainbowColors(numColors);
            var isIncreasingHue = true;
            var hue = -1.0;
            foreach (var c in colors)
            {
                StaticRefs.convertRGBtoHSL(c, out double newHue, out double s, out double l);
                if (newHue >= 360) newHue = 0.0;
                if (newHue > hue) { hue = newHue; } else { isIncreasingHue = false; break; }
            }

            Assert.IsTrue(testName, numColors == colors.Count && isIncreasingHue);
        }

        // getViewportFromView
        [RevitUnitTest("", "")]
        private void GetViewportFromView_Test1()
        {
            var testName = "GetViewportFromView_Test1";
            var vid = new ElementId(1102849); // view
            var sid = new ElementId(1102932); // sheet
            var expectedVpid = new ElementId(1103065); // viewport on sheet where view is placed

            // Given a view id and the sheet it sits on, the viewport id must come back; 1103065 is
            // the same viewport that the viewport-selection test resolves to view 1102849, so the
            // two tests agree.
            var vpid = StaticRefs.getViewportFromView(Doc, vid, sid);

            Assert.AreEqual(testName, expectedVpid, vpid);
        }

        #endregion
    }
}
