namespace RalveZo.RevitTestKit.Assertions
{
    /// <summary>
    /// One checked condition of a test; the results window groups them by TestGroupName.
    /// </summary>
    public interface IAssertion
    {
        bool Pass { get; }
        string TestGroupName { get; }
    }
}
