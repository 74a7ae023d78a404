// The host's part of the game, as the Unity editor and player would do it: builds the scenes the
// editor would hold (in code, not as scene files), runs them on the engine stand-in in stubs/,
// takes typed commands and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Each scene is built under one root that stays inactive while the factories add objects and fill
/// their fields, so no Awake or OnEnable runs on half-set behaviours; Begin then activates the root
/// and runs the first frame, after which Command steps the shared FrameLoop and Screen reads the
/// hierarchy back as text.
/// </summary>
public class Scene
{
    /// <summary>UI that lies above this height is off the top of the screen.</summary>
    private const float ScreenTop = 300;

    private static readonly Dictionary<string, KeyCode> Keys = new Dictionary<string, KeyCode>
    {
        ["w"] = KeyCode.W, ["a"] = KeyCode.A, ["s"] = KeyCode.S, ["d"] = KeyCode.D, ["esc"] = KeyCode.Escape,
        ["up"] = KeyCode.UpArrow, ["down"] = KeyCode.DownArrow, ["left"] = KeyCode.LeftArrow, ["right"] = KeyCode.RightArrow,
    };

    private readonly GameObject root;
    /// <summary>
    /// Set only by Better; Screen prints the player and music lines only when this is not null, so
    /// the cheap scene shows neither.
    /// </summary>
    private Animator playerSprite;
    private AudioSource music;

    /// <summary>The walking game's word canvas, where the rooms are tiled.</summary>
    public Transform Words { get; private set; }

    /// <summary>Drops the last scene; the new one is built inactive, its fields set, then started.</summary>
    private Scene()
    {
        // Marks every object of an earlier scene destroyed, so it compares equal to null and is no
        // longer stepped, and sets Time.time back to 0.
        FrameLoop.Clear();
        root = new GameObject("scene");
        // Behaviours added under the inactive root get neither Awake nor OnEnable until Begin, so
        // Set can fill their fields first.
        root.SetActive(false);
    }

    /// <summary>
    /// Builds start, game, win and lose panels with a CheapGameManager whose fields are filled by
    /// name; only the start panel is left showing.
    /// </summary>
    public static Scene Cheap()
    {
        var s = new Scene();
        var manager = s.Add("manager", null, typeof(CheapGameManager)).GetComponent<CheapGameManager>();
        var startPanel = s.Add("start panel", null);
        s.Button("start", startPanel, manager.StartGame);
        var gamePanel = s.Add("game panel", null);
        // The names must match the manager's own field names exactly; a name GetField cannot find
        // makes Set throw.
        Set(manager, ("gameCSV", Stage("weather")), ("currentText", s.Text("current", gamePanel)),
            ("destinationText", s.Text("destination", gamePanel)), ("startPanel", startPanel), ("gamePanel", gamePanel));
        // This order is the order of the buttons in the hierarchy and so on the screen.
        foreach (Direction dir in new[] { Direction.WEST, Direction.NORTH, Direction.EAST, Direction.SOUTH })
        {
            // Named after the lowercased direction, e.g. WEST gives a button west stored in the
            // field westButton; no listener is added here.
            var way = s.Button(dir.ToString().ToLower(), gamePanel, null).gameObject;
            Set(manager, (dir.ToString().ToLower() + "Button", Set(way.AddComponent<CheapMazeButton>(), ("text", s.Text("label", way)), ("dir", dir))));
        }
        var winPanel = s.Add("win panel", null);
        Set(manager, ("winPathText", s.Text("route", winPanel)), ("winPanel", winPanel));
        s.Button("again", winPanel, manager.StartGame);
        var losePanel = s.Add("lose panel", null);
        Set(manager, ("losePanel", losePanel));
        // Hidden while the root is still inactive: waking skips objects whose own activeSelf is
        // false, so their behaviours stay asleep after Begin until they are shown.
        gamePanel.SetActive(false);
        winPanel.SetActive(false);
        losePanel.SetActive(false);
        return s.Begin();
    }

