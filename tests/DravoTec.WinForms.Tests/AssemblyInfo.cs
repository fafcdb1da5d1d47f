using Xunit;

// libgdiplus under Mono is not safe to use from several threads at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
