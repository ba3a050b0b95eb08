using System;

namespace RalveZo.Bento.CeilingGenerator.UI.ViewModels
{
    /// <summary>
    /// A view model that can close its window: the window sets Close to its own close call.
    /// </summary>
    public interface ICloseWindows
    {
        Action Close { get; set; }
    }
}
