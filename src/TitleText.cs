/*
 * Keeps a label showing the manager's current target in upper case, refreshing it on each index
 * change event and whenever the object is re-enabled.
 */
using System.ComponentModel.Design.Serialization;
using TMPro;
using UnityEngine;

public class TitleText : MonoBehaviour
{
    private TextMeshProUGUI text;
    
    void Start()
    {
        text = GetComponent<TextMeshProUGUI>();
        BetterGameManager.Instance.OnIndexChanged.AddListener(UpdateText);
        UpdateText();
    }

    private void OnEnable() {
        // On the first enable OnEnable runs before Start has fetched the component, so text is
        // still null here.
        if (text != null) {
            UpdateText();
        }
    }

    private void UpdateText() {
        text.text = BetterGameManager.Instance.CurrentTarget.ToUpper();
    }
}
