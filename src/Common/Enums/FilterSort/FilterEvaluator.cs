namespace RalveZo.Common.Enums.FilterSort
{
    /// <summary>
    /// How a parameter value is compared with a filter's value.
    /// </summary>
    public enum FilterEvaluator
    {
        Equals,
        DoesNotEqual,
        Contains,
        GreaterThan,
        LesserThan
    }
}
