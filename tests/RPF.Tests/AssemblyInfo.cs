using Xunit;

// WinForms under Mono is not thread-safe: the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
