// A plain stand-in for the Unity engine's scene manager, UI button and TextMeshPro text: only the
// parts that the game's scripts call.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scene loads at the end of this frame.</summary>
        public static void LoadScene(string sceneName) => Engine.nextScene = sceneName;
    }
}

namespace UnityEngine.UI
{
    public class Button : Component
    {
        public ButtonClickedEvent onClick = new();

        public class ButtonClickedEvent
        {
            readonly List<Action> listeners = new();

            public void AddListener(Action call) => listeners.Add(call);

            public void Invoke() => new List<Action>(listeners).ForEach(call => call());
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text;
    }
}