    /// <summary>
    /// Builds the walking game: a player body, word and room prefabs under a hidden holder, the
    /// title, intro, hint, win, lose and fade UI, and a BetterGameManager wired to all of them.
    /// </summary>
    public static Scene Better()
    {
        var s = new Scene();
        var manager = s.Add("manager", null, typeof(BetterGameManager)).GetComponent<BetterGameManager>();
        s.music = s.Add("music", null, typeof(AudioSource), typeof(MusicManager)).GetComponent<AudioSource>();
        var player = s.Add("player", null, typeof(Rigidbody));
        s.playerSprite = s.Add("sprite", player, typeof(Animator)).GetComponent<Animator>();
        // Crosses a 100-wide room in two seconds.
        Set(player.AddComponent<Player>(), ("animator", s.playerSprite), ("moveSpeed", 50f));
        s.Words = s.Add("words", null).transform;

        // Prefab assets lie outside the scene: here under an inactive holder.
        var prefabs = s.Add("prefabs", null);
        // Only the holder is inactive; word and room keep activeSelf true, so clones made from
        // them start active, while the originals never wake, update or count as live colliders.
        prefabs.SetActive(false);
        var word = s.Add("word", prefabs, typeof(RectTransform), typeof(TextMeshProUGUI), typeof(WordThing));
        ((RectTransform)word.transform).sizeDelta = new Vector2(10, 10);
        word.GetComponent<WordThing>().text = word.GetComponent<TextMeshProUGUI>();
        // Alpha 0, so Screen leaves out each word text until something raises its alpha.
        word.GetComponent<TextMeshProUGUI>().color = new Color(1, 1, 1, 0);
        var room = s.Add("room", prefabs, typeof(RectTransform), typeof(WordPanel));
        ((RectTransform)room.transform).sizeDelta = new Vector2(100, 100);
        var walls = new BoxCollider[4];
        var bumpers = new RectTransform[4];
        for (int i = 0; i < 4; i++)
        {
            walls[i] = s.Add("wall", room, typeof(BoxCollider)).GetComponent<BoxCollider>();
            // The walls start inactive and so block nothing; the bumpers stay active, so in a room
            // cloned into the live scene they can block the player like any active 10-unit box.
            walls[i].gameObject.SetActive(false);
            var bumper = s.Add("bumper", room, typeof(RectTransform), typeof(BoxCollider));
            bumper.GetComponent<BoxCollider>().size = new Vector3(10, 10, 10);
            bumpers[i] = (RectTransform)bumper.transform;
        }
        // Instantiate remaps these arrays, so each cloned room holds its own walls and bumpers,
        // not the prefab's.
        Set(room.GetComponent<WordPanel>(), ("wordThingPrefab", word.GetComponent<WordThing>()), ("bounds", walls), ("bumpers", bumpers));

        var ui = s.Add("ui", null, typeof(RectTransform));
        var title = s.Add("title panel", ui);
        s.Add("title", title, typeof(TextMeshProUGUI), typeof(TitleText));
        s.Button("prev", title, manager.DecreaseStage);
        s.Button("next", title, manager.IncreaseStage);
        var butFirst = s.Add("but first", ui, typeof(ButFirstPanel));
        // Showing the but-first panel wakes its behaviours, since it was inactive under an active
        // parent.
        s.Button("play", title, () => { title.SetActive(false); butFirst.SetActive(true); });
        var intro = s.Text("intro", butFirst);
        var startWord = s.Add("start word", butFirst, typeof(TextMeshProUGUI), typeof(StartWordText));
        Set(startWord.GetComponent<StartWordText>(), ("text", startWord.GetComponent<TextMeshProUGUI>()));
        var black = s.Add("black", butFirst, typeof(Image));
        black.GetComponent<Image>().color = new Color(0, 0, 0);
        black.SetActive(false);
        Set(butFirst.GetComponent<ButFirstPanel>(), ("blackPanel", black), ("text", intro));
        var targetText = s.Text("target", ui);
        // The hint banner rests just above the screen and drops into it.
        var info = s.Add("info", ui, typeof(RectTransform), typeof(InfoTextPanel));
        // y 330 lies above ScreenTop 300, so the banner and its hint text, which sits at the
        // banner's height, stay off the listing until it moves to 300 or lower.
        info.transform.localPosition = new Vector3(0, ScreenTop + 30, 0);
        Set(info.GetComponent<InfoTextPanel>(), ("text", s.Text("hint", info)), ("distanceToDrop", 60f), ("moveSpeed", 120f));
        var winPanel = s.Add("win panel", ui, typeof(WinScreen));
        Set(winPanel.GetComponent<WinScreen>(), ("timeText", s.Text("time", winPanel)), ("stepsText", s.Text("steps", winPanel)));
        // Both the win and the lose panel have a button named menu; click takes the first
        // on-screen one in hierarchy order.
        s.Button("menu", winPanel, () => { winPanel.SetActive(false); title.SetActive(true); });
        var losePanel = s.Add("lose panel", ui);
        s.Text("label", losePanel, "YOU GAVE UP");
        s.Button("menu", losePanel, () => { losePanel.SetActive(false); title.SetActive(true); });
        var fader = s.Add("fader", ui, typeof(RectTransform), typeof(Image), typeof(GameOverFader));
        fader.GetComponent<Image>().color = new Color(0, 0, 0, 0);
        // Transparent at first, so the fader is listed only while a fade gives it alpha, e.g.
        // image fader 0.50 halfway in.
        Set(fader.GetComponent<GameOverFader>(), ("image", fader.GetComponent<Image>()), ("winColor", new Color(1, 1, 1)), ("loseColor", new Color(0.5f, 0, 0)));

        // The capitalised LosePanel and WinPanel must match the manager's field names; each Stage
        // reads its file now, so a missing file stops the build with an exception.
        Set(manager, ("gameCSVs", new[] { Stage("weather"), Stage("cats"), Stage("pizza") }),
            ("targets", new[] { "lingerie", "pyramids", "volcanoes" }), ("targetText", targetText),
            ("wordPanelPrefab", room.GetComponent<WordPanel>()), ("wordCanvas", s.Words),
            ("LosePanel", losePanel), ("WinPanel", winPanel), ("colors", new[] { new Color(1, 0.8f, 0.4f), new Color(0.4f, 0.8f, 1) }));
        butFirst.SetActive(false);
        winPanel.SetActive(false);
        losePanel.SetActive(false);
        return s.Begin();
    }

