/*
 * Tiles a word across a rectangular panel in rows, repeating it edge to edge from either the right
 * or the left side, and records how far each row's last tile spills past the far edge. Even and
 * odd rows keep separate offsets, so DrawWords can shift odd rows by half a word for a staggered
 * pattern. The overflow values are exposed as properties so they can be passed as the incoming
 * offsets of another draw. Four colliders around the edges act as walls, switched on only where
 * the maze's current step has no word in that direction, and Vanish fades every tile before
 * destroying the panel.
 */
using System.Collections.Generic;
using UnityEngine;

public class WordPanel : MonoBehaviour
{
    /// <summary>
    /// Caps each row's inner loop at 501 tiles.
    /// </summary>
    private const int FAILSAFE = 500;

    [SerializeField] private WordThing wordThingPrefab;

    [SerializeField] private float boundWidth = 10.0f;

    [SerializeField] private BoxCollider[] bounds;
    [SerializeField] private RectTransform[] bumpers;

    /// <summary>
    /// Every tile created by the draw methods; Vanish and SetColor work through this list.
    /// </summary>
    private List<WordThing> wordThings;

    private RectTransform panelRect;

    /// <summary>
    /// Awake prepares panelRect and the list before any draw call, since both are needed there.
    /// </summary>
    private void Awake() {
        panelRect = GetComponent<RectTransform>();
        wordThings = new List<WordThing>();
        InitializeBounds();
    }

    /// <summary>
    /// Builds four walls just outside the panel in WEST, NORTH, EAST, SOUTH order so index i
    /// matches Direction i in RefreshBounds, and puts the bumpers at the four corners. Both axes
    /// use the width, so the layout fits a square panel. With width 100 and boundWidth 10, walls
    /// are centred 55 from the middle and 120 long, overlapping at the corners.
    /// </summary>
    public void InitializeBounds() {
        float panelWidth = panelRect.rect.width;
        float offset = panelWidth / 2 + boundWidth / 2;
        float longSide = panelWidth + 2 * boundWidth;

        bounds[0].center = new Vector3(offset * -1, 0, 0);
        bounds[1].center = new Vector3(0, offset, 0);
        bounds[2].center = new Vector3(offset, 0, 0);
        bounds[3].center = new Vector3(0, offset * -1, 0);
        bounds[0].size = new Vector3(boundWidth, longSide, boundWidth);
        bounds[1].size = new Vector3(longSide, boundWidth, boundWidth);
        bounds[2].size = new Vector3(boundWidth, longSide, boundWidth);
        bounds[3].size = new Vector3(longSide, boundWidth, boundWidth);

        bumpers[0].localPosition = new Vector3(-panelWidth / 2, panelWidth / 2, 0);
        bumpers[1].localPosition = new Vector3(panelWidth / 2, panelWidth / 2, 0);
        bumpers[2].localPosition = new Vector3(panelWidth / 2, -panelWidth / 2, 0);
        bumpers[3].localPosition = new Vector3(-panelWidth / 2, -panelWidth / 2, 0);
    }

    /// <summary>
    /// Measures the word once with a throwaway tile, then draws from the right with even rows
    /// unshifted and odd rows shifted left by half the word's width.
    /// </summary>
    public void DrawWords(string word) {
        WordThing testInstance = Instantiate(wordThingPrefab, new Vector3(0, 0, 0), Quaternion.Euler(90, 0, 0), transform);
        testInstance.text.text = word.ToUpper();
        Rect testRect = testInstance.GetComponent<RectTransform>().rect;
        // Rect is a struct, so Set changes only this local copy; its width, the text's preferred
        // width plus 2, becomes the tile spacing.
        testRect.Set(testRect.x, testRect.y, testInstance.text.preferredWidth + 2.0f, testRect.height);
        float offset = testRect.width / 2;
        Debug.LogWarning("Offset is " + offset.ToString());
        Destroy(testInstance.gameObject);
        DrawWordsFromRight(word, 0, offset);
    }

