/*
 * Wires menu buttons by GameObject name at start: "StartButton" loads the game scene and
 * "MainButton" the main menu, through the static Scenes methods, once a Scenes component has been
 * found.
 */
using UnityEngine;
using UnityEngine.UI;
public class MenuButtons : MonoBehaviour
{
    private Scenes sceneManager;

    void Start()
    {
        sceneManager = FindObjectOfType<Scenes>();

        
        // FindObjectsOfType returns only active objects, so an inactive button gets no listener.
        Button[] buttons = FindObjectsOfType<Button>();

        foreach (Button button in buttons)
        {
            Debug.Log("button");
            if(button.gameObject.name == "StartButton"){
                button.onClick.AddListener(StartGame);
            }

            if(button.gameObject.name == "MainButton"){
                button.onClick.AddListener(LoadMainMenu);
            }
        }
    }

    void StartGame()
    {
      if (sceneManager != null) {
                Scenes.loadStart();
            } 
    }

    void LoadMainMenu()
    {
        if (sceneManager != null) {
                Scenes.loadMain();
        }
    }
}
