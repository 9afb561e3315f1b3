using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Segment : MonoBehaviour
{
    public bool isHead;
    public bool isTail;
    public Sprite sprite;
    public Sprite bodySprite;
    public Sprite headSprite;
    public Sprite tailSprite;
    public Sprite openMouthHead;
    public Sprite bodyTurn;
    
    private Vector3 headPos;
    public MoveHandler moveHandler;
    private int zRotation;
    public bool addSegmentAfterMove;
    public Jerry jerry;
    private bool skipMovement;
    public Vector3 lastDir;
    public bool madeTurn;
    public Quaternion rotateTo;
    // Start is called before the first frame update
    void Start()
    {  
        // Get the sprite from the SpriteRenderer component
        sprite = GetComponent<SpriteRenderer>().sprite;
        // Skips the very first movement tick so segments stay put for one interval after spawning.
        skipMovement = true;
        

        headPos = Vector2.zero;

        StartCoroutine(ApplyMove());
    }

    // Update is called once per frame
    void Update()
    {
        if(this != null){
            Move();
            updateSprites();
        }

       
        
    }

    void Move(){
        moveHandler.determineMoveDir(this);
    }

    void addNewTail(){
        Vector3 dir = moveHandler.getMoveDir();

        isTail = false; // turn off isTail

        // Advances the old tail one step first, then puts the new tail one step back from there,
        // on the cell the old tail just left.
        jerry.tail.transform.position += dir;

        Vector3 pos = jerry.tail.transform.position - dir; //set the new tail on the current tail's old position
        
        // Clones the current tail, so the copy inherits its components and references.
        Segment tail = Instantiate(jerry.GetTail(), pos, transform.rotation);
        tail.sprite = tailSprite;
        tail.isTail = true;
        jerry.tail = tail;
        // Each segment has its own MoveHandler; seeding the direction keeps the new tail moving
        // with the old one.
        tail.moveHandler.setMoveDir(dir); //so it isn't sitting still for a second
        tail.transform.SetParent(jerry.transform, true); //make sure it's organized in the scene
        jerry.segments.Add(tail);
    }

    IEnumerator ApplyMove()
    {
        while(true){
            if(isTail && addSegmentAfterMove){
               
                addSegmentAfterMove = false;
                addNewTail();
            }else if(!skipMovement){
                transform.position += moveHandler.getMoveDir();
            }else{
                skipMovement = false;
            }

            // Steps every 0.2 s, so with 1-unit tiles the snake covers 5 tiles per second.
            yield return new WaitForSeconds(moveHandler.getMoveTimer());
        }
    }

    public void updateSprites(){
        if(rotateTo != transform.rotation){
            transform.rotation = rotateTo;
        }

        // Head opens its mouth when within 5 units of the bubble.
        if((jerry.head.transform.position - moveHandler.gameBoard.bubble.transform.position).magnitude < 5){
            jerry.head.sprite = openMouthHead;
        }else{
            jerry.head.sprite = headSprite;
        }

        if(isTail){
            sprite = tailSprite;
        }else if(!isHead && !isTail){
            sprite = bodySprite;
        }

        GetComponent<SpriteRenderer>().sprite = sprite;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
       if(isHead){
            // Only the head reacts, so segments touching each other never end the round.
            if(other.gameObject.tag == "Body" || other.gameObject.tag == "Tail"){
                moveHandler.gameBoard.gameIsOver();
            }
       }
    }
}
