/*
 * Board squares that mark where the selected piece may go and perform the move when clicked. While
 * GameManager.moving is set, Update dims to alpha 0.55 each node that is not a legal target for
 * pieceToMove, and OnMouseDown treats every node not at that alpha as legal. A legal click updates
 * the occupied lists, starts the piece's movement, returns clicks to pieces and starts the other
 * side's turn.
 */
using UnityEngine;

public class Nodes : MonoBehaviour
{
    private GameObject gameManagerGO;
    GameManager gameManager;

    private GameObject turnManagerGO;
    private TurnManager turnManager;

    public int nodeNumber;

    /// <summary>
    /// Static, so every node sees the same selection; PieceMovement.OnMouseDown sets it and a
    /// completed move clears it.
    /// </summary>
    public static GameObject pieceToMove;

    // Audio
    private GameObject audioManagerGO;
    private AudioManager audioManager;

    // Start is called before the first frame update
    void Start()
    {
        gameManagerGO = GameObject.Find("GameManager");
        gameManager = gameManagerGO.GetComponent<GameManager>();

        turnManagerGO = GameObject.Find("TurnManager");
        turnManager = turnManagerGO.GetComponent<TurnManager>();

        audioManagerGO = GameObject.Find("AudioManager");
        audioManager = audioManagerGO.GetComponent<AudioManager>();

    }

    // Update is called once per frame
    void Update()
    {
        // Nothing in this branch restores alpha 1, so nodes keep the full alpha from non-moving
        // frames and each rule below can only dim.
        if (gameManager.moving)
        {
            PieceMovement pm = pieceToMove.GetComponent<PieceMovement>();

            
            // Any tower position currently held by a piece of either side is blocked as a target.
            foreach (int x in gameManager.towerPositions)
            {
                if (gameManager.occupiedPosPlayer1.Contains(x))
                {
                    if (x == nodeNumber)
                    {
                        ChangeAlpha(0.55f);
                    }
                }
                else if (gameManager.occupiedPosPlayer2.Contains(x))
                {
                    if (x == nodeNumber)
                    {
                        ChangeAlpha(0.55f);
                    }
                }
            }

            // possiblePositions was just rebuilt by the piece's click; numbers that no node
            // carries simply match nothing.
            if (pm.possiblePositions.Contains(nodeNumber))
            {
                if (nodeNumber == 25)
                {
                    ChangeAlpha(0.55f);
                }

                // Own-side occupied nodes are blocked; enemy-held ones stay bright, and moving
                // there lets the trigger in PieceMovement capture the enemy.
                if (turnManager.state == BattleState.PLAYER1)
                {
                    if (gameManager.occupiedPosPlayer1.Contains(nodeNumber))
                    {
                        ChangeAlpha(0.55f);
                    }

                }
                else if(turnManager.state == BattleState.PLAYER2)
                {
                    if (gameManager.occupiedPosPlayer2.Contains(nodeNumber))
                    {
                        ChangeAlpha(0.55f);
                    }
                }
            }
            else
            {
                ChangeAlpha(0.55f);
            }
        }
        else
        {
            ChangeAlpha(1f);
        }
    }

    void OnMouseDown()
    {
        if (gameManager.moving)
        {
            PieceMovement pm = pieceToMove.GetComponent<PieceMovement>();

            // Legality is read back from the colour Update set, not recomputed.
            if (gameObject.transform.GetComponent<SpriteRenderer>().color != new Color(1, 1, 1, 0.55f))
            {

                Debug.Log("Moving");

                audioManager.Play("MovePiece");

                if (pieceToMove.tag == "Player1")
                {
                    // Old node out, new node in, so each piece keeps one entry in its side's list.
                    gameManager.occupiedPosPlayer1.Remove(pm.curNode);
                    gameManager.occupiedPosPlayer1.Add(nodeNumber);
                }
                else if(pieceToMove.tag == "Player2")
                {
                    gameManager.occupiedPosPlayer2.Remove(pm.curNode);
                    gameManager.occupiedPosPlayer2.Add(nodeNumber);
                }

                // The coroutine runs on this node and only slides the sprite over later frames;
                // curNode, moving and the turn change right away, before the piece arrives.
                StartCoroutine(pm.MoveTroop(gameObject.transform));
                pm.curNode = nodeNumber;
                gameManager.moving = false;

                pieceToMove = null;

                foreach (GameObject node in gameManager.nodes)
                {
                    node.GetComponent<BoxCollider2D>().enabled = false;
                }

                foreach (GameObject troop in gameManager.pieces)
                {
                    troop.GetComponent<BoxCollider2D>().enabled = true;
                }

                // Player2 or Player1 first advance tower counts for the side that just moved, then
                // switch state before their first yield.
                if (turnManager.state == BattleState.PLAYER1)
                {
                    StartCoroutine(turnManager.Player2());
                }
                else if(turnManager.state == BattleState.PLAYER2)
                {
                    StartCoroutine(turnManager.Player1());
                }
            }
            else
            {
                Debug.LogError("Cannot Move There!");
                audioManager.Play("CannotMove");
            }
        }
        
    }

    public void ChangeAlpha(float alpha)
    {
        GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, alpha);
    }
}
