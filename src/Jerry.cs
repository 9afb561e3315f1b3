using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Segments are kept head-first in segments; new tails are appended at the end.
/// </summary>
public class Jerry : MonoBehaviour
{
    public float speed;
    public int size;
    public List<Segment> segments = new List<Segment>();
    public Segment head;
    public Segment body;
    public Segment tail;
    void Awake()
    {
        speed = 3f;
        size = 3;
        // The order matters: GetHead returns index 0, so head must be added first.
        segments.Add(head);
        head.isHead = true;
        segments.Add(body);
        segments.Add(tail);
        tail.isTail = true;
    }

    public float getSpeed(){
        return speed;
    }

    public int getSize(){
        return size;
    }

    public Segment GetHead(){
        return segments[0];
    }

    public Segment GetTail(){
        return tail;
    }

    public void SetTail(Segment tail){
        this.tail = tail;
    }

    /// <summary>
    /// The new part only appears on the tail's next ApplyMove step, which grows in place of moving.
    /// </summary>
    public void addSegment(){
        size += 1;
        tail.sprite = body.bodySprite; //make the current tail segment a body segment
        tail.addSegmentAfterMove = true; // add a new segment instead of moving after next move in apply move
    }



}
