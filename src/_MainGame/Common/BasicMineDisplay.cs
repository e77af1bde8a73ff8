using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BasicMineDisplay : MonoBehaviour 
{
	[Tooltip("The text at the top of the mine, shows number of minutes or hours at a mine")]
	public TextMeshPro timeText;
	[Tooltip("The text at the bottom of the mine, shows gold at level 1, gem at level 2, and diamond at level 3")]
    public TextMeshPro awardText;

	
    
    /// <summary>
    /// Invoked by AreaMineMenu, prints the time back to the Areamine in main menu the number of Hours/Minutes you need to get to the mine.
    /// </summary>
    /// <param name="timeMin">Travel time, in MINUTES</param>
    public void SetTimeText(int timeMin)
    {
        // Hours are rounded rather than truncated: 90 minutes shows "2h" and 89 shows "1h".
        // Anything under 60 shows minutes, such as "45m".
        string splitTime = (timeMin >= 60) ? Mathf.RoundToInt(timeMin / 60f) + "h" : timeMin + "m";
        timeText.text = splitTime;
    }
    
}
