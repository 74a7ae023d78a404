/*
 * These tests load stage files from the data folder beside the test build through
 * MazeManager.GenerateMaze, then check the static MazeManager state that the load leaves: root,
 * Maze, MaxDistance, Route and Steps. MoveTo is checked both going forward and going back along
 * the way it came, and OppositeOf is checked on its own. Since the state is static, parallel test
 * runs are switched off for the assembly.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

// The engine stand-in and MazeManager are static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MazeTests
{
    /// <summary>
    /// The ending is appended to the file text, so a test can check how a trailing newline is
    /// handled.
    /// </summary>
    private static MazeStep Load(string stage, string ending = "") =>
        MazeManager.GenerateMaze(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", stage + ".tsv")) + ending);

    [Fact]
    public void LoadingAStageGivesTheStartWordItsWaysAndTheDeepestDistance()
    {
        MazeStep start = Load("weather");

        Assert.Equal("weather", MazeManager.root);
        Assert.Equal("weather", start.thisPlace);
        Assert.Equal(2, MazeManager.MaxDistance);
        // Thirteen rooms fits a start with three ways, each leading on to three more: 1 + 3 + 9.
        Assert.Equal(13, MazeManager.Maze.Count);
        // An empty string marks a direction with no way.
        Assert.Equal(new[] { "rain", "fashion", "travel", "" },
            new[] { start.WordAt(Direction.WEST), start.WordAt(Direction.NORTH), start.WordAt(Direction.EAST), start.WordAt(Direction.SOUTH) });
        Assert.Equal(new[] { "weather" }, MazeManager.Route);

        // A file saved with a closing newline loads the same maze.
        Load("weather", "\n");
        Assert.Equal(2, MazeManager.MaxDistance);
        Assert.Equal(13, MazeManager.Maze.Count);
    }

    [Fact]
    public void MovingOutAndBackReturnsToTheEarlierRoomAndTheRouteKeepsEveryPlace()
    {
        Load("weather");

        MazeStep fashion = MazeManager.MoveTo(Direction.NORTH);
        // The way back takes south; the other ways give the three onward words in order.
        Assert.Equal(Direction.SOUTH, fashion.lastDir);
        Assert.Equal(new[] { "shoes", "lingerie", "hats", "weather" },
            new[] { fashion.WordAt(Direction.WEST), fashion.WordAt(Direction.NORTH), fashion.WordAt(Direction.EAST), fashion.WordAt(Direction.SOUTH) });

        MazeStep back = MazeManager.MoveTo(Direction.SOUTH);
        Assert.Equal("weather", back.thisPlace);
        Assert.Equal(Direction.NONE, back.lastDir);
        // Going back along lastDir returns to the earlier step rather than adding one, so only the
        // start remains in Steps and its lastDir is NONE.
        Assert.Single(MazeManager.Steps);

        MazeManager.MoveTo(Direction.WEST);
        MazeStep umbrellas = MazeManager.MoveTo(Direction.WEST);
        Assert.Equal(2, MazeManager.Maze[umbrellas.thisPlace].Distance);
        // UMBRELLAS has no word to the north; its east word, RAIN, is the way back.
        Assert.Equal("", umbrellas.WordAt(Direction.NORTH));
        Assert.Equal("rain", umbrellas.WordAt(Direction.EAST));
        // Route records every place entered, the return to WEATHER included, whereas Steps drops a
        // step on the way back.
        Assert.Equal(new[] { "weather", "fashion", "weather", "rain", "umbrellas" }, MazeManager.Route);
    }

    [Fact]
    public void OppositeOfTurnsEachWayAround()
    {
        // NONE is its own opposite.
        Assert.Equal(new[] { Direction.EAST, Direction.SOUTH, Direction.WEST, Direction.NORTH, Direction.NONE },
            new[] { Direction.WEST, Direction.NORTH, Direction.EAST, Direction.SOUTH, Direction.NONE }.Select(MazeManager.OppositeOf));
    }
}
