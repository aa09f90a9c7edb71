using Xunit;

// The engine stand-in's loop, clock and objects are process-wide: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
