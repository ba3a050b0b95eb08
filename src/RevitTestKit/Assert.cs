/*
 * Turns each check a test makes into an assertion object and appends it to the shared Assertions
 * list. A failed check throws nothing here, so it does not end the test, and pass or fail is read
 * later from the objects.
 */
using System.Collections.ObjectModel;
using RalveZo.RevitTestKit.Assertions;

namespace RalveZo.RevitTestKit
{
    /// <summary>
    /// Records each assertion in Assertions; RevitUnitTestExecutor starts a fresh collection for
    /// every run.
    /// </summary>
    public static class Assert
    {
        public static ObservableCollection<IAssertion> Assertions { get; internal set; } = new ObservableCollection<IAssertion>();

        public static void IsTrue(string testName, bool condition)
        {
            Assertions.Add(new IsTrueAssertion(testName, condition, "The condition is true.", "The condition is false."));
        }

        public static void AreEqual<T>(string testName, T expected, T actual, string message = null)
        {
            // The one message serves for both outcomes; AreEqualAssertion adds the Expected and
            // Actual lines below it.
            Assertions.Add(new AreEqualAssertion(testName, expected, actual, message, message));
        }

        public static void AreDoublesAlmostEqual(string testName, double expected, double actual, double tolerance)
        {
            Assertions.Add(new AreDoublesAlmostEqualAsserion(testName, expected, actual, null, null, tolerance));
        }
    }
}
