/*
 * Runs one round of the walking maze. StartGame builds the maze from the current stage's CSV,
 * places the player at the origin and lays out a centre word panel with four neighbours. Each
 * frame Update compares the player's position with the current room centre, and once the player
 * passes half a panel width, MoveTo steps MazeManager, reuses and rebuilds panels and shifts the
 * centre. Reaching the target word or pressing Escape sets IsWinning, which Player reads to stop
 * input; a fade then runs, and one second later WinGame or Lose clears the canvas. StageIndex
 * picks the CSV and the target word together.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class BetterGameManager : MonoBehaviour
{
    [SerializeField] private TextAsset[] gameCSVs;
    /// <summary>
    /// Paired by index with gameCSVs, because CurrentTarget reads the same StageIndex, so this
    /// array needs at least as many entries as gameCSVs.
    /// </summary>
    [SerializeField] private string[] targets;
    [SerializeField] private TextMeshProUGUI targetText;

    
    private int stageIndex = 0;
    /// <summary>
    /// Every assignment logs and raises OnIndexChanged, even when the value is unchanged; writing
    /// stageIndex directly would skip the event.
    /// </summary>
    private int StageIndex 
    {
        get 
        {
            return stageIndex;

        }
        set 
        {
            Debug.Log("Setting stageIndex to " + value);
            stageIndex = value;
            OnIndexChanged.Invoke();

        }
    }
    private UnityEvent _onIndexChanged;
    /// <summary>
    /// The event is created on first access, so listeners can subscribe at any time without a null
    /// check.
    /// </summary>
    public UnityEvent OnIndexChanged => _onIndexChanged ?? (_onIndexChanged = new UnityEvent());



    public TextAsset CurrentCSV => gameCSVs[StageIndex];
    public string CurrentTarget => targets[StageIndex];

    public static BetterGameManager Instance { get; private set; }

    [SerializeField] private WordPanel wordPanelPrefab;
    [SerializeField] private Transform wordCanvas;
    /// <summary>
    /// Width of the prefab's RectTransform, read once in Awake. It is both the spacing between
    /// rooms and, halved, the distance from the centre at which a move triggers.
    /// </summary>
    private float panelSize;

    [SerializeField] private GameObject LosePanel;
    [SerializeField] private GameObject WinPanel;



    private WordPanel currentPanel;
    /// <summary>
    /// Slots 0 to 3 hold the west, north, east and south neighbours and are indexed by
    /// (int)Direction, so those four Direction values must be 0 to 3 in that order.
    /// </summary>
    private WordPanel[] sidePanels;
    [SerializeField] private Color[] colors;
    /// <summary>
    /// Toggles between 0 and 1 on each move, so adjacent rooms alternate between colors[0] and
    /// colors[1].
    /// </summary>
    private int colorIndex = 0;
    /// <summary>
    /// World position of the current room's panel; Update measures the player against it.
    /// </summary>
    private Vector3 center;

    private float startTime;
    private float endTime;
    public float GameTime => endTime - startTime;

    public bool IsWinning { get; private set; } = false;
    private void Awake()
    {
        Instance = this;
        panelSize = wordPanelPrefab.GetComponent<RectTransform>().rect.width;
        sidePanels = new WordPanel[4];
        // Starts true so Player ignores input until StartGame clears it.
        IsWinning = true;
    }

    private void Update()
    {
        // Exits lie half a panel from the centre: with panelSize 10 and center at the origin, x
        // below -5 moves west. MoveTo then shifts center by a full panel, which puts the player
        // back inside the new room's bounds. The x and z checks are independent, so a diagonal
        // crossing can move twice in one frame.
        if (Player.instance.transform.position.x < center.x - panelSize / 2)
        {
            MoveTo(Direction.WEST);
        }
        else if (Player.instance.transform.position.x > center.x + panelSize / 2) 
        {
            MoveTo(Direction.EAST);
        }
        if (Player.instance.transform.position.z < center.z - panelSize / 2)
        {
            MoveTo(Direction.SOUTH);
        }
        else if (Player.instance.transform.position.z > center.z + panelSize / 2) 
        {
            MoveTo(Direction.NORTH);
        }
    }

    public void StartGame()
    {
        IsWinning = false;
        MusicManager.Play();
        colorIndex = 0;
        center = Vector3.zero;
        // GenerateMaze resets MazeManager's stack and route, so CurrentStep in DrawFirstRoom is
        // the root word.
        MazeManager.GenerateMaze(CurrentCSV.text);
        MazeManager.Destination = CurrentTarget;
        // Together with center reset to zero, this puts the player in the middle of the first
        // room, so Update does not trigger a move straight away.
        Player.instance.transform.position = Vector3.zero;
        targetText.text = "FIND \"" + CurrentTarget.ToUpper() + "\"";

        startTime = Time.time;
        InfoTextPanel.Instance.ShowMoveHint();
        // The Invoke is scheduled on InfoTextPanel, so any banner shown there first, which calls
        // CancelInvoke, drops this pending escape hint.
        InfoTextPanel.Instance.Invoke(nameof(InfoTextPanel.Instance.ShowEscapeHint), 20f);

        DrawFirstRoom();
    }

    /// <summary>
    /// Builds the centre panel and its four neighbours around center. The west and east panels take
    /// the centre panel's left and right overflow values, so the centre must be drawn before them;
    /// north and south are drawn on their own.
    /// </summary>
    private void DrawFirstRoom()
    {
        if (currentPanel != null)
        {
            Destroy(currentPanel.gameObject);
        }
        foreach (WordPanel panel in sidePanels)
        {
            if (panel != null)
            {
                Destroy(panel);
            }
        }
        currentPanel = Instantiate(wordPanelPrefab, center, Quaternion.Euler(90, 0, 0), wordCanvas);

        sidePanels[0] = Instantiate(wordPanelPrefab, center + new Vector3(-panelSize, 0, 0), Quaternion.Euler(90, 0, 0), wordCanvas);
        sidePanels[1] = Instantiate(wordPanelPrefab, center + new Vector3(0, 0, panelSize), Quaternion.Euler(90, 0, 0), wordCanvas);
        sidePanels[2] = Instantiate(wordPanelPrefab, center + new Vector3(panelSize, 0, 0), Quaternion.Euler(90, 0, 0), wordCanvas);
        sidePanels[3] = Instantiate(wordPanelPrefab, center + new Vector3(0, 0, -panelSize), Quaternion.Euler(90, 0, 0), wordCanvas);

        currentPanel.DrawWords(MazeManager.CurrentStep.thisPlace);
        sidePanels[0].DrawWordsFromRight(MazeManager.CurrentStep.WordAt(Direction.WEST), currentPanel.ZerothLeftOverflow, currentPanel.FirstLeftOverflow);
        sidePanels[1].DrawWords(MazeManager.CurrentStep.WordAt(Direction.NORTH));
        sidePanels[2].DrawWordsFromLeft(MazeManager.CurrentStep.WordAt(Direction.EAST), currentPanel.ZerothRightOverflow, currentPanel.FirstRightOverflow);
        sidePanels[3].DrawWords(MazeManager.CurrentStep.WordAt(Direction.SOUTH));

        // colors[0] marks the room the player stands in and colors[1] its neighbours, which
        // matches colorIndex 0.
        currentPanel.SetColor(colors[0]);
        foreach (WordPanel panel in sidePanels)
        {
            panel.SetColor(colors[1]);
        }
        currentPanel.RefreshBounds();
    }

    /// <summary>
    /// MazeManager advances first so that CurrentStep describes the new room. The panel in dir
    /// becomes current, the old current panel becomes the neighbour in the opposite direction, and
    /// the other two neighbours vanish and are rebuilt.
    /// </summary>
    private void MoveTo(Direction dir)
    {
        MazeManager.MoveTo(dir);
        for (int i = 0; i < 4; i++)
        {
            if (i != (int)dir)
            {
                if (sidePanels[i] != null)
                {
                    sidePanels[i].Vanish();
                }
                sidePanels[i] = null;
            }
        }
        // Keeps the room just left as the way back, since WordAt(OppositeOf(dir)) on the new step
        // returns lastPlace.
        sidePanels[(int)MazeManager.OppositeOf(dir)] = currentPanel;
        currentPanel = sidePanels[(int)dir];
        sidePanels[(int)dir] = null;

        switch (dir)
        {
            case Direction.WEST: center += new Vector3(-panelSize, 0, 0); break;
            case Direction.NORTH: center += new Vector3(0, 0, panelSize); break;
            case Direction.EAST: center += new Vector3(panelSize, 0, 0); break;
            case Direction.SOUTH: center += new Vector3(0, 0, -panelSize); break;
        }

        // Only the three null slots are built; the back slot already holds the previous room's
        // panel.
        if (sidePanels[0] == null)
        {
            sidePanels[0] = Instantiate(wordPanelPrefab, center + new Vector3(-panelSize, 0, 0), Quaternion.Euler(90, 0, 0), wordCanvas);
            // Drawn after currentPanel has been swapped, so the overflow values come from the new
            // current panel.
            sidePanels[0].DrawWordsFromRight(MazeManager.CurrentStep.WordAt(Direction.WEST), currentPanel.ZerothLeftOverflow, currentPanel.FirstLeftOverflow);
        }
        if (sidePanels[1] == null)
        {
            sidePanels[1] = Instantiate(wordPanelPrefab, center + new Vector3(0, 0, panelSize), Quaternion.Euler(90, 0, 0), wordCanvas);
            sidePanels[1].DrawWords(MazeManager.CurrentStep.WordAt(Direction.NORTH));
        }
        if (sidePanels[2] == null)
        {
            sidePanels[2] = Instantiate(wordPanelPrefab, center + new Vector3(panelSize, 0, 0), Quaternion.Euler(90, 0, 0), wordCanvas);
            sidePanels[2].DrawWordsFromLeft(MazeManager.CurrentStep.WordAt(Direction.EAST), currentPanel.ZerothRightOverflow, currentPanel.FirstRightOverflow);
        }
        if (sidePanels[3] == null)
        {
            sidePanels[3] = Instantiate(wordPanelPrefab, center + new Vector3(0, 0, -panelSize), Quaternion.Euler(90, 0, 0), wordCanvas);
            sidePanels[3].DrawWords(MazeManager.CurrentStep.WordAt(Direction.SOUTH));
        }

        // Example: leaving the first room, colorIndex goes from 0 to 1. All four neighbours,
        // including the reused back panel, get colors[0], while the new current panel keeps the
        // colors[1] it had as a neighbour, so the colours flip with each room.
        colorIndex = colorIndex == 1 ? 0 : 1;
        foreach (WordPanel panel in sidePanels)
        {
            panel.SetColor(colors[colorIndex == 1 ? 0 : 1]);
        }

        currentPanel.RefreshBounds();

        // Setting IsWinning stops Player reading input; WinGame runs a second later while the fade
        // plays.
        if (MazeManager.CurrentStep.thisPlace == CurrentTarget)
        {
            IsWinning = true;
            Invoke(nameof(WinGame), 1f);
            GameOverFader.StartFade(false);
        }
        else if (MazeManager.Maze[MazeManager.CurrentStep.thisPlace].Distance == MazeManager.MaxDistance)
        {
            // A room whose distance equals MaxDistance, the last CSV row's distance, counts as a
            // dead end.
            InfoTextPanel.Instance.ShowDeadEndHint();
        }
    }
    /// <summary>
    /// Static so Player can call it. IsWinning is set to true here as well, which freezes input
    /// during the fade before Lose runs one second later.
    /// </summary>
    public static void LoseGame()
    {
        Instance.Invoke("Lose", 1f);
        Instance.IsWinning = true;
        GameOverFader.StartFade(true);
    }

    public void Lose()
    {
        ClearAll();
        MusicManager.Stop();
        Instance.LosePanel.SetActive(true);
    }

    public void WinGame()
    {
        ClearAll();
        // endTime is set only on a win, so GameTime measures from StartGame to WinGame.
        endTime = Time.time;
        MusicManager.Stop();
        WinPanel.SetActive(true);
    }

    public void IncreaseStage()
    {
        // Wraps around: with three CSVs, stage 2 goes to 0.
        StageIndex = (StageIndex + 1) % gameCSVs.Length;
    }
    public void DecreaseStage()
    {
        // Adding the length keeps the operand non-negative, because C#'s % keeps the sign of its
        // left operand: from 0 with three CSVs, (0 - 1 + 3) % 3 = 2.
        StageIndex = (StageIndex - 1 + gameCSVs.Length) % gameCSVs.Length;
    }

    /// <summary>
    /// Destroys every child of wordCanvas, including panels still referenced by currentPanel and
    /// sidePanels; Unity's overloaded null checks in DrawFirstRoom treat those destroyed panels as
    /// null afterwards.
    /// </summary>
    public void ClearAll()
    {
        foreach (Transform child in wordCanvas)
        {
            Destroy(child.gameObject);
        }
    }
}
