/*
 * Drives one game piece: click selection, hover sprites, legal-move lists, the movement animation,
 * captures and removal after too long on a tower node. Clicking a piece of the side to move fills
 * possiblePositions from pieceName and curNode, stores the piece in Nodes.pieceToMove, sets
 * GameManager.moving and moves click focus from pieces to nodes; Nodes then reads the list and
 * starts MoveTroop. The turn has already switched while the piece travels, so a capture removes
 * touched pieces of the side now to move. TurnManager raises tower each turn, and Update removes
 * the piece once it reaches 4.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PieceMovement : MonoBehaviour
{
    private GameObject gameManagerGO, turnManagerGO, audioManagerGO;
    GameManager gameManager;
    TurnManager turnManager;
    private AudioManager audioManager;

    /// <summary>
    /// Node number the piece stands on; Nodes sets it to the destination as soon as a move starts.
    /// </summary>
    public int curNode;
    [SerializeField] private string pieceName;

    /// <summary>
    /// Recomputed on every click; each node tests its own nodeNumber against it to decide whether
    /// it stays bright.
    /// </summary>
    public List<int> possiblePositions;

    /// <summary>
    /// Count of consecutive turn changes spent on a tower position, raised and reset by
    /// TurnManager; 4 removes the piece.
    /// </summary>
    public int tower;
    public GameObject towerObject;

    [SerializeField] private Sprite defaultSprite;


    /// <summary>
    /// Soldier direction flag that persists between clicks and changes only on a uSide or dSide
    /// node; Start clears any inspector value.
    /// </summary>
    [SerializeField] private bool invert;

    // Start is called before the first frame update
    void Start()
    {
        gameManagerGO = GameObject.Find("GameManager");
        gameManager = gameManagerGO.GetComponent<GameManager>();

        turnManagerGO = GameObject.Find("TurnManager");
        turnManager = turnManagerGO.GetComponent<TurnManager>();

        audioManagerGO = GameObject.Find("AudioManager");
        audioManager = audioManagerGO.GetComponent<AudioManager>();

        invert = false;
    }

    // Update is called once per frame
    void Update()
    {
        // Destroy takes effect at frame end, so this branch runs in one Update only; a Marshall
        // lost this way gives the other side the win.
        if (tower == 4)
        {
            audioManager.Play("Capture");
            if (transform.tag == "Player1")
            {
                if (pieceName == "Marshall")
                {
                    turnManager.Player2Win();
                }

                // This path keeps the count and occupied list in step itself, as OnTriggerEnter2D
                // does for captures.
                gameManager.pieceNumber1--;
                gameManager.occupiedPosPlayer1.Remove(curNode);
            }
            else if (transform.tag == "Player2")
            {
                if (pieceName == "Marshall")
                {
                    turnManager.Player1Win();
                }

                gameManager.pieceNumber2--;
                gameManager.occupiedPosPlayer2.Remove(curNode);
            }

            Destroy(gameObject);
        }
        // Escape cancels a pending move in GameManager, and every piece drops its hover sprite
        // along with it.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            transform.GetComponent<SpriteRenderer>().sprite = defaultSprite;
        }
    }

    void OnMouseDown()
    {
        // Selection is refused while paused, which sets timeScale to 0.
        if (Time.timeScale != 0)
        {
            // The list is rebuilt before the turn check, so even a refused click on an enemy piece
            // recomputes that piece's list.
            ChoosePieceType(pieceName);

            if (turnManager.state == BattleState.PLAYER1)
            {
                if (transform.tag == "Player1")
                {
                    audioManager.Play("Select");

                    gameManager.moving = true;

                    Nodes.pieceToMove = gameObject;

                    // Enabling every node collider and disabling every piece collider routes the
                    // next click to a destination; Escape or a completed move reverses this.
                    foreach (GameObject node in gameManager.nodes)
                    {
                        node.GetComponent<BoxCollider2D>().enabled = true;
                    }

                    foreach (GameObject troop in gameManager.pieces)
                    {
                        troop.GetComponent<BoxCollider2D>().enabled = false;
                    }
                }
                else
                {
                    audioManager.Play("CannotSelect");
                    Debug.LogError("NONO!");
                }
            }
            else if (turnManager.state == BattleState.PLAYER2)
            {
                if (transform.tag == "Player2")
                {
                    audioManager.Play("Select");
                    gameManager.moving = true;

                    Nodes.pieceToMove = gameObject;

                    foreach (GameObject node in gameManager.nodes)
                    {
                        node.GetComponent<BoxCollider2D>().enabled = true;
                    }

                    foreach (GameObject troop in gameManager.pieces)
                    {
                        troop.GetComponent<BoxCollider2D>().enabled = false;
                    }
                }
                else
                {
                    audioManager.Play("CannotSelect");
                    Debug.LogError("NONO!");
                }
            }
        }

    }

    /// <summary>
    /// Called every frame the cursor is over this collider, so the sprite follows the pause state
    /// while hovered. Only pieces of the side to move get a hover sprite; while paused they return
    /// to defaultSprite.
    /// </summary>
    private void OnMouseOver()
    {
        if (gameManager.isPaused == false)
        {
            SpriteRenderer pieceHolder = GetComponent<SpriteRenderer>();

            if (turnManager.state == BattleState.PLAYER1)
            {
                if (transform.tag == "Player1")
                {
                    switch (pieceName)
                    {
                        case "Soldier":
                            pieceHolder.sprite = gameManager.hoverSprites[4];
                            break;
                        case "Knight":
                            pieceHolder.sprite = gameManager.hoverSprites[0];
                            break;
                        case "Marshall":
                            pieceHolder.sprite = gameManager.hoverSprites[2];
                            break;
                        default:
                            break;

                    }
                }
            }
            else if (turnManager.state == BattleState.PLAYER2)
            {
                if (transform.tag == "Player2")
                {
                    switch (pieceName)
                    {
                        case "Soldier":
                            pieceHolder.sprite = gameManager.hoverSprites[5];
                            break;
                        case "Knight":
                            pieceHolder.sprite = gameManager.hoverSprites[1];
                            break;
                        case "Marshall":
                            pieceHolder.sprite = gameManager.hoverSprites[3];
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        else
        {
            SpriteRenderer pieceHolder = GetComponent<SpriteRenderer>();

            if (turnManager.state == BattleState.PLAYER1)
            {
                if (transform.tag == "Player1")
                {
                    switch (pieceName)
                    {
                        case "Soldier":
                            pieceHolder.sprite = defaultSprite;
                            break;
                        case "Knight":
                            pieceHolder.sprite = defaultSprite;
                            break;
                        case "Marshall":
                            pieceHolder.sprite = defaultSprite;
                            break;
                        default:
                            break;

                    }
                }
            }
            else if (turnManager.state == BattleState.PLAYER2)
            {
                if (transform.tag == "Player2")
                {
                    switch (pieceName)
                    {
                        case "Soldier":
                            pieceHolder.sprite = defaultSprite;
                            break;
                        case "Knight":
                            pieceHolder.sprite = defaultSprite;
                            break;
                        case "Marshall":
                            pieceHolder.sprite = defaultSprite;
                            break;
                        default:
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Skipped while a move is pending, so the selected piece keeps its hover sprite until
    /// MoveTroop or Escape resets it.
    /// </summary>
    private void OnMouseExit()
    {
        if (!gameManager.isPaused)
        {
            var pieceHolder = GetComponent<SpriteRenderer>();

            if (!gameManager.moving)
            {
                if (turnManager.state == BattleState.PLAYER1)
                {
                    if (transform.tag == "Player1")
                    {
                        switch (pieceName)
                        {
                            case "Soldier":
                                pieceHolder.sprite = defaultSprite;
                                break;
                            case "Knight":
                                pieceHolder.sprite = defaultSprite;
                                break;
                            case "Marshall":
                                pieceHolder.sprite = defaultSprite;
                                break;
                            default:
                                break;

                        }
                    }
                }
                else if (turnManager.state == BattleState.PLAYER2)
                {
                    if (transform.tag == "Player2")
                    {
                        switch (pieceName)
                        {
                            case "Soldier":
                                pieceHolder.sprite = defaultSprite;
                                break;
                            case "Knight":
                                pieceHolder.sprite = defaultSprite;
                                break;
                            case "Marshall":
                                pieceHolder.sprite = defaultSprite;
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Both pieces in a contact receive this, but only the handler whose partner belongs to the
    /// side now to move acts, so during Player1's move the Player1 piece's handler removes the
    /// Player2 piece. The Capture sound plays for every contact, before any check.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        audioManager.Play("Capture");
        if (turnManager.state == BattleState.PLAYER2)
        {
            if (collision.gameObject.CompareTag("Player2"))
            {
                // Capturing a Marshall wins at once; the piece is still removed and counted below.
                if (collision.GetComponent<PieceMovement>().pieceName == "Marshall")
                {
                    turnManager.Player1Win();
                }
                // curNode here is the mover's destination, which is where the captured piece
                // stood, so this clears that piece's entry.
                gameManager.occupiedPosPlayer2.Remove(curNode);
                Destroy(collision.gameObject);

                gameManager.pieceNumber2--;
            }
        }
        else if (turnManager.state == BattleState.PLAYER1)
        {
            if (collision.gameObject.CompareTag("Player1"))
            {
                if (collision.GetComponent<PieceMovement>().pieceName == "Marshall")
                {
                    turnManager.Player2Win();
                }
                gameManager.occupiedPosPlayer1.Remove(curNode);
                Destroy(collision.gameObject);

                gameManager.pieceNumber1--;
            }
        }

    }

    /// <summary>
    /// Moves toward the node's x and y at 4.5 units per second of scaled time and ends once the
    /// positions match; MoveTowards lands exactly on the target in its last step. Example: 1.5
    /// units at 60 fps is 0.075 per frame, about 20 frames. Writing the Vector2 back sets z to 0,
    /// and a timeScale of 0 halts progress.
    /// </summary>
    public IEnumerator MoveTroop(Transform node)
    {
        // Drops the hover sprite the selected piece kept while its move was pending.
        transform.GetComponent<SpriteRenderer>().sprite = defaultSprite;
        float speed = 4.5f;
        Vector2 destination = new Vector2(node.position.x, node.position.y);

        while ((Vector2)transform.position != destination)
        {
            transform.position = Vector2.MoveTowards(transform.position, destination, speed * Time.deltaTime);
            yield return null;
        }
    }

    /// <summary>
    /// Turns pieceName and curNode into candidate node numbers by fixed offsets. Edge lists are
    /// tested in order, so a node in two lists takes the first matching branch, and results are not
    /// range-checked: a number no node carries just matches nothing.
    /// </summary>
    private void ChoosePieceType(string name)
    {
        possiblePositions.Clear();
        switch (name)
        {
            case "Soldier":
                // Branches on whose turn it is, not on the tag. For Player1, a uSide node sets
                // invert and a dSide node clears it; elsewhere invert keeps its last value.
                // Example: a Player1 soldier at 10 on neither list with invert false gets 17;
                // Player2 mirrors this with the signs swapped.
                if (turnManager.state == BattleState.PLAYER1)
                {
                    if (gameManager.uSide.Contains(curNode))
                    {
                        invert = true;
                    }
                    else if (gameManager.dSide.Contains(curNode))
                    {
                        invert = false;
                    }

                    if (!invert)
                    {
                        possiblePositions.Add(curNode + 7);
                    }
                    else
                    {
                        possiblePositions.Add(curNode - 7);
                    }
                }
                else if (turnManager.state == BattleState.PLAYER2)
                {
                    if (gameManager.uSide.Contains(curNode))
                    {
                        invert = false;
                    }
                    else if (gameManager.dSide.Contains(curNode))
                    {
                        invert = true;
                    }

                    if (!invert)
                    {
                        possiblePositions.Add(curNode - 7);
                    }
                    else
                    {
                        possiblePositions.Add(curNode + 7);
                    }
                }
                break;

            // Example: a Knight at 10 on no edge list gets 16, 18, 4 and 2; lSide nodes keep only
            // +8 and -6, rSide nodes only +6 and -8.
            case "Knight":
                if (gameManager.lSide.Contains(curNode))
                {
                    possiblePositions.Add(curNode + 8);
                    possiblePositions.Add(curNode - 6);
                }
                else if (gameManager.rSide.Contains(curNode))
                {
                    possiblePositions.Add(curNode + 6);
                    possiblePositions.Add(curNode - 8);
                }
                else
                {
                    possiblePositions.Add(curNode + 6);
                    possiblePositions.Add(curNode + 8);
                    possiblePositions.Add(curNode - 6);
                    possiblePositions.Add(curNode - 8);
                }
                break;

            // Up to eight targets from offsets ±1, ±6, ±7 and ±8, with each edge list dropping
            // three of them. Example: a Marshall at 10 on no list gets 16, 17, 18, 11, 9, 4, 3 and
            // 2.
            case "Marshall":
                if (gameManager.lSide.Contains(curNode))
                {
                    possiblePositions.Add(curNode + 7);
                    possiblePositions.Add(curNode + 8);
                    possiblePositions.Add(curNode + 1);
                    possiblePositions.Add(curNode - 6);
                    possiblePositions.Add(curNode - 7);
                }
                else if (gameManager.rSide.Contains(curNode))
                {
                    possiblePositions.Add(curNode + 6);
                    possiblePositions.Add(curNode + 7);
                    possiblePositions.Add(curNode - 1);
                    possiblePositions.Add(curNode - 7);
                    possiblePositions.Add(curNode - 8);
                }
                else if (gameManager.dSide.Contains(curNode))
                {
                    possiblePositions.Add(curNode + 6);
                    possiblePositions.Add(curNode + 7);
                    possiblePositions.Add(curNode + 8);
                    possiblePositions.Add(curNode + 1);
                    possiblePositions.Add(curNode - 1);
                }
                else if (gameManager.uSide.Contains(curNode))
                {
                    possiblePositions.Add(curNode + 1);
                    possiblePositions.Add(curNode - 1);
                    possiblePositions.Add(curNode - 6);
                    possiblePositions.Add(curNode - 7);
                    possiblePositions.Add(curNode - 8);
                }
                else
                {
                    possiblePositions.Add(curNode + 6);
                    possiblePositions.Add(curNode + 7);
                    possiblePositions.Add(curNode + 8);
                    possiblePositions.Add(curNode + 1);
                    possiblePositions.Add(curNode - 1);
                    possiblePositions.Add(curNode - 6);
                    possiblePositions.Add(curNode - 7);
                    possiblePositions.Add(curNode - 8);
                }

                break;

            default:
                break;
        }

    }
}
