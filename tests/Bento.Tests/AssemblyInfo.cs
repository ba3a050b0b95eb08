using Xunit;

// The add-in keeps static state (BentoExtApp.RevitState, the command queue, shown dialogs),
// so its tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
