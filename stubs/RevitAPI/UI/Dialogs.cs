// Stand-in for the Revit API (Autodesk.Revit.UI and .UI.Selection): task dialogs answered from a queue, selection and picking from a queue, dockable pane data.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    [Flags]
    public enum TaskDialogCommonButtons { None = 0, Ok = 1, Yes = 2, No = 4, Cancel = 8, Retry = 16, Close = 32 }
    public enum TaskDialogResult { None = 0, Ok = 1, Cancel = 2, Retry = 4, Yes = 6, No = 7, Close = 8, CommandLink1 = 1001, CommandLink2 = 1002, CommandLink3 = 1003, CommandLink4 = 1004 }
    public enum TaskDialogCommandLinkId { CommandLink1 = 1001, CommandLink2 = 1002, CommandLink3 = 1003, CommandLink4 = 1004 }

    /// <summary>
    /// A task dialog. Show records it in the current session's DialogsShown and answers with the next
    /// queued DialogAnswers entry, else the default button.
    /// </summary>
    public class TaskDialog
    {
        private readonly List<KeyValuePair<TaskDialogCommandLinkId, string>> links = new List<KeyValuePair<TaskDialogCommandLinkId, string>>();

        public TaskDialog(string title) { Title = title; }

        public string Title { get; set; }
        public string MainInstruction { get; set; }
        public string MainContent { get; set; }
        public string ExpandedContent { get; set; }
        public bool TitleAutoPrefix { get; set; } = true;
        public bool AllowCancellation { get; set; } = true;
        public TaskDialogCommonButtons CommonButtons { get; set; }
        public TaskDialogResult DefaultButton { get; set; }

        /// <summary>The command links added, in order.</summary>
        public IList<KeyValuePair<TaskDialogCommandLinkId, string>> CommandLinks => links.ToList();

        /// <summary>What Show returned (None until shown).</summary>
        public TaskDialogResult Result { get; private set; }

        public void AddCommandLink(TaskDialogCommandLinkId id, string mainContent)
        {
            if (links.Any(l => l.Key == id)) throw new ArgumentException("Command link " + id + " was already added.", nameof(id));
            links.Add(new KeyValuePair<TaskDialogCommandLinkId, string>(id, mainContent));
        }

        public TaskDialogResult Show()
        {
            var session = ApplicationServices.Application.Current ?? throw new InvalidOperationException("No Revit session is running to show the dialog.");
            Result = session.DialogAnswers.Count > 0 ? session.DialogAnswers.Dequeue() : DefaultAnswer();
            session.dialogsShown.Add(this);
            return Result;
        }

        /// <summary>DefaultButton when set, else the first common button (Ok, Yes, No, Cancel, Retry, Close), else the first command link, else Close.</summary>
        private TaskDialogResult DefaultAnswer()
        {
            if (DefaultButton != TaskDialogResult.None) return DefaultButton;
            var order = new[] { (TaskDialogCommonButtons.Ok, TaskDialogResult.Ok), (TaskDialogCommonButtons.Yes, TaskDialogResult.Yes), (TaskDialogCommonButtons.No, TaskDialogResult.No),
                (TaskDialogCommonButtons.Cancel, TaskDialogResult.Cancel), (TaskDialogCommonButtons.Retry, TaskDialogResult.Retry), (TaskDialogCommonButtons.Close, TaskDialogResult.Close) };
            foreach (var (button, result) in order) if (CommonButtons.HasFlag(button)) return result;
            return links.Count > 0 ? (TaskDialogResult)(int)links[0].Key : TaskDialogResult.Close;
        }

        public static TaskDialogResult Show(string title, string mainInstruction) => new TaskDialog(title) { MainInstruction = mainInstruction }.Show();


        public override string ToString() => Title + ": " + MainInstruction;
    }

    public enum DockPosition { Floating, Left, Right, Top, Bottom, Tabbed }
    public enum EditorInteractionType { Dismiss, KeepAlive }

    public class EditorInteraction
    {
        public EditorInteractionType InteractionType { get; set; }
    }

    public class DockablePaneState
    {
        public DockPosition DockPosition { get; set; }
        public Rectangle FloatingRectangle { get; private set; }
        public void SetFloatingRectangle(Rectangle rect) { FloatingRectangle = rect; }
    }

    /// <summary>What a dockable pane provider fills in; the framework element is kept in a field of type object.</summary>
    public class DockablePaneProviderData
    {
        private object frameworkElement;
        public FrameworkElement FrameworkElement { get => (FrameworkElement)frameworkElement; set => frameworkElement = value; }
        public EditorInteraction EditorInteraction { get; set; } = new EditorInteraction();
        public DockablePaneState InitialState { get; set; }
    }

    public interface IDockablePaneProvider
    {
        void SetupDockablePane(DockablePaneProviderData data);
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType { Nothing, Element, PointOnElement, Edge, Face, LinkedElement, Subelement }

    public interface ISelectionFilter
    {
        bool AllowElement(Element elem);
        bool AllowReference(Reference reference, XYZ position);
    }

    /// <summary>
    /// The document's selection, and the user's picks: PickObject takes the next queued pick that the
    /// filter allows (skipping the rest, as clicks on elements that cannot be picked) and throws
    /// OperationCanceledException when none is left, as when the user presses Escape.
    /// </summary>
    public class Selection
    {
        private readonly Document document;
        private List<ElementId> ids = new List<ElementId>();
        private readonly Queue<Reference> picks = new Queue<Reference>();
        private readonly List<string> prompts = new List<string>();

        internal Selection(Document document) { this.document = document; }

        public ICollection<ElementId> GetElementIds() => ids.Where(id => document.GetElement(id) != null).ToList();

        public void SetElementIds(ICollection<ElementId> elementIds)
        {
            var missing = elementIds.FirstOrDefault(id => document.GetElement(id) == null);
            if (missing != null) throw new ArgumentException("Element " + missing + " is not in the document.", nameof(elementIds));
            ids = elementIds.Distinct().ToList();
        }

        /// <summary>Host/test: the user will pick this element next.</summary>
        public void QueuePick(Element element) => picks.Enqueue(new Reference(element));

        /// <summary>Host/test: the user will pick this reference (e.g. a face with its point) next.</summary>
        public void QueuePick(Reference reference) => picks.Enqueue(reference);

        /// <summary>Picks queued and not yet taken.</summary>
        public int QueuedPickCount => picks.Count;

        /// <summary>The status prompts shown by pick calls, in order.</summary>
        public IList<string> Prompts => prompts.ToList();

        public Reference PickObject(ObjectType objectType) => PickObject(objectType, null, "");
        public Reference PickObject(ObjectType objectType, string statusPrompt) => PickObject(objectType, null, statusPrompt);
        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter) => PickObject(objectType, selectionFilter, "");

        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
        {
            prompts.Add(statusPrompt);
            while (picks.Count > 0)
            {
                var r = picks.Dequeue();
                var e = document.GetElement(r.ElementId);
                if (e == null) continue;
                bool allowed = selectionFilter == null ||
                    (selectionFilter.AllowElement(e) && (objectType == ObjectType.Element || selectionFilter.AllowReference(r, r.GlobalPoint)));
                if (allowed) return r;
            }
            throw new OperationCanceledException("The user cancelled the selection.");
        }
    }
}
