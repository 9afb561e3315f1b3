/*
 * Runs the player's scenes on the stub Engine, in fixed 1/60-second frames, and checks what the
 * game's scripts do to the objects that Program builds. Load registers the scenes, seeds Random
 * and runs two frames, so Awake and Start have both happened before a test looks. Until advances
 * frames until a condition holds and reports the time taken, which turns movement speed and delays
 * into measurable seconds. Play also parks the bubble at (0, 0), away from the head's starting
 * column. All the tests share the engine's static lists, which is why parallel runs are disabled.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

// The engine's state is static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// At this step, 12 frames make 0.2 seconds, and 13 frames make about 0.217 seconds.
    /// </summary>
    const float Step = 1 / 60f;

    // Runs frames until done, and returns the seconds that took.
    static double Until(Func<bool> done, double most = 3)
    {
        double waited = 0;
        // The result is always a whole number of steps. If the condition already holds, the result
        // is 0 and no frame is run.
        for (; !done(); waited += Step)
        {
            Assert.True(waited < most, "timed out");
            Engine.Frame(Step);
        }
        return waited;
    }

    // Loads the player's scene and runs its scripts' Start.
    static void Load(string scene)
    {
        Program.Register();
        Random.InitState(1);
        SceneManager.LoadScene(scene);
        // The first frame loads the scene at its end and runs Awake. The second frame runs Start.
        Engine.Frame(Step);
        Engine.Frame(Step);
    }

    static Jerry Play()
    {
        Load("Game");
        GameObject.FindWithTag("Bubble").transform.position = new Vector3(0, 0, 1);
        return Object.FindObjectOfType<Jerry>();
    }

    static void Click()
    {
        Object.FindObjectOfType<Button>().onClick.Invoke();
        // LoadScene only sets the next scene, so a frame has to run for the change to happen.
        Engine.Frame(Step);
    }

    [Fact]
    public void StartButtonStartsAGame()
    {
        Load("Main");
        Click();
        Assert.Equal("Game", Engine.scene);
        var jerry = Object.FindObjectOfType<Jerry>();
        // The segments come in head, body, tail order, matching the y values 7, 6 and 5 that
        // Program.Part uses.
        Assert.Equal(new[] { 7f, 6f, 5f }, jerry.segments.Select(s => s.transform.position.y));
        Engine.Frame(Step);
        var bubble = GameObject.FindWithTag("Bubble").transform.position;
        Assert.True(bubble.x is >= 0 and < 15 && bubble.y is >= 0 and < 15);
        Assert.Equal("0", Object.FindObjectOfType<TextMeshProUGUI>().text);
        var head = jerry.head.transform;
        // Waiting for the first cell arrival lines up the timing, so the next wait measures
        // exactly one cell's move: 12 to 13 frames.
        Until(() => head.position.y == 9);
        Assert.InRange(Until(() => head.position.y == 10), 0.2, 0.22);
        Assert.Equal(new[] { 10f, 9f, 8f }, jerry.segments.Select(s => s.transform.position.y));
    }

    [Fact]
    public void MainButtonReturnsToTheMainMenu()
    {
        Load("GameOver");
        Click();
        Assert.Equal("Main", Engine.scene);
    }

    [Fact]
    public void ClickChangesNothingWithoutAScenesObject()
    {
        Engine.scenes["Bare"] = () =>
        {
            new GameObject("MenuButtons").AddComponent<MenuButtons>();
            new GameObject("StartButton").AddComponent<Button>();
        };
        Load("Bare");
        Click();
        Assert.Equal("Bare", Engine.scene);
    }

    [Fact]
    public void SegmentsTurnWhereTheHeadTurned()
    {
        var jerry = Play();
        var board = Object.FindObjectOfType<GameBoard>();
        // The rotation is about z: moving right is 270 degrees, down is 180, left is 90 and up is
        // 0. The last turn returns to the start.
        foreach (var (key, direction, angle) in new[] { (KeyCode.D, new Vector3(1, 0, 0), 270f), (KeyCode.S, new Vector3(0, -1, 0), 180f), (KeyCode.A, new Vector3(-1, 0, 0), 90f), (KeyCode.W, new Vector3(0, 1, 0), 0f) })
        {
            var turn = jerry.head.transform.position;
            Input.Press(key);
            // Once the tail has passed the turn cell, that cell's headMoves entry must be cleared.
            Until(() => jerry.tail.transform.position == turn + direction);
            Assert.Equal('\0', board.headMoves[(int)turn.x, (int)turn.y]);
            Assert.All(jerry.segments, s => Assert.True(s.transform.rotation == Quaternion.Euler(0, 0, angle)));
        }
    }

    [Fact]
    public void EatingABubbleScoresAndGrows()
    {
        var jerry = Play();
        var bubble = GameObject.FindWithTag("Bubble").transform;
        for (int eaten = 1; eaten <= 2; eaten++)
        {
            var tail = jerry.tail;
            var head = jerry.head.transform.position;
            bubble.position = new Vector3(head.x, head.y + 2, 1);
            // The score text and Debug.last both show the count of bubbles eaten.
            Until(() => Object.FindObjectOfType<TextMeshProUGUI>().text == $"{eaten}");
            Assert.Equal($"{eaten}", Debug.last);
            Assert.True(bubble.position.x is >= 0 and < 15 && bubble.position.y is >= 0 and < 15);
            // The growth must show up within 0.22 seconds of the score changing, which is about
            // one cell's move.
            Until(() => jerry.segments.Count == 3 + eaten, 0.22);
            Assert.True(jerry.tail.isTail && !tail.isTail);
            // The new tail stays put on the cell the old tail left until the old tail steps again.
            for (int frame = 0; frame < 6; frame++, Engine.Frame(Step))
                Assert.Equal(tail.transform.position - new Vector3(0, 1, 0), jerry.tail.transform.position);
        }
    }

    [Fact]
    public void HeadOpensItsMouthNearTheBubble()
    {
        var jerry = Play();
        var renderer = jerry.head.GetComponent<SpriteRenderer>();
        Engine.Frame(Step);
        Assert.Same(Program.head, renderer.sprite);
        GameObject.FindWithTag("Bubble").transform.position = jerry.head.transform.position + new Vector3(4, 0, 0);
        Engine.Frame(Step);
        Assert.Same(Program.openMouthHead, renderer.sprite);
    }

    [Fact]
    public void LeavingTheBoardEndsTheRound()
    {
        var segments = Play().segments.ToArray();
        Until(() => segments[0] == null);
        // Moving up from y = 7, the head dies on reaching y = 15, the first row off the 15-row
        // board.
        Assert.Equal(15, segments[0].transform.position.y);
        Assert.True(segments[1] != null);
        // The remaining segments are destroyed one after another, about half a second apart.
        Assert.InRange(Until(() => segments[1] == null), 0.49, 0.52);
        Assert.InRange(Until(() => segments[2] == null), 0.49, 0.52);
        Until(() => Engine.scene == "GameOver", 0.52);
    }

    [Fact]
    public void RunningIntoItselfEndsTheRound()
    {
        var segments = Play().segments.ToArray();
        Input.Press(KeyCode.Space);
        Until(() => segments[0] == null, 0.5);
        // After Space, the head ends on the body's cell.
        Assert.Equal(segments[1].transform.position, segments[0].transform.position);
        Until(() => Engine.scene == "GameOver", 1.6);
    }

    [Fact]
    public void AKeyAsTheHeadLeavesTheBoardStillEndsTheRound()
    {
        var head = Play().head;
        Until(() => head.transform.position.y == 15);
        Input.Press(KeyCode.A);
        Engine.Frame(Step);
        // Send logs exceptions in the form "TypeName: message", so Debug.last would contain
        // "Exception" if one had been thrown.
        Assert.DoesNotContain("Exception", Debug.last);
        Until(() => Engine.scene == "GameOver", 2);
    }
}
