namespace RalveZo.Common.Structs
{
    /// <summary>
    /// An element id held as a plain integer, outside of any Revit document.
    /// </summary>
    public struct EvolveElementId
    {
        public EvolveElementId(int id)
        {
            IntegerValue = id;
        }

        public int IntegerValue { get; }
    }
}
