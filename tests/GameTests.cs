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
    const float Step = 1 / 60f;

    // Runs frames until done, and returns the seconds that took.
    static double Until(Func<bool> done, double most = 3)
    {
        double waited = 0;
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
        Engine.Frame(Step);
        Engine.Frame(Step);
    }

    static void Click()
    {
        Object.FindObjectOfType<Button>().onClick.Invoke();
        Engine.Frame(Step);
    }

    [Fact]
    public void StartButtonStartsAGame()
    {
        Load("Main");
        Click();
        Assert.Equal("Game", Engine.scene);
        var jerry = Object.FindObjectOfType<Jerry>();
        Assert.Equal(new[] { 7f, 6f, 5f }, jerry.segments.Select(s => s.transform.position.y));
        Engine.Frame(Step);
        var bubble = GameObject.FindWithTag("Bubble").transform.position;
        Assert.True(bubble.x is >= 0 and < 15 && bubble.y is >= 0 and < 15);
        Assert.Equal("0", Object.FindObjectOfType<TextMeshProUGUI>().text);
        var head = jerry.head.transform;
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
}
