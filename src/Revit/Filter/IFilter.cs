using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace RalveZo.Revit.Filter
{
    /// <summary>
    /// A filter, or a set of filters, that keeps the elements passing it.
    /// </summary>
    public interface IFilter
    {
        IEnumerable<Element> FilterElements(IEnumerable<Element> elements);
    }
}