    public float ZerothRightOverflow { get; private set; }
    public float FirstRightOverflow { get; private set; }
    /// <summary>
    /// Fills rows bottom to top, each starting at the right edge and stepping left one word width
    /// until a tile's centre would pass the left edge. Incoming overflow is how far text already
    /// reaches in from the right edge; it is negated and added, pushing the row's first tile inward
    /// by that much. With panel width 100, word width 20 and incoming 5, the first centre is 50 -
    /// 10 - 5 = 35. An empty word destroys the whole panel instead.
    /// </summary>
    public void DrawWordsFromRight(string word, float zerothIncomingRightOverflow, float firstIncomingRightOverflow) {
        if (word == "") {
            Destroy(gameObject);
            return;
        }

        ZerothRightOverflow = -zerothIncomingRightOverflow;
        FirstRightOverflow = -firstIncomingRightOverflow;
        
        WordThing testInstance = Instantiate(wordThingPrefab, new Vector3(0, 0, 0), Quaternion.Euler(90, 0, 0), transform);
        testInstance.text.text = word.ToUpper();
        Rect testRect = testInstance.GetComponent<RectTransform>().rect;
        testRect.Set(testRect.x, testRect.y, testInstance.text.preferredWidth + 2.0f, testRect.height);

        float textMargin;
        float x;
        // Row count is the panel height divided by the tile height, rounded up; each row's centre
        // sits half a row above its bottom.
        for (int i = 0; i * testRect.height < panelRect.rect.height; i++) {
            textMargin = -panelRect.rect.height / 2 + (i + 0.5f) * testRect.height;
            x = 0;

            for (int j = 0; j <= FAILSAFE; j++) {
                x = panelRect.rect.width / 2 - testRect.width / 2;
                x += (i % 2 == 0 ? ZerothRightOverflow : FirstRightOverflow);
                x -= testRect.width * j;
                if (x < -panelRect.rect.width / 2) {
                    break;
                }

                // Clones the measured template; the position passed here is in world space, so
                // localPosition is set next to place the tile in panel coordinates.
                WordThing instance = Instantiate(testInstance, new Vector3(x, 0, textMargin), Quaternion.Euler(90, 0, 0), transform);
                instance.transform.localPosition = new Vector3(x, textMargin, 0);
                wordThings.Add(instance);
            }

            // After the loop x is the first rejected centre, whose right edge equals the last
            // placed tile's left edge, so overflow is how far that last tile reaches past the left
            // wall, negative if it stops short. Later rows of the same parity overwrite earlier
            // ones.
            float leftWall = -panelRect.rect.width / 2;
            float xWithRect = x + testRect.width / 2;
            float overflow = leftWall - xWithRect;
            if (i % 2 == 0) {
                ZerothLeftOverflow = overflow;
            } else {
                FirstLeftOverflow = overflow;
            }
        }

        // The template is destroyed only after every clone has been made from it.
        Destroy(testInstance.gameObject);
    }

    public float ZerothLeftOverflow { get; private set; }
    public float FirstLeftOverflow { get; private set; }
    /// <summary>
    /// Mirror of DrawWordsFromRight: rows start at the left edge and step right, shift inward by
    /// the incoming left overflow, and record in the right-overflow properties how far each row's
    /// last tile reaches past the right wall.
    /// </summary>
    public void DrawWordsFromLeft(string word, float zerothIncomingLeftOverflow, float firstIncomingLeftOverflow) {
        if (word == "") {
            Destroy(gameObject);
            return;
        }

        ZerothLeftOverflow = -zerothIncomingLeftOverflow;
        FirstLeftOverflow = -firstIncomingLeftOverflow;
        
        WordThing testInstance = Instantiate(wordThingPrefab, new Vector3(0, 0, 0), Quaternion.Euler(90, 0, 0), transform);
        testInstance.text.text = word.ToUpper();
        Rect testRect = testInstance.GetComponent<RectTransform>().rect;
        testRect.Set(testRect.x, testRect.y, testInstance.text.preferredWidth + 2.0f, testRect.height);

        float textMargin;
        float x;
        for (int i = 0; i * testRect.height < panelRect.rect.height; i++) {
            textMargin = -panelRect.rect.height / 2 + (i + 0.5f) * testRect.height;
            x = 0;

            for (int j = 0; j <= FAILSAFE; j++) {
                x = -panelRect.rect.width / 2 + testRect.width / 2;
                x -= (i % 2 == 0 ? ZerothLeftOverflow : FirstLeftOverflow);
                x += testRect.width * j;
                if (x > panelRect.rect.width / 2) {
                    break;
                }

                WordThing instance = Instantiate(testInstance, new Vector3(x, 0, textMargin), Quaternion.Euler(90, 0, 0), transform);
                instance.transform.localPosition = new Vector3(x, textMargin, 0);
                wordThings.Add(instance);
            }

            float rightWall = panelRect.rect.width / 2;
            float xWithRect = x - testRect.width / 2;
            float overflow = xWithRect - rightWall;
            if (i % 2 == 0) {
                ZerothRightOverflow = overflow;
            } else {
                FirstRightOverflow = overflow;
            }
        }

        Destroy(testInstance.gameObject);
    }

    /// <summary>
    /// Activates wall i only when the current maze step has an empty word in Direction i, closing
    /// the panel on those sides.
    /// </summary>
    public void RefreshBounds() {
        for (int i = 0; i < 4; i++) {
            if (MazeManager.CurrentStep.WordAt((Direction)i) == "") {
                bounds[i].gameObject.SetActive(true);
            } else {
                bounds[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Waits the prefab's fadeTime seconds before destroying the panel; Invoke finds Die by name,
    /// so renaming Die stops the panel from being destroyed.
    /// </summary>
    public void Vanish() {
        foreach (WordThing wordThing in wordThings) {
            wordThing.Vanish();
        }
        Invoke("Die", wordThingPrefab.fadeTime);
    }

    public void Die() {
        Destroy(gameObject);
    }

    /// <summary>
    /// Applies only to tiles already drawn.
    /// </summary>
    public void SetColor(Color color) {
        foreach (WordThing wordThing in wordThings) {
            wordThing.SetColor(color);
        }
    }
}
