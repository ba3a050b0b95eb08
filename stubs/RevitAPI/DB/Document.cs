// Stand-in for the Revit API (Autodesk.Revit.DB): the in-memory document, model paths, transactions, transaction groups and failure handling.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// A model held in memory: elements by id (handed out in order), the open views and selection of its
    /// UI side, and an undo log that transactions and groups roll back.
    /// </summary>
    public class Document
    {
        private readonly SortedDictionary<int, Element> elements = new SortedDictionary<int, Element>();
        private readonly Dictionary<string, ElementId> parameterIds = new Dictionary<string, ElementId>();
        private readonly Dictionary<ElementTypeGroup, ElementId> defaultTypes = new Dictionary<ElementTypeGroup, ElementId>();
        private readonly Guid episode = Guid.NewGuid();
        private readonly List<Action> undoLog = new List<Action>();
        internal readonly List<TransactionGroup> openGroups = new List<TransactionGroup>();
        internal Transaction openTransaction;
        internal readonly List<ElementId> openViews = new List<ElementId>();
        internal readonly Dictionary<ElementId, XYZ[]> zoomCorners = new Dictionary<ElementId, XYZ[]>();
        internal readonly Dictionary<ElementId, Rectangle> windowRectangles = new Dictionary<ElementId, Rectangle>();
        internal readonly UI.Selection.Selection selection;
        private int nextId = 1;

        /// <summary>Host/test: a project (or family) document of the session; the first one made becomes the active document.</summary>
        public Document(ApplicationServices.Application application, string title, string pathName = "", bool isFamilyDocument = false)
        {
            Application = application ?? throw new ArgumentNullException(nameof(application));
            Title = title;
            PathName = pathName ?? "";
            IsFamilyDocument = isFamilyDocument;
            if (isFamilyDocument) FamilyManager = new FamilyManager();
            Create = new Creation.Document(this);
            selection = new UI.Selection.Selection(this);
            application.AddDocument(this);
        }

        public ApplicationServices.Application Application { get; }
        public Creation.Document Create { get; }
        public Settings Settings { get; } = new Settings();
        public string Title { get; set; }
        public string PathName { get; set; }
        public bool IsFamilyDocument { get; }
        public FamilyManager FamilyManager { get; }
        public bool IsModifiable => openTransaction != null;

        public bool IsWorkshared => centralPath != null;
        public bool IsModelInCloud => cloudPath != null;
        public Guid WorksharingCentralGUID { get; private set; }
        private ModelPath centralPath;
        private CloudModelPath cloudPath;

        /// <summary>Host/test: makes the document workshared with the given central model.</summary>
        public void SetWorkshared(string centralUserVisiblePath, Guid centralGuid)
        {
            centralPath = ModelPathUtils.ConvertUserVisiblePathToModelPath(centralUserVisiblePath);
            WorksharingCentralGUID = centralGuid;
        }

        /// <summary>Host/test: makes the document a cloud model.</summary>
        public void SetCloudModel(Guid projectGuid, Guid modelGuid) => cloudPath = new CloudModelPath(projectGuid, modelGuid);

        public ModelPath GetWorksharingCentralModelPath() => centralPath ?? throw new InvalidOperationException("The document is not workshared.");
        public CloudModelPath GetCloudModelPath() => cloudPath ?? throw new InvalidOperationException("The document is not a cloud model.");

        /// <summary>The open view activated last (views deleted by a rollback drop out).</summary>
        public View ActiveView => openViews.Select(GetElement).OfType<View>().LastOrDefault();

        public Element GetElement(ElementId id) => id != null && elements.TryGetValue(id.IntegerValue, out var e) ? e : null;
        public Element GetElement(Reference reference) => reference == null ? null : GetElement(reference.ElementId);
        public Element GetElement(string uniqueId) => elements.Values.FirstOrDefault(e => e.UniqueId == uniqueId);

        /// <summary>Every element in id order.</summary>
        public IEnumerable<Element> Elements => elements.Values.ToList();

        public ICollection<ElementId> Delete(ElementId elementId) => Delete(new List<ElementId> { elementId });

        /// <summary>Deletes the elements and what depends on them (owned, hosted, viewports of a deleted view).</summary>
        public ICollection<ElementId> Delete(ICollection<ElementId> elementIds)
        {
            EnsureModifiable();
            var doomed = new List<Element>();
            foreach (var id in elementIds)
            {
                var e = GetElement(id) ?? throw new ArgumentException("Element " + id + " is not in the document.", nameof(elementIds));
                Collect(e, doomed);
            }
            if (ActiveView is View active && doomed.Contains(active)) throw new ArgumentException("The active view cannot be deleted.", nameof(elementIds));
            foreach (var e in doomed)
            {
                elements.Remove(e.Id.IntegerValue);
                var el = e;
                Log(() => elements[el.Id.IntegerValue] = el);
            }
            return doomed.Select(e => e.Id).ToList();
        }

        private void Collect(Element e, List<Element> doomed)
        {
            if (doomed.Contains(e)) return;
            doomed.Add(e);
            foreach (var d in Dependents(e)) Collect(d, doomed);
        }

        internal IEnumerable<Element> Dependents(Element e) => elements.Values.Where(x =>
            x.OwnerViewId == e.Id || (x is Viewport vp && vp.ViewId == e.Id) || (x is FamilyInstance fi && fi.hostId == e.Id)).ToList();

        /// <summary>
        /// Only checks for an open transaction and recomputes nothing, whereas Revit regenerates
        /// the model here.
        /// </summary>
        public void Regenerate() => EnsureModifiable();

        public Document EditFamily(Family loadedFamily)
        {
            if (IsModifiable) throw new InvalidOperationException("EditFamily cannot be called while a transaction is open.");
            // Returns the family document already stored on the family and throws
            // NotSupportedException when there is none, whereas Revit opens the family in a new
            // document for editing.
            return loadedFamily.FamilyDocument ?? throw new NotSupportedException("Document.EditFamily: no family document is stored for family '" + loadedFamily.Name + "'.");
        }

        /// <summary>Closes the document without a window (e.g. one opened by EditFamily); the active document cannot be closed.</summary>
        public bool Close(bool saveModified)
        {
            if (Application.ActiveDocument == this) throw new InvalidOperationException("The active document cannot be closed.");
            // saveModified is ignored and nothing is written, unlike Revit, which saves a modified
            // document when it is true.
            Application.RemoveDocument(this);
            return true;
        }

        public ElementId GetDefaultElementTypeId(ElementTypeGroup defaultTypeId) => defaultTypes.TryGetValue(defaultTypeId, out var id) ? id : ElementId.InvalidElementId;

        public void SetDefaultElementTypeId(ElementTypeGroup defaultTypeId, ElementId typeId)
        {
            if (!(GetElement(typeId) is ElementType)) throw new ArgumentException("The id is not an element type.", nameof(typeId));
            var old = GetDefaultElementTypeId(defaultTypeId);
            Modify(() => old, v => defaultTypes[defaultTypeId] = (ElementId)v, typeId);
        }

        public override string ToString() => Title;

        // ----- bookkeeping -----

        internal void AddElement(Element e)
        {
            e.Id = new ElementId(nextId++);
            elements[e.Id.IntegerValue] = e;
            if (IsModifiable || openGroups.Count > 0) Log(() => elements.Remove(e.Id.IntegerValue));
        }

        internal string UniqueIdOf(ElementId id) => episode + "-" + id.IntegerValue.ToString("x8");

        internal ElementId ParameterIdFor(string name)
        {
            if (!parameterIds.TryGetValue(name, out var id)) parameterIds[name] = id = new ElementId(nextId++);
            return id;
        }

        internal void EnsureModifiable()
        {
            if (!IsModifiable) throw new InvalidOperationException("Attempt to modify the model outside of a transaction.");
        }

        /// <summary>A change made through the API: needs an open transaction and is undone by its rollback.</summary>
        internal void Modify(Func<object> get, Action<object> set, object value)
        {
            EnsureModifiable();
            var old = get();
            set(value);
            Log(() => set(old));
        }

        /// <summary>A change made by the host or a test: allowed without a transaction, undone by a rollback when one is open.</summary>
        internal void Assign(Func<object> get, Action<object> set, object value)
        {
            var old = get();
            set(value);
            if (IsModifiable || openGroups.Count > 0) Log(() => set(old));
        }

        internal void Log(Action undo) => undoLog.Add(undo);
        internal int LogMark => undoLog.Count;

        internal void UndoTo(int mark)
        {
            for (int i = undoLog.Count - 1; i >= mark; i--) undoLog[i]();
            undoLog.RemoveRange(mark, undoLog.Count - mark);
        }

        internal void ForgetTo(int mark)
        {
            if (openGroups.Count == 0 && openTransaction == null) undoLog.RemoveRange(mark, undoLog.Count - mark);
        }

        // ----- failures posted during the open transaction -----
        internal readonly List<FailureMessageAccessor> pendingFailures = new List<FailureMessageAccessor>();

        /// <summary>Host/test: posts a warning or error to the open transaction, handled when it commits.</summary>
        public void PostFailure(FailureSeverity severity, string description, params FailureResolutionType[] resolutions)
        {
            EnsureModifiable();
            pendingFailures.Add(new FailureMessageAccessor(severity, description, resolutions));
        }
    }

    public class ModelPath
    {
        internal ModelPath(string userVisiblePath) { UserVisiblePath = userVisiblePath; }
        internal string UserVisiblePath { get; }
    }

    public class CloudModelPath : ModelPath
    {
        internal CloudModelPath(Guid project, Guid model) : base("cloud://" + project + "/" + model) { projectGuid = project; modelGuid = model; }
        private readonly Guid projectGuid, modelGuid;
        public Guid GetProjectGUID() => projectGuid;
        public Guid GetModelGUID() => modelGuid;
    }

    public static class ModelPathUtils
    {
        public static string ConvertModelPathToUserVisiblePath(ModelPath path) => path.UserVisiblePath;
        public static ModelPath ConvertUserVisiblePathToModelPath(string path) => new ModelPath(path);
    }

    public class ExternalFileReference
    {
        private readonly ModelPath path;
        public ExternalFileReference(ModelPath absolutePath) { path = absolutePath; }
        public ModelPath GetAbsolutePath() => path;
    }

    public enum ElementTypeGroup { ViewportType, WallType, CeilingType, FilledRegionType, TextNoteType, DimensionType }

    public enum TransactionStatus { Uninitialized, Started, RolledBack, Committed, Pending, Error, Proceed }

    /// <summary>
    /// One change set. Only one may be open per document; changes outside an open transaction throw.
    /// Dispose of a started transaction rolls it back.
    /// </summary>
    public class Transaction : IDisposable
    {
        private readonly Document document;
        private int mark;
        private TransactionStatus status = TransactionStatus.Uninitialized;
        private FailureHandlingOptions failureOptions = new FailureHandlingOptions();

        public Transaction(Document document) : this(document, null) { }
        public Transaction(Document document, string name) { this.document = document ?? throw new ArgumentNullException(nameof(document)); Name = name; }

        public string Name { get; private set; }

        public TransactionStatus Start() => Start(Name);

        public TransactionStatus Start(string name)
        {
            if (status != TransactionStatus.Uninitialized) throw new InvalidOperationException("The transaction has already been started.");
            if (document.openTransaction != null) throw new InvalidOperationException("Another transaction is already open in the document.");
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("A transaction needs a name.", nameof(name));
            Name = name;
            mark = document.LogMark;
            document.openTransaction = this;
            document.pendingFailures.Clear();
            return status = TransactionStatus.Started;
        }

        public TransactionStatus Commit()
        {
            if (status != TransactionStatus.Started) throw new InvalidOperationException("The transaction has not been started.");
            if (!HandleFailures()) return RollBack();
            document.openTransaction = null;
            document.ForgetTo(mark);
            return status = TransactionStatus.Committed;
        }

        public TransactionStatus RollBack()
        {
            if (status != TransactionStatus.Started) throw new InvalidOperationException("The transaction has not been started.");
            document.openTransaction = null;
            document.pendingFailures.Clear();
            document.UndoTo(mark);
            return status = TransactionStatus.RolledBack;
        }

        public TransactionStatus GetStatus() => status;
        public bool HasStarted() => status == TransactionStatus.Started;
        public FailureHandlingOptions GetFailureHandlingOptions() => failureOptions.Copy();
        public void SetFailureHandlingOptions(FailureHandlingOptions options) => failureOptions = options.Copy();

        /// <summary>Runs the preprocessor over posted failures; false when the transaction must roll back.</summary>
        private bool HandleFailures()
        {
            var failures = document.pendingFailures;
            if (failures.Count == 0) return true;
            var accessor = new FailuresAccessor(failures);
            var result = failureOptions.Preprocessor?.PreprocessFailures(accessor) ?? FailureProcessingResult.Continue;
            if (result == FailureProcessingResult.ProceedWithRollBack) return false;
            // Any non-warning failure left after the preprocessor makes Commit roll back, with no
            // failure dialog or failures processor as Revit would run. ProceedWithCommit and
            // WaitForUserInput are taken like Continue, and leftover warnings do not stop the
            // commit.
            return !failures.Any(f => f.GetSeverity() != FailureSeverity.Warning);
        }

        public void Dispose()
        {
            if (status == TransactionStatus.Started) RollBack();
        }
    }

    /// <summary>A part of the open transaction that can be rolled back on its own; it needs an open transaction.</summary>
    public class SubTransaction : IDisposable
    {
        private readonly Document document;
        private int mark;
        private TransactionStatus status = TransactionStatus.Uninitialized;

        /// <summary>
        /// This stub has no Commit, unlike Revit's SubTransaction. A started one ends only through
        /// RollBack or Dispose, and both undo its changes.
        /// </summary>
        public SubTransaction(Document document) { this.document = document ?? throw new ArgumentNullException(nameof(document)); }

        public TransactionStatus Start()
        {
            if (status != TransactionStatus.Uninitialized) throw new InvalidOperationException("The sub-transaction has already been started.");
            if (document.openTransaction == null) throw new InvalidOperationException("A sub-transaction can only be started inside an open transaction.");
            mark = document.LogMark;
            return status = TransactionStatus.Started;
        }

        public TransactionStatus RollBack()
        {
            if (status != TransactionStatus.Started) throw new InvalidOperationException("The sub-transaction has not been started.");
            document.UndoTo(mark);
            return status = TransactionStatus.RolledBack;
        }

        public void Dispose()
        {
            if (status == TransactionStatus.Started) RollBack();
        }
    }

    /// <summary>Groups transactions: RollBack undoes every transaction committed inside it, Assimilate keeps them as one.</summary>
    public class TransactionGroup : IDisposable
    {
        private readonly Document document;
        private int mark;
        private TransactionStatus status = TransactionStatus.Uninitialized;

        public TransactionGroup(Document document) { this.document = document ?? throw new ArgumentNullException(nameof(document)); }

        public string Name { get; private set; }

        public TransactionStatus Start(string name)
        {
            if (status != TransactionStatus.Uninitialized) throw new InvalidOperationException("The transaction group has already been started.");
            if (document.openTransaction != null) throw new InvalidOperationException("A transaction group cannot be started while a transaction is open.");
            Name = name;
            mark = document.LogMark;
            document.openGroups.Add(this);
            return status = TransactionStatus.Started;
        }

        /// <summary>
        /// Assimilate and Commit do the same here, whereas Revit's Assimilate merges the group's
        /// transactions into one undo record and Commit keeps them separate.
        /// </summary>
        public TransactionStatus Assimilate() => End(TransactionStatus.Committed);
        public TransactionStatus Commit() => End(TransactionStatus.Committed);

        public TransactionStatus RollBack()
        {
            End(TransactionStatus.RolledBack);
            document.UndoTo(mark);
            return status;
        }

        private TransactionStatus End(TransactionStatus to)
        {
            if (status != TransactionStatus.Started) throw new InvalidOperationException("The transaction group has not been started.");
            if (document.openTransaction != null) throw new InvalidOperationException("A transaction inside the group is still open.");
            if (document.openGroups.LastOrDefault() != this) throw new InvalidOperationException("An inner transaction group is still open.");
            document.openGroups.Remove(this);
            if (to == TransactionStatus.Committed) document.ForgetTo(mark);
            return status = to;
        }

        public TransactionStatus GetStatus() => status;
        public bool HasStarted() => status == TransactionStatus.Started;
        public void Dispose()
        {
            if (status == TransactionStatus.Started && document.openTransaction == null && document.openGroups.LastOrDefault() == this) RollBack();
        }
    }

    public enum FailureSeverity { None, Warning, Error, DocumentCorruption }
    public enum FailureProcessingResult { Continue, ProceedWithRollBack, ProceedWithCommit, WaitForUserInput }
    public enum FailureResolutionType { Invalid = -1, Default = 0, MoveElements, DeleteElements, SetValue, DetachElements, FixElements, UnlockConstraints, SkipElements, SaveDocument, ShowElements, Others = 100000 }

    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }

    public class FailureHandlingOptions
    {
        internal IFailuresPreprocessor Preprocessor;
        internal bool ClearAfterRollback;
        internal FailureHandlingOptions Copy() => (FailureHandlingOptions)MemberwiseClone();
        /// <summary>
        /// The flag is stored and copied but nothing reads it, so failures are handled the same
        /// either way, unlike Revit, where it clears the failures after a rollback.
        /// </summary>
        public FailureHandlingOptions SetClearAfterRollback(bool clearAfterRollback) { ClearAfterRollback = clearAfterRollback; return this; }
        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor preprocessor) { Preprocessor = preprocessor; return this; }
    }

    public class FailureMessageAccessor
    {
        private readonly FailureSeverity severity;
        private readonly string description;
        private readonly List<FailureResolutionType> resolutions;
        private FailureResolutionType current;

        internal FailureMessageAccessor(FailureSeverity severity, string description, IEnumerable<FailureResolutionType> resolutions)
        {
            this.severity = severity; this.description = description; this.resolutions = resolutions.ToList();
            current = this.resolutions.Count > 0 ? this.resolutions[0] : FailureResolutionType.Invalid;
        }

        public string GetDescriptionText() => description;
        public FailureSeverity GetSeverity() => severity;
        public bool HasResolutions() => resolutions.Count > 0;
        internal bool HasResolutionOfType(FailureResolutionType type) => resolutions.Contains(type);
        public FailureResolutionType GetCurrentResolutionType() => current;

        public void SetCurrentResolutionType(FailureResolutionType resolutionType)
        {
            if (!resolutions.Contains(resolutionType)) throw new ArgumentException("The failure has no resolution of type " + resolutionType + ".", nameof(resolutionType));
            current = resolutionType;
        }
    }

    /// <summary>The failures posted in a transaction, as its preprocessor sees them at commit.</summary>
    public class FailuresAccessor
    {
        private readonly List<FailureMessageAccessor> failures;
        internal FailuresAccessor(List<FailureMessageAccessor> failures) { this.failures = failures; }

        public IList<FailureMessageAccessor> GetFailureMessages() => failures.ToList();

        public void DeleteWarning(FailureMessageAccessor failure)
        {
            if (failure.GetSeverity() != FailureSeverity.Warning) throw new ArgumentException("Only warnings can be deleted.", nameof(failure));
            failures.Remove(failure);
        }

        public bool IsFailureResolutionPermitted(FailureMessageAccessor failure, FailureResolutionType resolutionType) =>
            failure.HasResolutionOfType(resolutionType == FailureResolutionType.Default && failure.HasResolutions() ? failure.GetCurrentResolutionType() : resolutionType);

        public void ResolveFailure(FailureMessageAccessor failure)
        {
            if (!failure.HasResolutionOfType(failure.GetCurrentResolutionType())) throw new InvalidOperationException("The failure has no usable resolution.");
            // Only removes the failure; the chosen resolution is not carried out. Revit applies it
            // to the model, for example by deleting or moving the elements involved.
            failures.Remove(failure);
        }
    }
}
