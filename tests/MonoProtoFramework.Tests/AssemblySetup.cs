using Xunit;

// The framework keeps its state in statics (paths, the game instance), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
