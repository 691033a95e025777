using Xunit;

// The game keeps static state (events, singletons, flags), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
