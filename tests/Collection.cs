using Xunit;

// The engine stand-in is one program-wide state: tests run one at a time.
[CollectionDefinition("game", DisableParallelization = true)]
public class GameCollection { }
