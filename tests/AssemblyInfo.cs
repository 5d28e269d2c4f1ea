// Tests share static state (the service injector, configs, the engine stand-in), so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
