/*
 * Fills the win screen with the elapsed game time and the list of route steps each time it is
 * enabled.
 */
using TMPro;
using UnityEngine;

public class WinScreen : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI timeText;
    [SerializeField] private TextMeshProUGUI stepsText;

    private void OnEnable() {
        timeText.text = "in " + TimeString(BetterGameManager.Instance.GameTime);

        // Route needs at least one entry: all but the last are joined with commas and the last
        // follows "and".
        string stepsString = "you took " + MazeManager.Route.Count.ToString() + " steps:\n";
        for (int i = 0; i < MazeManager.Route.Count - 1; i++) {
            stepsString += MazeManager.Route[i].ToUpper() + ", ";
        }
        stepsString += "and " + MazeManager.Route[MazeManager.Route.Count - 1].ToUpper();
        stepsText.text = stepsString;
    }

    /// <summary>
    /// Formats seconds as minutes:seconds:milliseconds, padding seconds to two digits and
    /// milliseconds to three; for example 62.5 gives 1:02:500.
    /// </summary>
    private string TimeString(float time) {
        int minutes = (int) (time / 60);
        int seconds = (int) time % 60;
        int milliSeconds = (int) (time * 1000) % 1000;

        return minutes.ToString() + ":" + (seconds < 10 ? "0" : "") + seconds.ToString() + ":" + (milliSeconds < 100 ? "0" : "") + (milliSeconds < 10 ? "0" : "") + milliSeconds.ToString();
    }
}
