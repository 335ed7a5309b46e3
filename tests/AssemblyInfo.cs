using Xunit;

// The stand-ins keep one state per process (the simulated cards, the registry, the scheduled
// tasks), so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