    /// <summary>
    /// Activating the root sends Awake then OnEnable to behaviours on active objects; the one frame
    /// then sends Start and the first Update, so the first screen shows time 0.02.
    /// </summary>
    private Scene Begin()
    {
        root.SetActive(true);
        FrameLoop.Frame();
        return this;
    }

    /// <summary>Runs a typed command and gives the screen after it, or a line saying what is wrong.</summary>
    public string Command(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float seconds = 0;
        // The last word must read as a number in the invariant culture: wait 1.5 gives 1.5, while
        // wait 1,5 fails and falls through to the help line.
        bool timed = words.Length >= 2 && float.TryParse(words[^1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds);
        switch (words.FirstOrDefault())
        {
            case "click" when words.Length == 2:
                Button button = Find(root.transform, words[1]);
                if (button == null)
                {
                    return "no button " + words[1] + " on the screen\n";
                }
                // A button that is found but not interactable is not clicked, yet a frame still
                // runs.
                if (button.interactable)
                {
                    button.onClick.Invoke();
                }
                // One frame after the click lets Start, Update and due Invokes react before the
                // screen is read.
                FrameLoop.Frame();
                break;
            case "wait" when words.Length == 2 && timed:
                // Rounds to whole 0.02 s frames: wait 1 runs 50 frames, wait 0.005 runs none.
                FrameLoop.Run(seconds);
                break;
            // The words between the command and the seconds are the keys, e.g. hold w d 2 holds W
            // and D for 100 frames; one unknown key turns the whole command into the help line.
            case "hold" when words.Length >= 3 && timed && words[1..^1].All(Keys.ContainsKey):
                FrameLoop.Hold(words[1..^1].Select(k => Keys[k]), seconds);
                break;
            default:
                return "commands: click NAME, wait SECONDS, hold KEYS SECONDS (keys: " + string.Join(" ", Keys.Keys) + "), quit\n";
        }
        return Screen();
    }

    /// <summary>
    /// The game time, then each text and image that shows and each button that can be clicked, in the
    /// hierarchy's order; identical texts once, with their count.
    /// </summary>
    public string Screen()
    {
        var items = new List<string>();
        Show(root.transform, items);
        var lines = new List<string> { "time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) };
        // GroupBy keeps the order of first appearance, so five identical texts become one line
        // ending in x5 where the first stood.
        lines.AddRange(items.GroupBy(i => i).Select(g => g.Count() > 1 ? g.Key + " x" + g.Count() : g.Key));
        if (playerSprite != null)
        {
            Vector3 p = Player.instance.transform.position;
            lines.Add(FormattableString.Invariant($"player at x {p.x:0.0} z {p.z:0.0}, {(playerSprite.GetBool("running") ? "running" : "standing")}"));
            lines.Add("music " + (music.isPlaying ? "playing" : "off"));
        }
        return string.Join("\n", lines) + "\n\n";
    }

    private static void Show(Transform t, List<string> items)
    {
        GameObject g = t.gameObject;
        // A hidden or too-high object hides its whole subtree; its children are not visited.
        if (!OnScreen(t))
        {
            return;
        }
        var text = g.GetComponent<TextMeshProUGUI>();
        if (text != null && text.color.a > 0 && text.text != "")
        {
            Color c = text.color;
            // Pure white prints bare; any other colour gets its RGB in hex with alpha left out,
            // e.g. (1, 0.8, 0.4) gives #FFCC66.
            items.Add(text.text + (c.r == 1 && c.g == 1 && c.b == 1 ? "" : $" #{(int)(c.r * 255):X2}{(int)(c.g * 255):X2}{(int)(c.b * 255):X2}"));
        }
        if (g.GetComponent<Button>()?.interactable == true)
        {
            items.Add("[" + g.name + "]");
        }
        var image = g.GetComponent<Image>();
        if (image != null && image.color.a > 0)
        {
            items.Add("image " + g.name + " " + image.color.a.ToString("0.00", CultureInfo.InvariantCulture));
        }
        foreach (Transform child in t)
        {
            Show(child, items);
        }
    }

    /// <summary>Active in the hierarchy and not above the top of the screen.</summary>
    private static bool OnScreen(Transform t) => t.gameObject.activeInHierarchy && t.position.y <= ScreenTop;

    private static Button Find(Transform t, string name)
    {
        // Uses the same pruning as Show, so only buttons on the screen can be clicked, though Find
        // also returns non-interactable ones.
        if (!OnScreen(t))
        {
            return null;
        }
        var button = t.gameObject.GetComponent<Button>();
        // Needs an exact name match; the first match in depth-first hierarchy order wins, since
        // the Select below is lazy and stops there.
        if (button != null && t.gameObject.name == name)
        {
            return button;
        }
        return t.Cast<Transform>().Select(child => Find(child, name)).FirstOrDefault(b => b != null);
    }

    private GameObject Add(string name, GameObject parent, params Type[] types)
    {
        // Only RectTransform goes to the constructor; the rest are added after parenting, because
        // a behaviour added to the still parentless, active object would wake at once, before its
        // fields are set.
        var g = new GameObject(name, types.Where(t => t == typeof(RectTransform)).ToArray());
        g.transform.SetParent((parent ?? root).transform, false);
        foreach (Type type in types.Where(t => t != typeof(RectTransform)))
        {
            g.AddComponent(type);
        }
        return g;
    }

    private TextMeshProUGUI Text(string name, GameObject parent, string text = "")
    {
        var tmp = Add(name, parent, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        tmp.text = text;
        return tmp;
    }

    /// <summary>A button whose onClick calls the listener, as a scene's persistent listener would.</summary>
    private Button Button(string name, GameObject parent, UnityAction onClick)
    {
        var button = Add(name, parent, typeof(Button)).GetComponent<Button>();
        if (onClick != null)
        {
            button.onClick.AddListener(onClick);
        }
        return button;
    }

    /// <summary>Sets serialized fields, as the editor's inspector does.</summary>
    private static T Set<T>(T target, params (string field, object value)[] fields)
    {
        foreach (var (field, value) in fields)
        {
            // Looks up instance fields on the runtime type, public or not; a private field
            // declared in a base class is not found, GetField then gives null and SetValue throws,
            // as it also does for a value of the wrong type.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }
        return target;
    }

    /// <summary>A stage file shipped beside the build, named after its start word.</summary>
    private static TextAsset Stage(string startWord) =>
        new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", startWord + ".tsv"))) { name = startWord };
}
