using Xunit;

// The stand-in serves one device, and the program blocks pool threads while it connects (as it
// does on a device link), so tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
