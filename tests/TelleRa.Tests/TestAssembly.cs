using Xunit;

// WinForms under Mono is not safe across threads: the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
