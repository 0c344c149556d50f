using Xunit;

// The connector keeps its settings and its SharePoint client in process-wide singletons.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
