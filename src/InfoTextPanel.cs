/*
 * Slides a text banner down from its starting height, keeps it for showTime seconds, then slides
 * it back up. Other code reaches it through the static Instance set in Awake.
 */
using UnityEngine;
using TMPro;

public class InfoTextPanel : MonoBehaviour
{
    [SerializeField] private float showTime = 5f;
    [SerializeField] private float moveSpeed = 1f;

    private float startingY;
    private RectTransform rt;

    [SerializeField] private float distanceToDrop;

    public static InfoTextPanel Instance { get; private set; }
    [SerializeField] private TextMeshProUGUI text;

    /// <summary>
    /// Update moves the banner down while showing and up while hiding, clamping at startingY -
    /// distanceToDrop and at startingY. With moveSpeed 1 and distanceToDrop 2, each slide takes two
    /// seconds.
    /// </summary>
    private bool hiding;
    private bool showing;

    private void Awake()
    {
        Instance = this;
        rt = GetComponent<RectTransform>();
        startingY = rt.localPosition.y;
    }

    private void Update()
    {
        var rtp = rt.localPosition;

        if (hiding)
        {
            rtp.y += moveSpeed * Time.deltaTime;
            if (rtp.y > startingY)
            {
                rtp.y = startingY;
                hiding = false;
            }
        }

        if (showing)
        {
            rtp.y -= moveSpeed * Time.deltaTime;
            if (rtp.y < startingY - distanceToDrop)
            {
                rtp.y = startingY - distanceToDrop;
                showing = false; 
            }
        }

        rt.localPosition = rtp;

    }

    void DisplayBanner(string newString)
    {
        // Cancels every pending Invoke on this component, including a scheduled Hide or escape
        // hint, so each new banner runs on its own showTime.
        CancelInvoke();
        text.text = newString;
        var rtp = rt.localPosition;
        rtp.y = startingY;
        rt.localPosition = rtp;
        showing = true;
        Invoke(nameof(Hide), showTime);
    }

    private void Hide()
    {
        hiding = true;
    }

    public void ShowMoveHint()
    {
        DisplayBanner("W/A/S/D OR ARROW KEYS TO MOVE");
    }

    public void ShowEscapeHint()
    {
        DisplayBanner("PRESS ESCAPE TO GIVE UP");
    }

    public void ShowDeadEndHint()
    {
        DisplayBanner("HINT: IT'S NOT THIS WAY");
        // Queued again because DisplayBanner has just cancelled any earlier escape hint.
        Invoke(nameof(ShowEscapeHint), showTime + 2f);
    }
}
