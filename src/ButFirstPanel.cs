/*
 * Plays a typewriter intro when enabled, adding one character of initialString every 0.05 s. After
 * a one-second pause it shows a black panel, starts BetterGameManager's round 1.5 s later, hides
 * the black panel and disables itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class ButFirstPanel : MonoBehaviour
{
    [SerializeField] private GameObject blackPanel;
    [SerializeField] private TextMeshProUGUI text;

    [SerializeField, Multiline]
    private string initialString = "but first we were\ntalking about...";

    private bool hasStarted = false;

    private void OnEnable()
    {
        // Resetting the text and hasStarted lets the intro replay each time the object is enabled
        // again.
        text.text = "";
        hasStarted = false;
        StartCoroutine(StartTalking());
    }

    private IEnumerator StartTalking()
    {
        while (!hasStarted)
        {
            if (text.text.Length < initialString.Length)
            {
                // The default 34-character string takes about 1.7 s to type.
                text.text = initialString.Substring(0, text.text.Length + 1);
            }
            else if (!hasStarted)
            {
                yield return new WaitForSeconds(1);
                blackPanel.SetActive(true);
                Invoke(nameof(StartGame), 1.5f);
                hasStarted = true;
                break;
            }


            yield return new WaitForSeconds(0.05f);
        }
    }

    private void StartGame()
    {
        Debug.Log("Starting!");
        blackPanel.SetActive(false);
        BetterGameManager.Instance.StartGame();
        gameObject.SetActive(false);
    }
}
