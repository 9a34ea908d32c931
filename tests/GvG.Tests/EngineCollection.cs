// The xunit collection that runs the tests one at a time (the engine and the store are one per process).
using Xunit;

[CollectionDefinition("engine", DisableParallelization = true)]
public class EngineCollection { }
