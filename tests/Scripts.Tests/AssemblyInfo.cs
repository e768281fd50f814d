using Xunit;

// the scripts and the engine stand-in hold static state
[assembly: CollectionBehavior(DisableTestParallelization = true)]
