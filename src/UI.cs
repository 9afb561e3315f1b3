using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI : MonoBehaviour
{
    public TextMeshProUGUI bubbleText;

    // Start is called before the first frame update
    void Start()
    {
        // Shows 0 until the first bubble is eaten, matching the score after the first
        // createBubble.
        bubbleText.text = "0";
    }

    public void incrementBubbleText(int bubbleCount){
        bubbleText.text = bubbleCount.ToString();
    }
}
