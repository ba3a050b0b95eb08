using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Windows;

namespace RalveZo.Revit.UI
{
    /// <summary>
    /// Base window for docking in Revit UI
    /// </summary>
    public abstract class EvolveDockablePaneWindow : Window, IDisposable, IDockablePaneProvider
    {
        /// <summary>
        /// Floating rectangle edges in screen pixels, fixed at construction.
        /// </summary>
        private int m_left, m_right, m_top, m_bottom;

        public abstract Guid PageGuid { get; }

        public abstract void Dispose();

        protected EvolveDockablePaneWindow(int startX, int startY, int height, int width)
        {
            m_left = startX;
            m_top = startY;
            // Screen pixel y grows downward, so the bottom edge lies height below the top.
            m_bottom = m_top + height;
            m_right = m_left + width;
        }

        public virtual void SetupDockablePane(DockablePaneProviderData data)
        {
            SetupDockablePane(data, EditorInteractionType.Dismiss);
        }

        public void SetupDockablePane(DockablePaneProviderData data, EditorInteractionType interactionType)
        {
            // A Window cannot be embedded, so its content is handed to Revit as the pane's content
            // and taken out of the window, as an element can have only one parent.
            data.FrameworkElement = (FrameworkElement)Content;
            Content = null;
            data.EditorInteraction.InteractionType = interactionType;
            data.InitialState = new DockablePaneState
            {
                DockPosition = DockPosition.Floating
            };
            // Rectangle is passed as left, top, right, bottom.
            data.InitialState.SetFloatingRectangle(new Rectangle(m_left, m_top, m_right, m_bottom));
        }
    }
}
