using Xunit;

// The tests share the process's console and environment (the state folder), so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
