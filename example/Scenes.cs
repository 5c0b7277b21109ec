using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part of the MainMenu and Game scenes: builds in code the objects that the scene files
/// hold in Unity, with the values the inspector gives them. Art is blank named placeholders.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Buttons by name, each with the object that shows it and what the scene wires it to.
    /// </summary>
    public static readonly List<(string name, GameObject holder, Action press)> buttons = new List<(string, GameObject, Action)>();
    public static GameObject pauseMenu, player1Panel, player2Panel, turnUI;
    public static Text turnText;
    public static GameManager gameManager;
    public static SpriteRenderer[] nodes;

    private static readonly string[] pieceNames = { "Knight", "Soldier", "Soldier", "Marshall", "Soldier", "Soldier", "Knight" };

    public static void Register()
    {
        Engine.RegisterScene("MainMenu", BuildMainMenu);
        Engine.RegisterScene("Game", BuildGame);
    }

    private static void BuildMainMenu()
    {
        buttons.Clear();
        MainMenu mainMenu = new GameObject("MainMenu").AddComponent<MainMenu>();
        buttons.Add(("play", mainMenu.gameObject, mainMenu.PlayGame));
        buttons.Add(("quit", mainMenu.gameObject, mainMenu.QuitGame));
    }

    private static void BuildGame()
    {
        buttons.Clear();
        gameManager = new GameObject("GameManager").AddComponent<GameManager>();
        TurnManager turnManager = new GameObject("TurnManager").AddComponent<TurnManager>();
        AudioManager audioManager = new GameObject("AudioManager").AddComponent<AudioManager>();

        audioManager.sounds = new[] { "Start", "Select", "CannotSelect", "MovePiece", "CannotMove", "Capture", "Win" }
            .Select(s => new Sound { name = s, clip = new AudioClip { name = s }, volume = 1, pitch = 1 }).ToArray();

        // Node n stands at column n % 7 and row n / 7, row 0 at the bottom.
        nodes = new SpriteRenderer[49];
        for (int n = 0; n < 49; n++)
        {
            GameObject node = new GameObject("Node " + n) { tag = "Node" };
            node.transform.position = new Vector3(n % 7, n / 7, 0);
            node.AddComponent<Nodes>().nodeNumber = n;
            nodes[n] = node.AddComponent<SpriteRenderer>();
            node.AddComponent<BoxCollider2D>().enabled = false;
        }

        gameManager.pieceNumber1 = gameManager.pieceNumber2 = 7;
        gameManager.occupiedPosPlayer1 = Enumerable.Range(0, 7).ToList();
        gameManager.occupiedPosPlayer2 = Enumerable.Range(42, 7).ToList();
        gameManager.pieces = new List<GameObject>();
        gameManager.lSide = Enumerable.Range(0, 7).Select(r => r * 7).ToList();
        gameManager.rSide = Enumerable.Range(0, 7).Select(r => r * 7 + 6).ToList();
        gameManager.dSide = Enumerable.Range(0, 7).ToList();
        gameManager.uSide = Enumerable.Range(42, 7).ToList();
        gameManager.towerPositions = new List<int> { 22, 26 };
        // Paired with PieceMovement.OnMouseOver: knight, marshal and soldier, each for α then Ω.
        gameManager.hoverSprites = new[] { "αKnight", "ΩKnight", "αMarshall", "ΩMarshall", "αSoldier", "ΩSoldier" }
            .Select(s => new Sprite { name = s + " hover" }).ToArray();
        Set(gameManager, "tags", new[] { "Player1", "Player2" });

        for (int c = 0; c < 7; c++)
        {
            AddPiece("Player1", "α", pieceNames[c], c);
            AddPiece("Player2", "Ω", pieceNames[c], 42 + c);
        }

        pauseMenu = Panel("PauseMenu");
        buttons.Add(("resume", pauseMenu, gameManager.PauseMenu));
        Set(gameManager, "pauseMenu", pauseMenu);

        turnUI = new GameObject("Turn") { tag = "UI" };
        turnText = turnUI.AddComponent<Text>();
        player1Panel = Panel("Player1Panel");
        player2Panel = Panel("Player2Panel");
        Set(turnManager, "turn", new[] { turnUI });
        Set(turnManager, "turnText", turnText);
        Set(turnManager, "player1Panel", player1Panel);
        Set(turnManager, "player2Panel", player2Panel);
        turnManager.towerSprites = new[] { new Sprite { name = "Tower1" }, new Sprite { name = "Tower2" }, new Sprite { name = "Tower3" } };
    }

    private static void AddPiece(string tag, string side, string pieceName, int node)
    {
        GameObject piece = new GameObject(side + pieceName) { tag = tag };
        piece.transform.position = new Vector3(node % 7, node / 7, 0);
        Sprite sprite = new Sprite { name = piece.name };
        piece.AddComponent<SpriteRenderer>().sprite = sprite;
        // Half a square wide, so that a diagonal slide touches no neighbour.
        piece.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);

        GameObject tower = new GameObject("Tower");
        tower.AddComponent<SpriteRenderer>();
        tower.SetActive(false);

        PieceMovement pieceMovement = piece.AddComponent<PieceMovement>();
        pieceMovement.curNode = node;
        pieceMovement.possiblePositions = new List<int>();
        pieceMovement.towerObject = tower;
        Set(pieceMovement, "pieceName", pieceName);
        Set(pieceMovement, "defaultSprite", sprite);
    }

    /// <summary>
    /// An inactive panel with the menu button on it.
    /// </summary>
    private static GameObject Panel(string name)
    {
        GameObject panel = new GameObject(name);
        panel.SetActive(false);
        buttons.Add(("menu", panel, gameManager.Menu));
        return panel;
    }

    /// <summary>
    /// Sets a private [SerializeField] field, as the inspector does.
    /// </summary>
    private static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
