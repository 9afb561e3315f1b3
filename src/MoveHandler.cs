/*
 * Picks each segment's step direction every frame. For the head it records W, A, S, D keys, writes
 * the chosen key into GameBoard.headMoves at the head's cell and turns. Any segment that reaches a
 * cell with a stored move takes that direction, so the body follows the head's path; the tail
 * clears the cell behind everyone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MoveHandler : MonoBehaviour
{
    public Jerry jerry;
    protected Vector3 moveDir;
    private Vector2Int currentTile;
    /// <summary>
    /// A stack, so the latest key is used first; with W then D in one frame, D turns now and W on a
    /// later frame.
    /// </summary>
    private Stack<char> moves = new Stack<char>();
    public GameBoard gameBoard;
    // Set here, not in Start, so a new segment's first ApplyMove wait is a whole step even when
    // Segment.Start runs before this Start.
    private float moveTimer = .2f;
    private float tileSize;
    void Start()
    {
        // Keeps a direction already given through setMoveDir, as addNewTail does for a new tail;
        // otherwise the segment starts moving up.
        if(moveDir == Vector3.zero){
            moveDir = new Vector3(0,1,0);
        }

        tileSize = 1f;
    }

    public void determineMoveDir(Segment segment){
        if(segment.isHead){
            captureInput();
            consumeInputs();
        }

        int i = (int)segment.transform.position.x;
        int j = (int)segment.transform.position.y;

        // This may start game over, but the bounds check below is still needed since headMoves
        // cannot be indexed off the board.
        gameBoard.checkForGameOver(segment); //game over when the segment leaves the board

        if(i < 0 || j < 0 || i >= 15 || j >= 15){
            return;
        }

        if(gameBoard.headMoves[i,j] != '\0'){
            moveDir = dirToVector(gameBoard.headMoves[i,j], segment);

            // Only the tail clears the turn, so every segment ahead of it has already passed
            // through and used it.
            if(segment.isTail){
                gameBoard.headMoves[i,j] = '\0';
            }
        }

    }

    void captureInput(){
        if(Input.GetKeyDown(KeyCode.W)){
            moves.Push('w');
        }

        if(Input.GetKeyDown(KeyCode.A)){
            moves.Push('a');
        }

        if(Input.GetKeyDown(KeyCode.S)){
            moves.Push('s');
        }

        if(Input.GetKeyDown(KeyCode.D)){
            moves.Push('d');
        }

        if(Input.GetKeyDown(KeyCode.Space)){
            // A zero direction stops movement until a move is taken from the stack.
            moveDir = Vector3.zero;
        }
    }

    void consumeInputs(){
        // Off the board there is no cell to mark; determineMoveDir ends the round.
        Vector3 head = jerry.GetHead().transform.position;
        if(moves.Count == 0 || head.x < 0 || head.y < 0 || head.x >= 15 || head.y >= 15){
            return;
        }
        char move = moves.Pop();

        gameBoard.headMoves[(int)head.x, (int)head.y] = move;
        moveDir = dirToVector(move, jerry.GetHead());
    }

    public Vector3 dirToVector(char dir, Segment segment){
        // An unrecognised character keeps the current direction but resets the rotation to
        // identity.
        Vector3 vector = moveDir;
        Quaternion quaternion = Quaternion.identity;

        if(dir == 'w'){
            vector = new Vector3(0, tileSize, 0);
            quaternion = Quaternion.Euler(0f,0f,0f);
        }

        if(dir == 'a'){
            vector = new Vector3(-tileSize, 0, 0); 
           quaternion = Quaternion.Euler(0f,0f,90f);
        }

        if(dir == 's'){
            vector = new Vector3(0, -tileSize, 0); 
            quaternion = Quaternion.Euler(0f,0f,180f);
        }

        if(dir == 'd'){
            vector = new Vector3(tileSize, 0, 0);
            quaternion = Quaternion.Euler(0f,0f,270f);
        }

        // Segment.updateSprites applies this rotation on its next frame.
        segment.rotateTo = quaternion;
        return vector;
    }

    public Vector3 getMoveDir(){
        return moveDir;
    }

    public void setMoveDir(Vector3 moveDir){
        this.moveDir = moveDir;
    }

    public float getMoveTimer(){
        return moveTimer;
    }
}
