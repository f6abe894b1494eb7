using Example;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Base of the game tests: each starts from a fresh engine and game state in scene 1.</summary>
public abstract class GameTest
{
    protected GameTest()
    {
        Host.StartGame();
    }
}
