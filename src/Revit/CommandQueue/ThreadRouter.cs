namespace RalveZo.Revit.CommandQueue
{
	/// <summary>
	/// Main runs on Revit's main thread within the current pass of the queue; MainRelease hands
	/// control back to Revit and goes on at the next pass.
	/// </summary>
	public enum ThreadRouter
	{
		Main,
		MainRelease
	}
}
