using UnityEngine;

public class CompleteDeckPopup : MonoBehaviour
{
    public ClickButtonNavigation[] navigationButtons;
    // Start is called before the first frame update
    void Start()
    {
        // Every navigation button starts unpressed when the popup starts.
        for(int i = 0; i < this.navigationButtons.Length ; i++)
        {
            navigationButtons[i].pressedState = false;
        }
    }
}
