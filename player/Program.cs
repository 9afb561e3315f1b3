// Plays Unity's part for the game's scripts: builds the scenes they load by name, runs the frames
// in real time, hands the keys to Input and draws the board as text.
using System.Collections.Generic;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Console = System.Console;
using ConsoleKey = System.ConsoleKey;
using Stopwatch = System.Diagnostics.Stopwatch;

/// <summary>
/// Builds the game's scenes from code and runs them in the console in real time. Register maps each
/// scene name to a builder that SceneManager.LoadScene can reach through Engine. Main loads the
/// menu first, then loops: it forwards keys to Input, runs one Engine.Frame with the measured time,
/// and redraws the screen. Draw reads the scene's sprite renderers, texts and buttons each time, so
/// whatever the scripts change appears on the next draw.
/// </summary>
public static class Program
{
    // Blank placeholder art, told apart by name; the board shows each name.
    public static readonly Sprite head = Art("H"), openMouthHead = Art("M"), body = Art("B"), bodyTurn = Art("C"), tail = Art("T"), bubble = Art("o");

    static Sprite Art(string name) => new() { name = name };

    public static void Register()
    {
        // The two menus differ only in the name of their single button.
        Engine.scenes["Main"] = () => Menu("StartButton");
        Engine.scenes["GameOver"] = () => Menu("MainButton");
        Engine.scenes["Game"] = Game;
    }

    static void Menu(string button)
    {
        new GameObject("Scenes").AddComponent<Scenes>();
        new GameObject("MenuButtons").AddComponent<MenuButtons>();
        new GameObject(button).AddComponent<Button>();
    }

    static void Game()
    {
        // The board must exist before Part runs, because each segment reads board.jerry and is
        // wired to the board.
        var board = new GameObject("GameBoard").AddComponent<GameBoard>();
        board.ui = new GameObject("UI").AddComponent<UI>();
        board.ui.bubbleText = new GameObject("BubbleText").AddComponent<TextMeshProUGUI>();
        board.bubble = new GameObject("Bubble") { tag = "Bubble" };
        board.bubble.AddComponent<SpriteRenderer>().sprite = bubble;
        board.jerry = new GameObject("Jerry").AddComponent<Jerry>();
        board.jerry.head = Part(board, "Head", 7, head);
        board.jerry.body = Part(board, "Body", 6, body);
        board.jerry.tail = Part(board, "Tail", 5, tail);
    }

    // A segment of Jerry at (7, y), facing up on the bubble's plane z = 1.
    static Segment Part(GameBoard board, string name, int y, Sprite sprite)
    {
        // The head keeps the default tag, while the body and tail are tagged with their own names.
        var part = new GameObject(name) { tag = name == "Head" ? "Untagged" : name };
        part.transform.position = new Vector3(7, y, 1);
        // Parenting each segment to Jerry means that destroying Jerry also destroys the segments,
        // because Engine.Kill follows the children.
        part.transform.SetParent(board.jerry.transform, true);
        part.AddComponent<SpriteRenderer>().sprite = sprite;
        part.AddComponent<BoxCollider2D>();
        var segment = part.AddComponent<Segment>();
        segment.moveHandler = part.AddComponent<MoveHandler>();
        segment.moveHandler.jerry = segment.jerry = board.jerry;
        segment.moveHandler.gameBoard = board;
        segment.headSprite = head;
        segment.openMouthHead = openMouthHead;
        segment.bodySprite = body;
        segment.bodyTurn = bodyTurn;
        segment.tailSprite = tail;
        segment.rotateTo = Quaternion.identity;
        return segment;
    }

    public static void Main()
    {
        Register();
        SceneManager.LoadScene("Main");
        // Only WASD and Space reach the game as keys. The digit keys pick buttons further down.
        var keys = new Dictionary<ConsoleKey, KeyCode> { [ConsoleKey.W] = KeyCode.W, [ConsoleKey.A] = KeyCode.A, [ConsoleKey.S] = KeyCode.S, [ConsoleKey.D] = KeyCode.D, [ConsoleKey.Spacebar] = KeyCode.Space };
        var clock = Stopwatch.StartNew();
        Console.Clear();
        while (true)
        {
            while (Console.KeyAvailable)
            {
                var key = Console.ReadKey(true).Key;
                // The buttons are looked up again for each key, because a click can load a new
                // scene.
                var buttons = Object.FindObjectsOfType<Button>();
                if (key == ConsoleKey.Escape) return;
                if (keys.TryGetValue(key, out var code)) Input.Press(code);
                // ConsoleKey.D1 to D9 are consecutive, so D1 gives 0, D2 gives 1, and so on. The
                // index is into the same order that Draw numbers from 1.
                if (key - ConsoleKey.D1 is var n && n >= 0 && n < buttons.Length) buttons[n].onClick.Invoke();
            }
            Thread.Sleep(15);
            // The stopwatch is restarted right after it is read, so each frame gets the real time
            // since the previous one, sleep and drawing included.
            Engine.Frame((float)clock.Elapsed.TotalSeconds);
            clock.Restart();
            // The cursor goes home and the old screen is overwritten rather than cleared, which
            // keeps it from flickering.
            Console.SetCursorPosition(0, 0);
            Console.Write(Draw());
        }
    }

    static string Draw()
    {
        // A zero char marks an empty cell. Where sprites share a cell, the renderer found later
        // wins.
        var board = new char[15, 15];
        foreach (var renderer in Object.FindObjectsOfType<SpriteRenderer>())
        {
            // The casts truncate toward zero, so the cell is the integer part of the world
            // position.
            int x = (int)renderer.transform.position.x, y = (int)renderer.transform.position.y;
            if (renderer.sprite != null && x >= 0 && y >= 0 && x < 15 && y < 15) board[x, y] = renderer.sprite.name[0];
        }
        var screen = new StringBuilder($"{Engine.scene}\n+{new string('-', 15)}+\n");
        // Rows are written from y = 14 down to 0, so larger y appears higher on screen.
        for (int y = 14; y >= 0; y--)
        {
            screen.Append('|');
            for (int x = 0; x < 15; x++) screen.Append(board[x, y] == 0 ? ' ' : board[x, y]);
            screen.Append("|\n");
        }
        screen.Append($"+{new string('-', 15)}+\n");
        foreach (var text in Object.FindObjectsOfType<TextMeshProUGUI>()) screen.Append(text.text + "\n");
        var buttons = Object.FindObjectsOfType<Button>();
        for (int i = 0; i < buttons.Length; i++) screen.Append($"{i + 1} {buttons[i].name}\n");
        // Debug.last adds nothing while it is null. Each line ends with ESC[K to erase what is
        // left of the previous frame's longer line, and the final ESC[J clears everything below.
        return screen.Append(Debug.last).Replace("\n", "\x1b[K\n") + "\x1b[K\x1b[J";
    }
}
