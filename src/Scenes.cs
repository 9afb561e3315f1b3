/*
 * Static helpers that switch to the game-over, game and main-menu scenes by scene name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Scenes : MonoBehaviour
{
    public int points;
    public static void loadGameOver(int score)
    {
        SceneManager.LoadScene("GameOver");
    }

    public static void loadStart()
    {
        SceneManager.LoadScene("Game");
    }

    public static void loadMain()
    {
        SceneManager.LoadScene("Main");
    }
}
