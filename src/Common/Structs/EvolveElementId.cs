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

        // Settable by the JSON reader, so a saved filter on an id reads back its value.
        [Newtonsoft.Json.JsonProperty]
        public int IntegerValue { get; private set; }
    }
}
