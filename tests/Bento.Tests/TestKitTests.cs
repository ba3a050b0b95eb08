// The in-Revit test kit: finding and running [RevitUnitTest] methods, test names and assertions.
using System;
using System.Collections.Generic;
using System.Linq;
using RalveZo.RevitTestKit;
using RalveZo.RevitTestKit.Assertions;
using Xunit;
using Assert = Xunit.Assert;
using KitAssert = RalveZo.RevitTestKit.Assert;

namespace Bento.Tests
{
    public class TestKitTests
    {
        /// <summary>
        /// Private methods with the attribute are expected to be found too. NotATest has no
        /// attribute and must be left out.
        /// </summary>
        private class SampleTests
        {
            [RevitUnitTest("", "")]
            public void Passes() => KitAssert.AreEqual(nameof(Passes), 2, 1 + 1, "Sum");

            [RevitUnitTest("", "")]
            private void Fails() => KitAssert.IsTrue(nameof(Fails), false);

            [RevitUnitTest("", "")]
            private void Throws() => throw new InvalidOperationException("Broken test");

            public void NotATest() => KitAssert.IsTrue(nameof(NotATest), true);
        }

        [Fact]
        public void Executor_FindsAndRunsTests()
        {
            // Tests are sorted by name so that the check below does not depend on the order in
            // which they are found.
            var tests = RevitUnitTestExecutor.FindTests(new List<object> { new SampleTests() }).OrderBy(t => t.Name).ToList();
            var prefix = typeof(SampleTests).FullName + ".";
            // A test name is the full type name, a dot, then the method name. For this nested
            // class the full name contains "+".
            Assert.Equal(new[] { prefix + "Fails", prefix + "Passes", prefix + "Throws" }, tests.Select(t => t.Name));
            foreach (var test in tests)
            {
                BaseAssertion.ParseTestMethodName(test.Name, out var className, out var methodName);
                Assert.Equal(typeof(SampleTests).FullName, className);
                Assert.Equal(test.Method.Name, methodName);
            }

            // Assertions is a shared static list, so it is cleared first and only this run's
            // results are compared.
            KitAssert.Assertions.Clear();
            // RunTest does not let the exception from Throws escape. It is recorded as a failed
            // assertion that names the exception type and message.
            foreach (var test in tests)
                RevitUnitTestExecutor.RunTest(test.TestObject, test.Method);

            var results = KitAssert.Assertions.Cast<BaseAssertion>()
                .Select(a => (a.TestGroupName, a.Pass, a.Pass ? a.MessageIfPassed : a.MessageIfFailed));
            var nl = Environment.NewLine;
            Assert.Equal(new[]
            {
                ("Fails", false, "The condition is false."),
                ("Passes", true, "Sum" + nl + "Expected: \t2" + nl + "Actual:... \t2"),
                ("Throws", false, "Threw InvalidOperationException: Broken test"),
            }, results);
        }

        /// <summary>
        /// The name is split at the last dot, so the "+" of a nested type stays in the class part.
        /// A name with no dot gives an empty class name.
        /// </summary>
        [Theory]
        [InlineData("Bento.Tests.Outer+Inner.Method", "Bento.Tests.Outer+Inner", "Method")]
        [InlineData("Method", "", "Method")]
        public void ParseTestMethodName_SplitsAtLastDot(string name, string expectedClass, string expectedMethod)
        {
            BaseAssertion.ParseTestMethodName(name, out var className, out var methodName);
            Assert.Equal((expectedClass, expectedMethod), (className, methodName));
        }

        /// <summary>
        /// The bound is inclusive: 2.5 differs from 2.0 by exactly 0.5 and passes, while 1.25
        /// differs by 0.75 and fails.
        /// </summary>
        [Theory]
        [InlineData(2.0, 2.25, 0.5, true)]
        [InlineData(2.0, 2.5, 0.5, true)]
        [InlineData(2.0, 1.25, 0.5, false)]
        public void AreDoublesAlmostEqual_PassesWithinTolerance(double expected, double actual, double tolerance, bool pass)
        {
            KitAssert.AreDoublesAlmostEqual("Test", expected, actual, tolerance);
            // Assertions build up in the static list, so the one just made is the last entry.
            Assert.Equal(pass, KitAssert.Assertions.Last().Pass);
        }
    }
}
