using Xunit;

// The jobs share the machine's \SAU folders, the card area and the server ports: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
