namespace RalveZo.RevitTestKit.Assertions
{
    /// <summary>
    /// Passes when Expected equals Actual by Equals, so types such as ElementId compare by
    /// value.
    /// </summary>
    public class AreEqualAssertion : BaseAssertion
    {
        public override bool Pass => Equals(Expected, Actual);

        private object Expected { get; set; }
        private object Actual { get; set; }

        public AreEqualAssertion(string testMethodName, object expected, object actual, string messageIfPassed, string messageIfFailed) : base(testMethodName, messageIfPassed, messageIfFailed)
        {
            Expected = expected;
            Actual = actual;

            MessageIfFailed = ComposeMessage(Expected, Actual, messageIfFailed);
            MessageIfPassed = ComposeMessage(Expected, Actual, messageIfPassed);
        }
    }
}
