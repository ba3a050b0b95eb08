/*
 * Adds push buttons or a split button to a named ribbon tab and panel, creating either when it is
 * missing. Tabs are found through the Autodesk.Windows ribbon, panels through the Revit UI API.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using RibbonPanel = Autodesk.Revit.UI.RibbonPanel;

namespace RalveZo.Revit.Application.Ribbon
{
	public static class RibbonHelper
	{
		/// <summary>
		/// Falls back to the "RalveZo" panel when no name or only whitespace is given.
		/// </summary>
		public static void AddButtons(UIApplication uiApp, IEnumerable<RibbonButton> items, string panelName = "", string ribbonTabName = "RalveZo")
		{
			// For example, "" or "  " becomes "RalveZo".
			panelName = string.IsNullOrWhiteSpace(panelName) ? "RalveZo": panelName;

			RibbonPanel ribbonPanel = null;
			try
			{
				RibbonTab ribbonTab = null;
				// Every tab is scanned, so the last tab with the title wins.
				foreach (RibbonTab ribbon in ComponentManager.Ribbon.Tabs)
				{
					if (ribbon.Title == ribbonTabName)
					{
						ribbonTab = ribbon;
					}
				}

				// The tab is created only when none has this title, since creating a duplicate tab
				// is refused.
				if (ribbonTab == null)
				{
					uiApp.CreateRibbonTab(ribbonTabName);
				}

				foreach (RibbonPanel panel in uiApp.GetRibbonPanels(ribbonTabName))
				{
					if (panel.Name == panelName)
					{
						ribbonPanel = panel;
					}
				}

				// Creates the panel when the tab has none by this name.
				if (ribbonPanel == null)
				{
					ribbonPanel = uiApp.CreateRibbonPanel(ribbonTabName, panelName);
				}
			}
			finally
			{
				// In finally, buttons are added even when the tab or panel step throws; that
				// exception still propagates afterwards, and nothing is added while ribbonPanel is
				// null.
				foreach (RibbonButton item in items)
				{
					ribbonPanel?.AddItem((PushButtonData)item);
				}
			}
		}

		public static void AddSplitButton(UIApplication uiApp, IEnumerable<RibbonButton> pushButtons, string splitButtonName, string splitButtonText, string ribbonPanelName = "RalveZo", string ribbonTabName = "RalveZo")
		{
			var splitButtonData = new SplitButtonData(splitButtonName, splitButtonText);
			// The panel is found or created first, so the split button always has a home.
			var splitButton = FindOrCreateRibbonPanel(uiApp, ribbonTabName, ribbonPanelName).AddItem(splitButtonData) as SplitButton;
			foreach (var pushButton in pushButtons)
				splitButton.AddPushButton((PushButtonData)pushButton);
		}

		/// <summary>
		/// Returns the first panel with the name, creating the tab and panel as needed.
		/// </summary>
		private static RibbonPanel FindOrCreateRibbonPanel(UIApplication uiApp, string ribbonTabName, string ribbonPanelName)
		{
			// check if tab exists
			if (GetRibbonTab(uiApp, ribbonTabName) == null)
				uiApp.CreateRibbonTab(ribbonTabName);

			// create or find the panel
			var panels = uiApp.GetRibbonPanels(ribbonTabName).Where(rp => rp.Name == ribbonPanelName);
			// ReSharper disable once MergeConditionalExpression
			return panels.Any() ? panels.FirstOrDefault() : uiApp.CreateRibbonPanel(ribbonTabName, ribbonPanelName);
		}

		// ReSharper disable once SuggestBaseTypeForParameter
		private static RibbonTab GetRibbonTab(UIApplication uiApp, string ribbonTabName)
		{
			// Returns the first matching tab, or null.
			foreach (RibbonTab ribbon in ComponentManager.Ribbon.Tabs)
			{
				if (ribbon.Title == ribbonTabName)
				{
					return ribbon;
				}
			}
			return null;
		}
	}
}
