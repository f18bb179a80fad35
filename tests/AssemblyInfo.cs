// The engine stand-in is one process-wide world: test classes run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
