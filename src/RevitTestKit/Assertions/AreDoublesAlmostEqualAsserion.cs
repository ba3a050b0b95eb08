/*
 * Records a check that two doubles agree within a tolerance. Both values and the tolerance are
 * fixed at construction, and both messages are rebuilt with the two numbers embedded. Pass is
 * worked out again through Math.IsAlmostEqual each time it is read.
 */
using RalveZo.Common.Math;

    namespace RalveZo.RevitTestKit.Assertions
    {
        public class AreDoublesAlmostEqualAsserion : BaseAssertion
        {
            /// <summary>
            /// Not cached: the comparison runs on every read of Pass.
            /// </summary>
            public override bool Pass => Math.IsAlmostEqual(Expected, Actual, Tolerance);

            private double Expected { get; set; }
            private double Actual { get; set; }
            private double Tolerance { get; set; }

            /// <summary>
            /// The base constructor runs first with the raw messages, and the two assignments below
            /// then replace them. The tolerance defaults to 0.00001.
            /// </summary>
            public AreDoublesAlmostEqualAsserion(string testMethodName, double expected, double actual, string messageIfPassed, string messageIfFailed, double tolerance = 0.00001) : base (testMethodName, messageIfPassed, messageIfFailed)
            {
                Expected = expected;
                Actual = actual;
                Tolerance = tolerance;
                
                MessageIfFailed = ComposeMessage(Expected, Actual, messageIfFailed);
                MessageIfPassed = ComposeMessage(Expected, Actual, messageIfPassed);
            }
        }
    }
