/*
 * Keeps a serializable rule made of a parameter id, its category id, a comparison and a value, and
 * selects the elements whose parameter passes it. Each element's own parameter with that id is
 * read with the accessor that matches the value's type, so both sides compare as the same type. A
 * Json.NET round trip keeps the private category id through its JsonProperty attribute.
 */
using Autodesk.Revit.DB;
using RalveZo.Revit.Parameters;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using RalveZo.Common.Enums.FilterSort;
using RalveZo.Common.Structs;

namespace RalveZo.Revit.Filter
{
    [JsonObject]
    public class Filter : IFilter
    {
        [JsonProperty]
        // ReSharper disable once UnusedAutoPropertyAccessor.Local
        private int categoryId { get; set; }
        public int ParameterId { get; set; }
        [JsonProperty]
        public FilterEvaluator FilterEvaluator { get; private set; }
        /// <summary>
        /// After a JSON round trip an integer comes back as a long, which EvaluateParameter handles
        /// separately.
        /// </summary>
        public object ValueToFilterBy { get; set; }

        [JsonConstructor]
        private Filter()
        {
        }

        internal Filter(Parameter parameterToFilterBy, FilterEvaluator filterEvaluator, object valueToFilterBy)
        {
            ParameterId = parameterToFilterBy.Id.IntegerValue;
            // The category comes from the element that owns the parameter.
            categoryId = parameterToFilterBy.Element.Category.Id.IntegerValue;
            FilterEvaluator = filterEvaluator;
            ValueToFilterBy = valueToFilterBy;
        }

        public Parameter GetParameter(Document doc)
        {
            return ParameterUtil.GetParameterByCategoryAndId(doc, categoryId, ParameterId);
        }

        public IEnumerable<Element> FilterElements(IEnumerable<Element> elements)
        {
            IList<Element> filteredElements = new List<Element>();
            // Enumerated once; the document is taken from the first element.
            var elemsToFilter = elements.ToList();
            var eDoc = elemsToFilter.FirstOrDefault()?.Document;
            var parameter = GetParameter(eDoc);
            // The parameter lookup only gates the loop; each element is tested against its own
            // parameter with the same id. A null value gives an empty result.
            if (parameter != null && ValueToFilterBy != null)
            {
                foreach (var e in elemsToFilter)
                {
                    if (EvaluateElement(e))
                    {
                        filteredElements.Add(e);
                    }
                }
            }
            return filteredElements;
        }

        public bool EvaluateElement(Element e)
        {
            // Null when the element lacks the parameter; such an element never matches.
            var parameter = e.Parameters.Cast<Parameter>().FirstOrDefault(p => p.Id.IntegerValue.Equals(ParameterId));
            return parameter != null && EvaluateParameter(parameter);
        }

        private bool EvaluateParameter(Parameter p)
        {
            IComparable filterParamValue;
            object filterValue = ValueToFilterBy;
            // The parameter is read with the accessor matching the type of the filter value, so
            // the values compared have the same type: ids as integers, Yes/No as bool. Another
            // type yields null, which never matches.
            switch (ValueToFilterBy)
            {
                case int v:
                    filterParamValue = p.AsInteger();
                    break;
                case long v:
                    // An integer value read back from JSON.
                    filterParamValue = (long)p.AsInteger();
                    break;
                case double v:
                    filterParamValue = p.AsDouble();
                    break;
                case string v:
                    filterParamValue = p.AsString();
                    break;
                case ElementId v:
                    // Element ids are compared by their integer values.
                    filterParamValue = p.AsElementId().IntegerValue;
                    filterValue = v.IntegerValue;
                    break;
                case EvolveElementId v:
                    filterParamValue = p.AsElementId().IntegerValue;
                    filterValue = v.IntegerValue;
                    break;
                case bool v:
                    // A Yes/No parameter stores 1 for yes, so any other integer reads as false.
                    filterParamValue = p.AsInteger() == 1;
                    break;
                default:
                    filterParamValue = null;
                    break;
            }
            return EvaluateParameterValue(filterParamValue, filterValue);
        }

        private bool EvaluateParameterValue(IComparable paramValueToEvaluate, object filterValue)
        {
            // An unreadable or unsupported parameter value never matches, even for DoesNotEqual.
            if (paramValueToEvaluate == null) return false;

            switch (FilterEvaluator)
            {
                case FilterEvaluator.Equals:
                    return paramValueToEvaluate.Equals(filterValue);
                case FilterEvaluator.DoesNotEqual:
                    return !paramValueToEvaluate.Equals(filterValue);
                case FilterEvaluator.Contains:
                    // Works only with string filter values and checks the parameter's string form
                    // case-sensitively: "Wall-01" contains "01".
                    return filterValue is string stringValueToFilterBy && paramValueToEvaluate.ToString().Contains(stringValueToFilterBy);
                case FilterEvaluator.GreaterThan:
                    // Only a CompareTo result of exactly 1 counts as greater, and likewise -1 for
                    // lesser.
                    return paramValueToEvaluate.CompareTo(filterValue) == 1;
                case FilterEvaluator.LesserThan:
                    return paramValueToEvaluate.CompareTo(filterValue) == -1;
                default:
                    return false;
            }
        }
    }
}
