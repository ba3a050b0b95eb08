using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using RalveZo.Revit.UI;

namespace RalveZo.Revit.CommandQueue
{
	/// <summary>
	/// Runs queued work on Revit's main thread through an ExternalEvent, so it can be queued from
	/// outside an API context. The event is created by the first Enqueue, which must therefore be
	/// made inside one (the add-in does so during start-up).
	/// </summary>
	public static class RevitExecutionQueue
	{
		private static readonly Queue<IEnumerator<ThreadRouter>> Items = new Queue<IEnumerator<ThreadRouter>>();
		private static ExternalEvent externalEvent;

		public static void Enqueue(Action action, ThreadRouter router)
		{
			Enqueue(Routine(action, router));
		}

		public static void Enqueue(IEnumerable<ThreadRouter> routine)
		{
			Items.Enqueue(routine.GetEnumerator());
			if (externalEvent == null)
				externalEvent = ExternalEvent.Create(new Handler());
			externalEvent.Raise();
		}

		private static IEnumerable<ThreadRouter> Routine(Action action, ThreadRouter router)
		{
			yield return router;
			action();
		}

		/// <summary>
		/// Runs the items in order. A routine that yields MainRelease stays first in the queue and
		/// goes on at the next pass; an exception ends only its own item and is shown.
		/// </summary>
		private class Handler : IExternalEventHandler
		{
			public void Execute(UIApplication app)
			{
				while (Items.Count > 0)
				{
					var item = Items.Peek();
					try
					{
						var more = item.MoveNext();
						while (more && item.Current == ThreadRouter.Main)
							more = item.MoveNext();
						if (more)
						{
							externalEvent.Raise();
							return;
						}
					}
					catch (Exception e)
					{
						UIUtil.ShowRevitDialogExceptionError(e);
					}
					Items.Dequeue();
				}
			}

			public string GetName()
			{
				return nameof(RevitExecutionQueue);
			}
		}
	}
}
