/*
 * Shows the current CSV's name in upper case on a TextMeshPro label whenever the object is
 * enabled.
 */
using TMPro;
using UnityEngine;

public class StartWordText : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI text;
    
    void Start()
    {
        // OnEnable runs before Start, so repeating it here fills the label if the manager did not
        // yet exist then.
        OnEnable();
    }

    private void OnEnable() {
        if (BetterGameManager.Instance != null) {
            text.text = BetterGameManager.Instance.CurrentCSV.name.ToUpper();
        }
    }
}
