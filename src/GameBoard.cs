/*
 * Runs a 15 by 15 board: it places the bubble on a random cell, keeps the grid of turns the head
 * has made, and ends the round. Update compares head and bubble positions; on a match it moves the
 * bubble, which raises the score, grows the snake, and shows the new score. Game over halts every
 * segment's movement, then destroys them half a second apart before loading the game-over scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameBoard : MonoBehaviour
{
    public char[,] headMoves;
    public Jerry jerry;
    Segment head;

    Vector3 bubblePos;
    public GameObject bubble;
    bool gameOver;
    public UI ui;
    int score;

    // Start is called before the first frame update
    public void Start()
    {
        // Starts at -1 because createBubble adds one on every placement, so placing the opening
        // bubble leaves it at 0.
        score = -1;
        gameOver = false;
        // Each cell holds 'w', 'a', 's', 'd' or '\0' for no turn; MoveHandler writes the head's
        // turns here and the tail clears them.
        headMoves = new char[15,15];    
        head = jerry.GetHead();
        bubble = GameObject.FindWithTag("Bubble");
        createBubble();
        
    }

    // Update is called once per frame
    void Update()
    {
        // Vector3 equality compares z too, so the bubble's z of 1 has to match the head's z.
        if(head != null && bubble != null && head.transform.position == bubble.transform.position)
        {
            createBubble();
            jerry.addSegment();
            Debug.Log(score);
            ui.incrementBubbleText(score);
        }
    }

    void createBubble()
    {
        score++;
        // With int arguments the upper bound is exclusive, giving 0 to 14, the same cells
        // checkForGameOver treats as on the board.
        int x = Random.Range(0, 15);
        int y = Random.Range(0, 15);

        bubblePos = new Vector3(x,y,1);
        bubble.transform.position = bubblePos;
    }

    public void checkForGameOver(Segment segment){
        int x = (int)segment.transform.position.x;
        int y = (int)segment.transform.position.y;

        if(x < 0 || y < 0 || x >= 15 || y >= 15){
            gameIsOver();
        }
    }

    public void gameIsOver(){
       // Halting ApplyMove first keeps segments from stepping while they are destroyed one by one.
       for(int i = 0; i < jerry.segments.Count; i++){
            jerry.segments[i].StopAllCoroutines();
        }

        StartCoroutine(DestroySegments());
    }

    IEnumerator DestroySegments(){
        for(int i = 0; i < jerry.segments.Count; i++){
            Destroy(jerry.segments[i].gameObject);
            yield return new WaitForSeconds(.5f);
        }

        Destroy(jerry.gameObject);
        StopCoroutine(DestroySegments());
        Scenes.loadGameOver(score);
    }
}
