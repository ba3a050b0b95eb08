// Stand-in for Revit's ribbon library AdWindows (Autodesk.Windows): the ribbon control of the current session and its tabs.
using System.Collections.Generic;
using System.Threading;
using System.Windows.Threading;

namespace Autodesk.Windows
{
    public static class ComponentManager
    {
        /// <summary>The ribbon of the current session (the Revit Application made last); null when there is none.</summary>
        public static RibbonControl Ribbon => Autodesk.Revit.ApplicationServices.Application.Current?.Ribbon;
    }

    /// <summary>The ribbon; its tabs are those made with UIApplication.CreateRibbonTab.</summary>
    public class RibbonControl
    {
        internal readonly List<RibbonTab> tabs = new List<RibbonTab>();
        private readonly Thread owner = Thread.CurrentThread;

        internal RibbonControl() { }

        public IEnumerable<RibbonTab> Tabs => tabs.AsReadOnly();

        /// <summary>The dispatcher of the thread that made the session, made on first use from that thread.</summary>
        public Dispatcher Dispatcher => Dispatcher.FromThread(owner) ?? (Thread.CurrentThread == owner ? Dispatcher.CurrentDispatcher : null);
    }

    public class RibbonTab
    {
        internal RibbonTab(string title) { Title = title; }
        public string Title { get; }
    }
}
