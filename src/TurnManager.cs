/*
 * Runs the turn sequence: START during a 3.5 s intro, then alternating PLAYER1 and PLAYER2, ending
 * in PLAYER1WON or PLAYER2WON. Nodes starts Player1 or Player2 as a coroutine after each move;
 * each first updates tower counts for the side that just moved, then switches state. Update
 * watches piece counts for a winner.
 */
using UnityEngine.UI;
using System.Collections;
using UnityEngine;

/// <summary>
/// START blocks pausing and the piece-count win checks; both WON states block pausing.
/// </summary>
public enum BattleState { START, PLAYER1, PLAYER2, PLAYER1WON, PLAYER2WON }

public class TurnManager : MonoBehaviour
{
    public BattleState state;

    private GameObject gameManagerGO, audioManagerGO;
    GameManager gameManager;
    private AudioManager audioManager;

    [SerializeField] private GameObject player1Panel, player2Panel;
    [SerializeField] GameObject[] turn;
    [SerializeField] private Text turnText;

    /// <summary>
    /// Keeps Update from declaring a winner again on later frames.
    /// </summary>
    bool won;

    public Sprite[] towerSprites;

    // Start is called before the first frame update
    void Start()
    {
        gameManagerGO = GameObject.Find("GameManager");
        gameManager = gameManagerGO.GetComponent<GameManager>();

        audioManagerGO = GameObject.Find("AudioManager");
        audioManager = audioManagerGO.GetComponent<AudioManager>();

        won = false;

        foreach(GameObject x in turn)
        {
            x.SetActive(false);
        }

        StartCoroutine(StartGame());
    }

    // Update is called once per frame
    void Update()
    {
        // If both counts reach zero in the same frame, Player2Win runs first and sets won, so the
        // second check is skipped.
        if((gameManager.pieceNumber1 <= 0) &&(state != BattleState.START)  && (won == false))
        {
            Player2Win();
        }

        if (gameManager.pieceNumber2 <= 0 && (state != BattleState.START) && (won == false))
        {
            Player1Win();
        }
    }

    IEnumerator StartGame()
    {
        state = BattleState.START;

        yield return new WaitForSeconds(3.5f);

        audioManager.Play("Start");
        
        foreach(GameObject x in turn)
        {
            x.SetActive(true);
        }

        // The first turn starts through Player1 like any other, so Player2 pieces already on tower
        // positions gain a count here.
        StartCoroutine(Player1());
    }

    public IEnumerator Player1()
    {
        foreach (GameObject x in gameManager.pieces)
        {
            // Every object in pieces must carry PieceMovement or this loop throws. A Player2 piece
            // on a tower position gains one count each time this runs; off the tower positions it
            // resets to 0 and its tower object hides. Counts 1 to 3 select towerSprites[0] to [2];
            // a piece staying put through four calls reaches 4 and PieceMovement.Update removes
            // it.
            if (gameManager.towerPositions.Contains(x.GetComponent<PieceMovement>().curNode) && x.tag == "Player2")
            {
                
                var pm = x.GetComponent<PieceMovement>();
                pm.tower++;
                pm.towerObject.SetActive(true);

                if (pm.tower == 3)
                {
                    pm.towerObject.GetComponent<SpriteRenderer>().sprite = towerSprites[2];
                }
                else if (pm.tower == 2)
                {
                    pm.towerObject.GetComponent<SpriteRenderer>().sprite = towerSprites[1];
                }
                else if (pm.tower == 1)
                {
                    pm.towerObject.GetComponent<SpriteRenderer>().sprite = towerSprites[0];
                }
            }
            else if (!gameManager.towerPositions.Contains(x.GetComponent<PieceMovement>().curNode) && x.tag == "Player2")
            {
                var pm = x.GetComponent<PieceMovement>();
                pm.tower = 0;
                pm.towerObject.SetActive(false);
            }
        }

        // State changes before the first yield, so Nodes sees the new turn as soon as
        // StartCoroutine returns.
        state = BattleState.PLAYER1;

        //Change Text when Start is over
        turnText.text = "Player α's Turn";

        yield return new WaitForSeconds(1f);
    }

    /// <summary>
    /// Same as Player1 with the sides swapped: counts go to Player1 pieces and the state becomes
    /// PLAYER2.
    /// </summary>
    public IEnumerator Player2()
    {
        foreach (GameObject x in gameManager.pieces)
        {
            if (gameManager.towerPositions.Contains(x.GetComponent<PieceMovement>().curNode) && x.tag == "Player1")
            {
                var pm = x.GetComponent<PieceMovement>();
                pm.tower++;
                pm.towerObject.SetActive(true);

                if (pm.tower == 3)
                {
                    pm.towerObject.GetComponent<SpriteRenderer>().sprite = towerSprites[2];
                }
                else if (pm.tower == 2)
                {
                    pm.towerObject.GetComponent<SpriteRenderer>().sprite = towerSprites[1];
                }
                else if (pm.tower == 1)
                {
                    pm.towerObject.GetComponent<SpriteRenderer>().sprite = towerSprites[0];
                }
            }
            else if (!gameManager.towerPositions.Contains(x.GetComponent<PieceMovement>().curNode) && x.tag == "Player1")
            {
                var pm = x.GetComponent<PieceMovement>();
                pm.tower = 0;
                pm.towerObject.SetActive(false);
            }
        }

        state = BattleState.PLAYER2;

        //Change Text when Start is over
        turnText.text = "Player Ω's Turn";


        yield return new WaitForSeconds(1f);
    }

    /// <summary>
    /// Also called when a Marshall is captured or removed on a tower; GameManager.PauseMenu refuses
    /// after a win, so the hidden UI stays hidden.
    /// </summary>
    public void Player1Win()
    {
        won = true;
        audioManager.Play("Win");
        state = BattleState.PLAYER1WON;
        player1Panel.SetActive(true);

        foreach(GameObject ui in gameManager.UIsprites)
        {
            ui.SetActive(false);
        }
    }

    public void Player2Win()
    {
        won = true;
        audioManager.Play("Win");
        state = BattleState.PLAYER2WON;
        player2Panel.SetActive(true);

        foreach (GameObject ui in gameManager.UIsprites)
        {
            ui.SetActive(false);
        }
    }
}
