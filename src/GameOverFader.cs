using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GameOverFader : MonoBehaviour
{
    public static GameOverFader Instance { get; private set; }

    [SerializeField] private Image image;
    [SerializeField] private Color winColor;
    [SerializeField] private Color loseColor;
    [SerializeField] private float fadeTime = 1f;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Covers the screen in the lose or win colour over fadeTime, the time BetterGameManager waits
    /// before it clears the maze, then uncovers it again.
    /// </summary>
    public static void StartFade(bool lost)
    {
        Instance.StartCoroutine(Instance.Fade(lost ? Instance.loseColor : Instance.winColor));
    }

    private IEnumerator Fade(Color color)
    {
        for (float t = 0; t < 2 * fadeTime; t += Time.deltaTime)
        {
            color.a = 1 - Mathf.Abs(1 - t / fadeTime);
            image.color = color;
            yield return null;
        }
        color.a = 0;
        image.color = color;
    }
}
