/*
 * Fades a word tile in while the player is within activeRadius and out otherwise, sliding the text
 * down toward bottomY as it fades. Once Vanish is called the tile only fades out, and it destroys
 * itself on reaching zero alpha.
 */
using TMPro;
using UnityEngine;

public class WordThing : MonoBehaviour
{
    [SerializeField] private float activeRadius = 150.0f;
    public float fadeTime = 0.5f;

    [SerializeField] private float bottomY = -75.0f;
    
    public TextMeshProUGUI text;

    private bool active;
    private bool vanishing;

    private void Update() {
        Vector3 position = Player.instance.transform.position;
        if (Vector3.Distance(transform.position, position) < activeRadius) {
            active = true;
         } else {
             active = false;
        }

        if (vanishing) {
            active = false;
        }

        Color color = text.color;
        if (active && text.color.a < 1.0f) {
            // Alpha moves by fadeTime per second, so with 0.5 a full fade takes two seconds.
            color.a += fadeTime * Time.deltaTime;
            if (color.a > 1)
            {
                color.a = 1;
            }

            text.color = color;
        }
        else if (!active && text.color.a > 0.0f)
        {
            color.a -= fadeTime * Time.deltaTime;
            if (color.a < 0.0f)
            {
                color.a = 0.0f;

                // Only a vanishing tile is destroyed at zero; a tile that merely left the radius
                // stays to fade back in.
                if (vanishing) {
                    Destroy(gameObject);
                }
            }

            text.color = color;
        }

        // Offset
        Vector3 textPos = text.transform.position;
        // Fully visible text sits at world y 0 and fully faded text at bottomY; at alpha 0.5 with
        // bottomY -75 it is at -37.5.
        textPos.y = (1.0f - color.a) * bottomY;
        text.transform.position = textPos;
    }

    public void SetColor(Color color) {
        // Keeps the current alpha so a tint does not reset the fade.
        float alpha = text.color.a;
        color.a = alpha;
        text.color = color;
    }

    public void Vanish() {
        vanishing = true;
    }
}
