/*
 * Builds Filter objects: it holds a parameter and an evaluator, turns raw user input into a typed
 * value chosen by a parameter's storage type, then wraps all three in a Filter. ParseInputValue
 * should run before BuildFilter, or the filter gets an empty string as its value. The typed value
 * decides which accessor Filter later uses to read each parameter.
 */
using Autodesk.Revit.DB;
using RalveZo.Common.Structs;
using System;
using RalveZo.Common.Enums.FilterSort;

namespace RalveZo.Revit.Filter
{
    public class FilterFactory
    {
        public Parameter FilterParameter { get; set; }
        public FilterEvaluator Evaluator { get; set; }
        public object ParsedUserValue { get; set; }

        public FilterFactory(Parameter filterParameter, FilterEvaluator evaluator)
        {
            FilterParameter = filterParameter;
            Evaluator = evaluator;
        }

        public FilterFactory ParseInputValue(object input, Parameter p)
        {
            // Null input is treated as empty text.
            if (input == null) input = "";
            var type = p.StorageType;
            switch (type)
            {
                case StorageType.ElementId:
                    // Text "12" becomes an EvolveElementId of 12; non-numeric text stays a string.
                    if (int.TryParse(input as string, out int elId))
                    {
                        var elementId = new EvolveElementId(elId);
                        ParsedUserValue = elementId;
                    }
                    else
                    {
                        ParsedUserValue = input;
                    }
                    break;
                case StorageType.Double:
                    // A failed parse, or input that is not a string, gives 0.0; the current
                    // culture decides the decimal separator.
                    double.TryParse(input as string, out double doubleValue);
                    ParsedUserValue = doubleValue;
                    break;
                case StorageType.Integer:
                    // Yes/No parameters are integers in storage, so they are detected by data type
                    // and given a bool value.
                    if (p.Definition.GetDataType() == SpecTypeId.Boolean.YesNo)
                    {
                        if (input is bool booleanInput)
                        {
                            ParsedUserValue = booleanInput;
                        }
                        else
                        {
                            // ReSharper disable once UseIsOperator.2
                            if (bool.TryParse(input as string, out bool booleanValue))
                                ParsedUserValue = booleanValue;
                            else
                            {
                                ParsedUserValue = false;
                            }
                        }
                    }
                    else
                    {
                        // A failed parse, or input that is not a string, gives 0.
                        int.TryParse(input as string, out var intValue);
                        ParsedUserValue = intValue;
                    }
                    break;
                case StorageType.String:
                    ParsedUserValue = input;
                    break;
            }
            // Returns itself, so calls chain: new FilterFactory(p, ev).ParseInputValue(x,
            // p).BuildFilter().
            return this;
        }

        public IFilter BuildFilter()
        {
            // A null value is replaced by an empty string, so the filter always has a value.
            return ParsedUserValue != null ? new Filter(FilterParameter, Evaluator, ParsedUserValue) : new Filter(FilterParameter, Evaluator, "");
        }
    }
}
