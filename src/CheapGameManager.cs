/*
 * Runs a button-driven version of the maze on UI panels. StartGame builds the maze from a single
 * CSV, and DrawRoom shows the current word and refreshes four direction buttons. DrawRoom listens
 * to MazeManager.OnMazeStep, so each button press that calls MazeManager.MoveTo redraws the room;
 * reaching the target word shows the visited route instead.
 */
using UnityEngine;
using TMPro;

public class CheapGameManager : MonoBehaviour
{
    [SerializeField] private string target = "lingerie";
    [SerializeField] private TextAsset gameCSV;

    [SerializeField] private TextMeshProUGUI currentText;
    [SerializeField] private CheapMazeButton westButton;
    [SerializeField] private CheapMazeButton northButton;
    [SerializeField] private CheapMazeButton eastButton;
    [SerializeField] private CheapMazeButton southButton;
    [SerializeField] private TextMeshProUGUI destinationText;

    [SerializeField] private GameObject startPanel;
    [SerializeField] private GameObject gamePanel;
    [SerializeField] private GameObject winPanel;
    [SerializeField] private GameObject losePanel;
    [SerializeField] private TextMeshProUGUI winPathText;

    void Start()
    {
        // Registered once in Start; the static event keeps this listener across later GenerateMaze
        // calls.
        MazeManager.OnMazeStep.AddListener(DrawRoom);   
    }

    public void StartGame()
    {
        startPanel.SetActive(false);
        gamePanel.SetActive(true);
        winPanel.SetActive(false);
        losePanel.SetActive(false);
        var firstStep = MazeManager.GenerateMaze(gameCSV.text);
        MazeManager.Destination = target;
        destinationText.text = "FIND " + target.ToUpper();
        // GenerateMaze raises no OnMazeStep, so the first room is drawn directly.
        DrawRoom(firstStep);

    }

    private void DrawRoom(MazeStep step)
    {
        if (step.thisPlace.Equals(target))
        {
            WinGame();
            return;
        }
        currentText.text = step.thisPlace.ToUpper();
        westButton.Refresh();
        northButton.Refresh();
        eastButton.Refresh();
        southButton.Refresh();
    }

    private void WinGame()
    {
        winPanel.SetActive(true);
        gamePanel.SetActive(false);
        string route = "";
        // Route holds every visited word in order, starting with the root and including
        // backtracks.
        foreach (string place in MazeManager.Route)
        {
            route += place + "\n";
        }
        winPathText.text = route;
    }
}
