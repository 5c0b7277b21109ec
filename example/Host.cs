/*
 * Runs the game as a text console. Main prints the help and the board legend, starts at MainMenu,
 * and then, for each typed line, runs the command and prints the screen. It stops when input ends
 * or when Application.Quit sets Engine.quit. Start registers the scene builders, asks for MainMenu
 * and steps one frame, at whose end the scene is built. Run turns a command into a pointer
 * position, a click flag, a key press, a wait or the wired action of a button on screen, then
 * steps half a second so Start, Update, coroutines and slides can answer, and Screen reads the
 * board back from the objects and the static references in Scenes.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Does the host's part: shows MainMenu first, runs the frames, turns typed commands into clicks,
/// pointer moves, key presses and button presses, and prints the screen.
/// </summary>
public static class Host
{
    public const string Help = "commands: click N, hover N (N = square 0-48, 0 at bottom left), esc, wait S, or a button on screen";
    /// <summary>
    /// Used only to tell a known button that is hidden right now apart from an unknown command, in
    /// the error message.
    /// </summary>
    private static readonly string[] buttonNames = { "play", "quit", "resume", "menu" };

    public static void Main()
    {
        Console.OutputEncoding = Encoding.UTF8;
        Console.WriteLine(Help);
        Console.WriteLine("board: αS = α soldier (K knight, M marshal), * = hover sprite, 1-3 = tower counter, [ ] = dim, ## = tower square");
        Start();
        Console.WriteLine(Screen());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Run(line);
            // Checked before printing, so nothing is drawn once the game has quit.
            if (Engine.quit)
            {
                return;
            }
            Console.WriteLine(Screen());
        }
    }

    /// <summary>
    /// Loads the first scene, as the engine does at launch.
    /// </summary>
    public static void Start()
    {
        Scenes.Register();
        SceneManager.LoadScene("MainMenu");
        // Frames(0) still runs one frame, and the load requested just above happens at the end of
        // that frame.
        Frames(0);
    }

    /// <summary>
    /// Carries out one typed command, then runs half a second of frames.
    /// </summary>
    public static void Run(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string command = words.Length > 0 ? words[0] : "";
        string argument = words.Length == 2 ? words[1] : null;
        // An argument exists only when there are exactly two words. int.TryParse of null is false,
        // so a bare "click" or "click 49" falls through to the unknown-command message.
        bool square = int.TryParse(argument, out int n) && n >= 0 && n < 49;
        bool seconds = float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float s) && s >= 0;
        // With no match this is the default tuple, whose press is null, and the button branch
        // below checks exactly that.
        var button = Scenes.buttons.FirstOrDefault(b => b.name == command && b.holder.activeSelf);
        if ((command == "click" || command == "hover") && square)
        {
            // Square 23 puts the pointer at column 2, row 3, the centre of that node. Hover only
            // moves the pointer, and the next frame's mouse pass sends the messages.
            Engine.pointer = new Vector2(n % 7, n / 7);
            if (command == "click")
            {
                Engine.Click();
            }
        }
        else if (command == "esc" && words.Length == 1)
        {
            Engine.PressKey(KeyCode.Escape);
        }
        else if (command == "wait" && seconds)
        {
            Frames(s);
        }
        else if (button.press != null && words.Length == 1)
        {
            button.press();
        }
        else
        {
            // A rejected command returns before stepping, so no time passes.
            Console.WriteLine(buttonNames.Contains(command) ? "no button '" + command + "' on screen" : "unknown command '" + line + "'; " + Help);
            return;
        }
        Frames(0.5f);
    }

    /// <summary>
    /// Runs the frames of that many seconds, at 60 a second.
    /// </summary>
    public static void Frames(float seconds)
    {
        // Rounds to whole frames with at least one: wait 3.5 gives 210 frames and 0 gives 1. The
        // loop stops early once quit is set.
        for (int i = 0; i < Math.Max(1, Math.Round(seconds * 60)) && !Engine.quit; i++)
        {
            Engine.Step(1 / 60f);
        }
    }

    /// <summary>
    /// Lists row 6 first so that square 0 lands bottom left. Each cell shows a piece, the tower
    /// mark or dots, in brackets when its node is dimmed.
    /// </summary>
    public static string Screen()
    {
        StringBuilder screen = new StringBuilder("== " + Engine.sceneName + " ==");
        if (Engine.sceneName == "Game")
        {
            GameManager gm = Scenes.gameManager;
            // The turn text shows only while the turn UI that holds it is up.
            screen.Append("  " + (Scenes.turnUI.activeSelf ? Scenes.turnText.text : "") + "  α " + gm.pieceNumber1 + " pieces, Ω " + gm.pieceNumber2 + " pieces  up:");
            foreach (var (panel, label) in new[] { (Scenes.pauseMenu, "pause"), (Scenes.player1Panel, "α wins"), (Scenes.player2Panel, "Ω wins"), (Scenes.turnUI, "turn UI") })
            {
                screen.Append(panel.activeSelf ? " [" + label + "]" : "");
            }
            screen.AppendLine();
            PieceMovement[] pieces = GameObject.FindGameObjectsWithTag("Player1").Concat(GameObject.FindGameObjectsWithTag("Player2"))
                .Select(p => p.GetComponent<PieceMovement>()).ToArray();
            for (int row = 6; row >= 0; row--)
            {
                screen.Append((row * 7).ToString().PadLeft(2) + " |");
                for (int n = row * 7; n < row * 7 + 7; n++)
                {
                    // Positions are rounded, so a piece that is mid-slide shows on its nearest
                    // square.
                    PieceMovement piece = pieces.FirstOrDefault(p => Math.Round(p.transform.position.x) == n % 7 && Math.Round(p.transform.position.y) == n / 7);
                    string cell = gm.towerPositions.Contains(n) ? "## " : ".. ";
                    if (piece != null)
                    {
                        // The hover sprite wins over the tower counter. The cell takes the first
                        // two characters of the name, so αSoldier shows as αS.
                        string mark = piece.GetComponent<SpriteRenderer>().sprite.name.EndsWith(" hover") ? "*" : piece.towerObject.activeSelf ? piece.tower.ToString() : " ";
                        cell = piece.gameObject.name.Substring(0, 2) + mark;
                    }
                    screen.Append(Scenes.nodes[n].color.a < 1 ? "[" + cell + "]" : " " + cell + " ");
                }
                screen.AppendLine();
            }
        }
        // In Game the board already ends with a newline, while other scenes need one after the
        // header.
        screen.Append(Engine.sceneName == "Game" ? "buttons:" : "\nbuttons:");
        foreach (var button in Scenes.buttons.Where(b => b.holder.activeSelf))
        {
            screen.Append(" " + button.name);
        }
        return screen.ToString();
    }
}
