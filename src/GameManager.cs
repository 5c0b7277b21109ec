/*
 * Holds board state shared by pieces, nodes and TurnManager: node and piece lists, per-side
 * occupied nodes and piece counts, edge lists and tower positions. Update rebuilds the piece list
 * each frame from the configured tags, so destroyed pieces drop out. Escape either cancels a
 * pending move or toggles pausing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{

    /// <summary>
    /// True while a piece is selected and clicks go to nodes instead of pieces; PieceMovement sets
    /// it, and Nodes or Escape clears it.
    /// </summary>
    public bool moving;
    public bool isPaused = false;
    [SerializeField] private GameObject pauseMenu;

    public int pieceNumber1;
    public int pieceNumber2;
    /// <summary>
    /// Node numbers held by each side, updated on moves and captures and read by Nodes to dim
    /// blocked targets.
    /// </summary>
    public List<int> occupiedPosPlayer1;
    public List<int> occupiedPosPlayer2;

    private GameObject[] piece;
    public GameObject[] nodes;
    public List<GameObject> pieces;
    [SerializeField] private string[] tags;
    public List<int> lSide, rSide, dSide, uSide;

    // Audio
    private GameObject turnManagerGO, audioManagerGO;
    private TurnManager turnManager;
    private AudioManager audioManager;

    public List<int> towerPositions;
    /// <summary>
    /// OnMouseOver indexes this as 0/1 Knight, 2/3 Marshall, 4/5 Soldier, even for Player1 and odd
    /// for Player2.
    /// </summary>
    public Sprite[] hoverSprites;
    public GameObject[] UIsprites;


    // Start is called before the first frame update
    void Start()
    {
        turnManagerGO = GameObject.Find("TurnManager");
        turnManager = turnManagerGO.GetComponent<TurnManager>();

        audioManagerGO = GameObject.Find("AudioManager");
        audioManager = audioManagerGO.GetComponent<AudioManager>();

        // A paused game leaves timeScale at 0 and that value survives scene loads, so it is
        // restored here.
        Time.timeScale = 1;

        moving = false;
        isPaused = false;

        nodes = GameObject.FindGameObjectsWithTag("Node");
        UIsprites = GameObject.FindGameObjectsWithTag("UI");


        foreach (string x in tags)
        {
            piece = GameObject.FindGameObjectsWithTag(x);

            for(int i = 0; i < piece.Length; i++)
            {
                pieces.Add(piece[i]);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            //Cancel; allow the player to select a piece again
            if (moving)
            {
                moving = false;

                foreach (GameObject node in nodes)
                {
                    // Swapping colliders back hands clicks to piece selection, the same end state
                    // a finished move reaches in Nodes.OnMouseDown.
                    node.GetComponent<BoxCollider2D>().enabled = false;
                }

                foreach (GameObject troop in pieces)
                {
                    troop.GetComponent<BoxCollider2D>().enabled = true;
                }
            }
            else
            {
                // Pause
                if (turnManager.state != BattleState.START)
                {
                    PauseMenu();
                }
            }
        }
        RefreshPiecesCol();
    }
    public void RefreshPiecesCol()
    {
        pieces.Clear();
        foreach (string x in tags)
        {
            piece = GameObject.FindGameObjectsWithTag(x);

            for (int i = 0; i < piece.Length; i++)
            {
                pieces.Add(piece[i]);
            }
        }
    }
    public void PauseMenu()
    {
        if ((turnManager.state != BattleState.PLAYER1WON) && (turnManager.state != BattleState.PLAYER2WON))
        {
            if (isPaused == false)
            {
                pauseMenu.SetActive(true);
                // A timeScale of 0 stalls MoveTroop and the WaitForSeconds turn delays, and
                // PieceMovement refuses selection while it holds.
                Time.timeScale = 0f;
                isPaused = true;

                foreach (GameObject ui in UIsprites)
                {
                    ui.SetActive(false);
                }
            }
            else
            {
                pauseMenu.SetActive(false);
                Time.timeScale = 1f;
                isPaused = false;

                foreach (GameObject ui in UIsprites)
                {
                    ui.SetActive(true);
                }
            }
        }
    }

    public void Menu()
    {
        SceneManager.LoadScene("MainMenu");
    }
}
