using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using RalveZo.Revit.CommandQueue;
using RalveZo.RevitTestKit.Assertions;
using RalveZo.RevitTestKit.UI;

namespace RalveZo.RevitTestKit
{
    /// <summary>
    /// Offers the [RevitUnitTest] methods of the given objects, runs the chosen ones and shows
    /// their assertions. Finding and running the tests name no WPF type; the windows are made only
    /// in ShowChooser and ShowResults.
    /// </summary>
    public static class RevitUnitTestExecutor
    {
        /// <summary>
        /// Run through RevitExecutionQueue: waits pass by pass for the chooser, then runs one test a
        /// pass.
        /// </summary>
        public static IEnumerable<ThreadRouter> RunTestsFor(IntPtr ownerWindowHandle, List<object> testObjects)
        {
            var tests = FindTests(testObjects);
            var chooser = ShowChooser(ownerWindowHandle, tests.Select(t => t.Name).ToList(), out var closeChooser);
            while (chooser.DialogResult == null)
                yield return ThreadRouter.MainRelease;
            closeChooser();
            if (chooser.DialogResult != true)
                yield break;

            var selection = chooser.userSelection;
            var chosen = tests.Where(t => selection.Contains(t.Name)).ToList();
            Assert.Assertions = new ObservableCollection<IAssertion>();
            var setProgress = ShowResults(ownerWindowHandle, chosen.Count);
            for (var i = 0; i < chosen.Count; i++)
            {
                yield return ThreadRouter.MainRelease;
                RunTest(chosen[i].TestObject, chosen[i].Method);
                setProgress(i + 1);
            }
        }

        /// <summary>
        /// The [RevitUnitTest] methods of each object, private ones too, each named
        /// "Full.Class.Name.Method" (BaseAssertion.ParseTestMethodName splits it back).
        /// </summary>
        public static List<(string Name, object TestObject, MethodInfo Method)> FindTests(List<object> testObjects)
        {
            return testObjects
                .SelectMany(o => o.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(m => m.IsDefined(typeof(RevitUnitTestAttribute), true))
                    .Select(m => (o.GetType().FullName + "." + m.Name, o, m)))
                .ToList();
        }

        /// <summary>
        /// A test that throws is recorded in Assert.Assertions as a failed assertion.
        /// </summary>
        public static void RunTest(object testObject, MethodInfo method)
        {
            try
            {
                method.Invoke(testObject, null);
            }
            catch (TargetInvocationException e)
            {
                Assert.Assertions.Add(new IsTrueAssertion(method.Name, false, "", $"Threw {e.InnerException.GetType().Name}: {e.InnerException.Message}"));
            }
        }

        private static UnitTestChooserViewModel ShowChooser(IntPtr ownerWindowHandle, List<string> testNames, out Action close)
        {
            var view = new UnitTestChooserView(ownerWindowHandle, testNames, "Revit Unit Tests", "Choose the tests to run:", "Run");
            var viewModel = (UnitTestChooserViewModel)view.DataContext;
            // Closing the window without Submit or Cancel counts as Cancel.
            view.Closed += (s, e) => viewModel.DialogResult ??= false;
            view.Show();
            close = view.Close;
            return viewModel;
        }

        private static Action<double> ShowResults(IntPtr ownerWindowHandle, int numberOfTests)
        {
            var view = new UnitTestView(ownerWindowHandle, numberOfTests);
            var viewModel = (UnitTestViewModel)view.DataContext;
            view.Show();
            return value =>
            {
                viewModel.progressBarValue = value;
                viewModel.updateProgressBarText();
            };
        }
    }
}
