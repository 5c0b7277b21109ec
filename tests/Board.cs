using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is one process-wide engine, as Unity is: tests take turns with it.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the example's scenes with the host's own commands and reads the board back.
/// </summary>
public static class Board
{
    /// <summary>
    /// Launches at the main menu; with play, also opens the Game scene and waits out the countdown.
    /// </summary>
    public static void Start(bool play = true)
    {
        Engine.quit = false;
        Host.Start();
        if (play)
        {
            Run("play", "wait 3.5");
        }
    }

    /// <summary>
    /// Runs the commands as typed and returns what they printed.
    /// </summary>
    public static string Run(params string[] commands)
    {
        StringWriter output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try
        {
            foreach (string command in commands)
            {
                Host.Run(command);
            }
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    public static int Count(string output, string line)
    {
        return output.Split('\n').Count(l => l.Trim() == line);
    }

    public static PieceMovement PieceAt(int node)
    {
        return GameObject.FindGameObjectsWithTag("Player1").Concat(GameObject.FindGameObjectsWithTag("Player2"))
            .Select(p => p.GetComponent<PieceMovement>())
            .SingleOrDefault(p => p.transform.position.x == node % 7 && p.transform.position.y == node / 7);
    }

    /// <summary>
    /// The squares that are not dimmed.
    /// </summary>
    public static int[] Bright()
    {
        return Enumerable.Range(0, 49).Where(n => Scenes.nodes[n].color.a == 1).ToArray();
    }

    /// <summary>
    /// Sets a piece down on another square, as if it had got there in play.
    /// </summary>
    public static void Place(int from, int to)
    {
        PieceMovement piece = PieceAt(from);
        var occupied = piece.tag == "Player1" ? Scenes.gameManager.occupiedPosPlayer1 : Scenes.gameManager.occupiedPosPlayer2;
        occupied.Remove(from);
        occupied.Add(to);
        piece.curNode = to;
        piece.transform.position = new Vector3(to % 7, to / 7, 0);
    }
}
