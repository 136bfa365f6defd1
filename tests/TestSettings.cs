using Xunit;

// The tests share Windows Forms and socket state under Mono: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
