// Stand-in for the Revit API (Autodesk.Revit.UI): ribbon panels, push and split buttons and their data, recorded on the session's ribbon.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Autodesk.Revit.UI
{
    public abstract class RibbonItemData
    {
        protected RibbonItemData(string name, string text) { Name = name; Text = text; }
        public string Name { get; }
        public string Text { get; set; }
        public string ToolTip { get; set; }
    }

    /// <summary>A button's data; the images are kept in fields of type object (WPF is not loaded until an image is read or written).</summary>
    public abstract class ButtonData : RibbonItemData
    {
        private object largeImage, image;
        protected ButtonData(string name, string text) : base(name, text) { }

        public ImageSource LargeImage { get => (ImageSource)largeImage; set => largeImage = value; }
        public ImageSource Image { get => (ImageSource)image; set => image = value; }

        /// <summary>Whether a large image was given (readable without loading WPF).</summary>
        public bool HasLargeImage => largeImage != null;
        public bool HasImage => image != null;
    }

    public class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name, text)
        {
            AssemblyName = assemblyName; ClassName = className;
        }

        public string AssemblyName { get; }
        public string ClassName { get; }
        public string AvailabilityClassName { get; set; }
    }

    public class SplitButtonData : RibbonItemData
    {
        public SplitButtonData(string name, string text) : base(name, text) { }
    }

    public abstract class RibbonItem
    {
        internal RibbonItem(RibbonItemData data) { Name = data.Name; ItemText = data.Text; }
        public string Name { get; }
        public string ItemText { get; }
    }

    /// <summary>A push button on a panel or in a split button; Data is what the add-in gave.</summary>
    public class PushButton : RibbonItem
    {
        internal PushButton(PushButtonData data) : base(data) { Data = data; }
        public PushButtonData Data { get; }
        public string ClassName => Data.ClassName;
        public string AssemblyName => Data.AssemblyName;
    }

    public class SplitButton : RibbonItem
    {
        private readonly List<PushButton> items = new List<PushButton>();
        internal SplitButton(SplitButtonData data) : base(data) { }

        public PushButton AddPushButton(PushButtonData buttonData)
        {
            if (items.Any(i => i.Name == buttonData.Name)) throw new ArgumentException("A button named '" + buttonData.Name + "' is already in the split button.");
            var b = new PushButton(buttonData);
            items.Add(b);
            return b;
        }

        public IList<PushButton> GetItems() => items.ToList();
    }

    /// <summary>A panel of a ribbon tab; item names are unique in it.</summary>
    public class RibbonPanel
    {
        private readonly List<RibbonItem> items = new List<RibbonItem>();
        internal RibbonPanel(string tabName, string name) { TabName = tabName; Name = name; }

        public string Name { get; }
        public string TabName { get; }

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            if (items.Any(i => i.Name == itemData.Name)) throw new ArgumentException("An item named '" + itemData.Name + "' is already on panel '" + Name + "'.");
            RibbonItem item = itemData is PushButtonData p ? new PushButton(p) : itemData is SplitButtonData s ? new SplitButton(s) : (RibbonItem)null;
            if (item == null) throw new ArgumentException("Unsupported item data " + itemData.GetType().Name + ".");
            items.Add(item);
            return item;
        }

        public IList<RibbonItem> GetItems() => items.ToList();
    }
}
