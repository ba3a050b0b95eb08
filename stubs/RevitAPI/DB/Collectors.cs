// Stand-in for the Revit API (Autodesk.Revit.DB): the filtered element collector, element filters and parameter filter rules.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>Collects the document's elements (or those owned by one view) that pass every filter applied, in id order.</summary>
    public class FilteredElementCollector : IEnumerable<Element>
    {
        private readonly Document document;
        private readonly List<Func<Element, bool>> tests = new List<Func<Element, bool>>();

        public FilteredElementCollector(Document document) { this.document = document ?? throw new ArgumentNullException(nameof(document)); }

        public FilteredElementCollector(Document document, ElementId viewId) : this(document)
        {
            if (!(document.GetElement(viewId) is View)) throw new ArgumentException("The id is not a view of the document.", nameof(viewId));
            // Only elements whose OwnerViewId is this view pass here, so model elements seen in
            // the view are left out, unlike Revit, whose view collector gives the elements visible
            // in that view.
            tests.Add(e => e.OwnerViewId == viewId);
        }

        private FilteredElementCollector Where(Func<Element, bool> test) { tests.Add(test); return this; }

        public FilteredElementCollector OfClass(Type type) => Where(type.IsInstanceOfType);
        public FilteredElementCollector OfCategory(BuiltInCategory category) => Where(e => e.category == category);
        public FilteredElementCollector WherePasses(ElementFilter filter) => Where(filter.PassesFilter);
        public FilteredElementCollector WhereElementIsElementType() => Where(e => e is ElementType);
        public FilteredElementCollector WhereElementIsNotElementType() => Where(e => !(e is ElementType));

        public IList<Element> ToElements() => this.ToList();
        public ICollection<ElementId> ToElementIds() => this.Select(e => e.Id).ToList();
        public Element FirstElement() => this.FirstOrDefault();
        public ElementId FirstElementId() => FirstElement()?.Id ?? ElementId.InvalidElementId;

        /// <summary>
        /// With no filter applied, enumerating gives every element of the document here, unlike
        /// Revit, which throws when a collector without a filter is iterated or its elements are
        /// extracted.
        /// </summary>
        public IEnumerator<Element> GetEnumerator() => document.Elements.Where(e => tests.All(t => t(e))).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class ElementFilter
    {
        public abstract bool PassesFilter(Element element);
    }

    public class ElementCategoryFilter : ElementFilter
    {
        private readonly BuiltInCategory category;
        private readonly bool inverted;
        public ElementCategoryFilter(BuiltInCategory category, bool inverted = false) { this.category = category; this.inverted = inverted; }
        public override bool PassesFilter(Element element) => (element.category == category) != inverted;
    }

    public class LogicalOrFilter : ElementFilter
    {
        private readonly List<ElementFilter> filters;
        public LogicalOrFilter(ElementFilter filter1, ElementFilter filter2) { filters = new List<ElementFilter> { filter1, filter2 }; }
        public LogicalOrFilter(IList<ElementFilter> filters) { this.filters = filters.ToList(); }
        public override bool PassesFilter(Element element) => filters.Any(f => f.PassesFilter(element));
    }

    public class CurveElementFilter : ElementFilter
    {
        private readonly CurveElementType type;
        public CurveElementFilter(CurveElementType curveElementType) { type = curveElementType; }
        public override bool PassesFilter(Element element) => element is CurveElement c && c.CurveElementType == type;
    }

    /// <summary>Passes elements whose box (stored, or computed for curves, rooms and viewports) meets the outline.</summary>
    public class BoundingBoxIntersectsFilter : ElementFilter
    {
        private readonly Outline outline;
        private readonly double tolerance;
        public BoundingBoxIntersectsFilter(Outline outline, double tolerance = 0) { this.outline = outline; this.tolerance = tolerance; }

        public override bool PassesFilter(Element element)
        {
            var box = element.ComputeBoundingBox(null);
            return box != null && outline.Intersects(new Outline(box.Min, box.Max), tolerance);
        }
    }

    public class ElementParameterFilter : ElementFilter
    {
        private readonly FilterRule rule;
        private readonly bool inverted;
        public ElementParameterFilter(FilterRule rule, bool inverted = false) { this.rule = rule; this.inverted = inverted; }
        public override bool PassesFilter(Element element) => rule.Matches(element) != inverted;
    }

    public class ParameterValueProvider
    {
        public ParameterValueProvider(ElementId parameter) { Parameter = parameter; }
        public ElementId Parameter { get; }
        internal Parameter Of(Element e) => e.AllParameters().FirstOrDefault(p => p.Id == Parameter);
    }

    public abstract class FilterRule
    {
        internal abstract bool Matches(Element element);
    }

    public abstract class FilterNumericRuleEvaluator
    {
        internal abstract bool Holds(int comparison);
    }

    public class FilterNumericEquals : FilterNumericRuleEvaluator { internal override bool Holds(int c) => c == 0; }

    public abstract class FilterStringRuleEvaluator
    {
        internal abstract bool Holds(string value, string rule);
    }

    public class FilterStringEquals : FilterStringRuleEvaluator { internal override bool Holds(string v, string r) => string.Equals(v, r, StringComparison.OrdinalIgnoreCase); }
    public class FilterStringContains : FilterStringRuleEvaluator { internal override bool Holds(string v, string r) => v.IndexOf(r, StringComparison.OrdinalIgnoreCase) >= 0; }
    public class FilterStringBeginsWith : FilterStringRuleEvaluator { internal override bool Holds(string v, string r) => v.StartsWith(r, StringComparison.OrdinalIgnoreCase); }

    /// <summary>Compares a text parameter (case-insensitively); elements without it do not match.</summary>
    public class FilterStringRule : FilterRule
    {
        private readonly ParameterValueProvider provider;
        private readonly FilterStringRuleEvaluator evaluator;
        private readonly string ruleString;

        public FilterStringRule(ParameterValueProvider valueProvider, FilterStringRuleEvaluator evaluator, string ruleString)
        {
            provider = valueProvider; this.evaluator = evaluator; this.ruleString = ruleString ?? "";
        }

        internal override bool Matches(Element element) => provider.Of(element) is Parameter p && p.StorageType == StorageType.String && evaluator.Holds(p.AsString() ?? "", ruleString);
    }

    /// <summary>Compares an integer parameter (or an id parameter's integer value).</summary>
    public class FilterIntegerRule : FilterRule
    {
        private readonly ParameterValueProvider provider;
        private readonly FilterNumericRuleEvaluator evaluator;
        private readonly int ruleValue;

        public FilterIntegerRule(ParameterValueProvider valueProvider, FilterNumericRuleEvaluator evaluator, int ruleValue)
        {
            provider = valueProvider; this.evaluator = evaluator; this.ruleValue = ruleValue;
        }

        internal override bool Matches(Element element)
        {
            var p = provider.Of(element);
            if (p == null || !p.HasValue) return false;
            if (p.StorageType == StorageType.Integer) return evaluator.Holds(p.AsInteger().CompareTo(ruleValue));
            if (p.StorageType == StorageType.ElementId) return evaluator.Holds(p.AsElementId().IntegerValue.CompareTo(ruleValue));
            return false;
        }
    }

    public class FilterElementIdRule : FilterRule
    {
        private readonly ParameterValueProvider provider;
        private readonly FilterNumericRuleEvaluator evaluator;
        private readonly ElementId ruleValue;

        public FilterElementIdRule(ParameterValueProvider valueProvider, FilterNumericRuleEvaluator evaluator, ElementId ruleValue)
        {
            provider = valueProvider; this.evaluator = evaluator; this.ruleValue = ruleValue;
        }

        internal override bool Matches(Element element) =>
            provider.Of(element) is Parameter p && p.StorageType == StorageType.ElementId && evaluator.Holds(p.AsElementId().IntegerValue.CompareTo(ruleValue.IntegerValue));
    }
}
