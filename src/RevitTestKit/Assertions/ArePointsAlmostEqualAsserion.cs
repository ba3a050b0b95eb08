/*
 * Records a check that two Revit XYZ points match within a tolerance, comparing X, Y and Z
 * separately. The messages are composed from both points at construction, and Pass is evaluated on
 * each read.
 */
using Autodesk.Revit.DB;
using RalveZo.Common.Math;

    namespace RalveZo.RevitTestKit.Assertions
    {
        public class ArePointsAlmostEqualAsserion : BaseAssertion
        {
            /// <summary>
            /// Each axis is tested on its own with the same tolerance, so this is a per-coordinate
            /// test rather than a distance test. The &amp;&amp; chain stops at the first axis that
            /// fails.
            /// </summary>
            public override bool Pass => Math.IsAlmostEqual(Expected.X, Actual.X, Tolerance) &&
                Math.IsAlmostEqual(Expected.Y, Actual.Y, Tolerance) &&
                Math.IsAlmostEqual(Expected.Z, Actual.Z, Tolerance);

            private XYZ Expected { get; set; }
            private XYZ Actual { get; set; }
            private double Tolerance { get; set; }

            /// <summary>
            /// Expected and actual must be non-null by the time Pass is read, because Pass
            /// dereferences both. The tolerance defaults to 0.00001.
            /// </summary>
            public ArePointsAlmostEqualAsserion(string testMethodName, XYZ expected, XYZ actual, string messageIfPassed, string messageIfFailed, double tolerance = 0.00001) : base(testMethodName, messageIfPassed, messageIfFailed)
            {
                Expected = expected;
                Actual = actual;
                Tolerance = tolerance;

                MessageIfFailed = ComposeMessage(Expected, Actual, messageIfFailed);
                MessageIfPassed = ComposeMessage(Expected, Actual, messageIfPassed);
            }
        }
    }
