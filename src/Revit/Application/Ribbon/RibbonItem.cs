namespace RalveZo.Revit.Application.Ribbon
{
	/// <summary>
	/// Base of the items the add-in puts on its ribbon.
	/// </summary>
	public abstract class RibbonItem
	{
		public string Text { get; set; }
		public string Tooltip { get; set; }
	}
}
