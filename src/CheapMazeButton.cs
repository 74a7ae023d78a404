/*
 * Shows the word in one fixed direction from the current maze step and moves there when clicked.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class CheapMazeButton : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI text;
    [SerializeField] private Direction dir;
    [SerializeField] private Button button;

    private void Awake()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(Move);
    }
    public void SetText(string newText)
    {
        text.text = newText;
    }
    public void Refresh()
    {
        text.text = MazeManager.CurrentStep.WordAt(dir).ToUpper();

        // An empty word, which WordAt returns for a direction it cannot map, disables the button.
        if (text.text == "")
        {
            button.interactable = false;
            return;
        }
        button.interactable = true;
    }

    private void Move()
    {
        MazeManager.MoveTo(dir);
    }
}
