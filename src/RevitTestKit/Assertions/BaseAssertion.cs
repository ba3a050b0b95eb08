namespace RalveZo.RevitTestKit.Assertions
{
    /// <summary>
    /// Grouped under the name of the test that made it; shown as its outcome and the matching
    /// message.
    /// </summary>
    public abstract class BaseAssertion : IAssertion
    {
        public abstract bool Pass { get; }
        public string TestGroupName { get; }
        public string MessageIfPassed { get; protected set; }
        public string MessageIfFailed { get; protected set; }

        protected BaseAssertion(string testMethodName, string messageIfPassed, string messageIfFailed)
        {
            TestGroupName = testMethodName;
            MessageIfPassed = messageIfPassed;
            MessageIfFailed = messageIfFailed;
        }

        /// <summary>
        /// The caller's message, if any, on its own line, then the Expected and Actual lines. A null
        /// or empty message leaves only the Expected and Actual lines.
        /// </summary>
        protected static string ComposeMessage(object expected, object actual, string message)
        {
            string composedMessage = "";
            if (message != null && message != "")
            {
                composedMessage = message + System.Environment.NewLine;
            }
            composedMessage += $"Expected: \t{expected}" + System.Environment.NewLine + $"Actual:... \t{actual}";
            return composedMessage;
        }

        public override string ToString()
        {
            return Pass ? "Passed: " + MessageIfPassed : "Failed: " + MessageIfFailed;
        }

        /// <summary>
        /// Splits a test name made by RevitUnitTestExecutor ("Full.Class.Name.Method") at its last
        /// dot; a name without a dot is all method.
        /// </summary>
        public static void ParseTestMethodName(string value, out string testClassName, out string testMethodName)
        {
            var i = value.LastIndexOf('.');
            testClassName = i < 0 ? "" : value.Substring(0, i);
            testMethodName = value.Substring(i + 1);
        }
    }
}
