/*
 * Keeps the word maze as static state. GenerateMaze parses a tab-separated table into Maze, keyed
 * by word, and seeds Steps, a stack whose top is CurrentStep. MoveTo pushes a step, or pops one
 * when going back the way it came, then appends to Route and raises OnMazeStep. MazeStep.WordAt
 * maps a direction to the previous word or to one of the entry's three next words, skipping the
 * direction the step came from.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public struct MazeEntry
{
    public int Distance; 
    public string Word1;
    public string Word2;
    public string Word3;

    /// <summary>
    /// Columns are word, distance, then three neighbour words; column 0 serves as the dictionary
    /// key.
    /// </summary>
    public MazeEntry(string[] row)
    {
        Distance = int.Parse(row[1]);
        Word1 = row[2];
        Word2 = row[3];
        Word3 = row[4];
    }
}

public struct MazeStep
{
    public string thisPlace;
    public string lastPlace;
    public Direction lastDir;

    public MazeStep(string newPlace, string old, Direction dir)
    {
        thisPlace = newPlace;
        lastPlace = old;
        lastDir = dir;
    }

    public string WordAt(Direction dir)
    {
        if (dir == lastDir)
        {
            return lastPlace;
        }

        // The remaining directions, in Direction order, map to Word1, Word2 and Word3. With WEST
        // to SOUTH as 0 to 3 and lastDir WEST, NORTH shifts from 1 to 0 and gets Word1, and SOUTH
        // shifts from 3 to 2 and gets Word3.
        int ind = (int)dir;
        if (ind >= (int)lastDir)
        {
            ind -= 1;
        }

        switch (ind)
        {
            case 0:
                return MazeManager.Maze[thisPlace].Word1;

            case 1:
                return MazeManager.Maze[thisPlace].Word2;

            case 2:
                return MazeManager.Maze[thisPlace].Word3;

            default:
                Debug.LogWarning("Uh I don't know what's in that direction from here");
                return "";
        }
    }
}

public static class MazeManager
{
    public static Dictionary<string, MazeEntry> Maze { get; private set; }
    public static Stack<MazeStep> Steps;
    public static List<string> Route;
    public static string root { get; private set; }
    public static int MaxDistance { get; private set; }

    public delegate void MazeStepEvent(MazeStep step);
    private static UnityEngine.Events.UnityEvent<MazeStep> onMazeStep;
    public static UnityEngine.Events.UnityEvent<MazeStep> OnMazeStep => onMazeStep ?? (onMazeStep = new UnityEngine.Events.UnityEvent<MazeStep>());

    public static string Destination;

    public static MazeStep CurrentStep => Steps.Peek();

    public static Direction OppositeOf(Direction dir)
    {
        switch (dir)
        {
            case Direction.NONE: return Direction.NONE;
            case Direction.WEST: return Direction.EAST;
            case Direction.NORTH: return Direction.SOUTH;
            case Direction.EAST: return Direction.WEST;
            case Direction.SOUTH: return Direction.NORTH;
        }

        return Direction.NONE;
    }

    public static MazeStep MoveTo(Direction dir)
    {
        Debug.Log("MoveTo! The " + dir.ToString());
        // Going back pops instead of pushing, so the stack stays the path from the root, while
        // Route records the earlier room a second time.
        if (dir == CurrentStep.lastDir)
        {
            Debug.Log("We're moving back, actually");
            Steps.Pop();
            Route.Add(Steps.Peek().thisPlace);
            OnMazeStep.Invoke(Steps.Peek());

            return Steps.Peek();
        }

        // The new step stores the opposite direction as its way back, so stepping east makes WEST
        // lead back.
        Steps.Push(new MazeStep(CurrentStep.WordAt(dir), CurrentStep.thisPlace, OppositeOf(dir)));
        Route.Add(Steps.Peek().thisPlace);
        OnMazeStep.Invoke(Steps.Peek());
        return Steps.Peek();
    }

    public static MazeStep GenerateMaze(string tsv)
    {
        MaxDistance = 0;
        Maze = new Dictionary<string, MazeEntry>();

        // A file's closing newlines leave no empty row behind.
        string[] rows = tsv.TrimEnd('\n').Split('\n');
        // Row 0 is a header; the word in the first data row is the root.
        root = rows[1].Split('\t')[0];


        for (int i = 1; i < rows.Length; i++)
        {
            string[] values = rows[i].Split('\t');
            Debug.Log("Adding '" + values[0] + "'");
            // Duplicate words throw on Add.
            Maze.Add(values[0], new MazeEntry(values));
            // MaxDistance is the last row's distance, which is the largest only if the rows are
            // sorted by distance.
            if (i == rows.Length-1)
            {
                MaxDistance = Maze[values[0]].Distance;
            }
        }

        Route = new List<string>();
        Route.Add(root);

        Steps = new Stack<MazeStep>();
        Steps.Push(new MazeStep(root, null, Direction.NONE));

        return Steps.Peek();
    }
}
