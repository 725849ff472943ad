using Xunit;

// Windows Forms under Mono keeps one message loop per thread; the tests share forms and the registry.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
