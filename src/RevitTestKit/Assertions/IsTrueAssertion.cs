namespace RalveZo.RevitTestKit.Assertions
{
    /// <summary>
    /// Passes when the condition given at construction is true.
    /// </summary>
    public class IsTrueAssertion : BaseAssertion
    {
        public override bool Pass { get; }

        public IsTrueAssertion(string testMethodName, bool condition, string messageIfPassed, string messageIfFailed) : base(testMethodName, messageIfPassed, messageIfFailed)
        {
            Pass = condition;
        }
    }
}
