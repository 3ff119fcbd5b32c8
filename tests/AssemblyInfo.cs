// The game keeps its state in singletons and one player loop: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
