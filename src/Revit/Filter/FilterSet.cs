/*
 * Passes elements through a list of IFilter objects in turn, each narrowing what the previous one
 * returned. Filters are added directly or built from a parameter, an evaluator and a value. The
 * integer overload looks the parameter up through the Document given to the public constructor.
 * Only the filter list is marked for JSON, and the private constructor sets no Document, so a
 * deserialized set has none.
 */
using Autodesk.Revit.DB;
using RalveZo.Common.Enums.FilterSort;
using RalveZo.Revit.Parameters;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;

namespace RalveZo.Revit.Filter
{
    [JsonObject]
    public class FilterSet : IFilter, IEnumerable
    {
        Document doc;
        [JsonProperty]
        private IList<IFilter> _filtersInSet = new List<IFilter>();

        [JsonConstructor]
        private FilterSet()
        { }
        public FilterSet(Document doc) => this.doc = doc;

        public IEnumerable<Element> FilterElements(IEnumerable<Element> elements)
        {
            // Starts from the input unchanged, so an empty set returns the given sequence as is.
            IEnumerable<Element> returnElements = elements;
            // List order is the order the filters apply, since each filter receives the previous
            // filter's result.
            foreach (IFilter item in _filtersInSet)
                returnElements = item.FilterElements(returnElements);

            return returnElements;
        }
        public void AddFilter(IFilter filter) => _filtersInSet.Add(filter);
        /// <summary>
        /// Removes the first equal entry only; a filter not in the set is ignored.
        /// </summary>
        public void RemoveFilter(IFilter filter) => _filtersInSet.Remove(filter);
        public IEnumerator GetEnumerator() => _filtersInSet.GetEnumerator();

        public Filter CreateFilterInSet(Parameter parameterToFilterBy, FilterEvaluator filterEvaluator, object valueToFilterBy)
        {
            Filter filter = new Filter(parameterToFilterBy, filterEvaluator, valueToFilterBy);
            _filtersInSet.Add(filter);
            return filter;
        }
        public Filter CreateFilterInSet(int categoryId, int parameterId, FilterEvaluator filterEvaluator, object valueToFilterBy)
        {
            // The stored Document resolves the parameter from the category and parameter ids.
            Filter filter = new Filter(ParameterUtil.GetParameterByCategoryAndId(doc, categoryId, parameterId), filterEvaluator, valueToFilterBy);
            _filtersInSet.Add(filter);
            return filter;
        }
    }

}
