// The start: plays the engine's part for the game's scripts. It registers the scenes, loads the
// first, runs frames and turns typed commands into input, one command a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
    /// <summary>
    /// Takes the scene from the first argument, else "Constellations", and feeds each input line to
    /// Host.Run until input ends or Run returns false; only the end-of-input path calls Engine.Quit
    /// here, since Run has already called it for quit.
    /// </summary>
    public static void Main(string[] args)
    {
        Host.Start(args.Length > 0 ? args[0] : "Constellations");
        string line;
        while ((line = Console.ReadLine()) != null)
            if (!Host.Run(line))
                return;
        Engine.Quit();
    }
}

public static class Host
{
    /// <summary>
    /// True from the first drag until the next release, so ShotControl gets one OnPointerDown per
    /// drag and gets OnPointerUp only when a drag was begun.
    /// </summary>
    private static bool _fingerDown;

    // Loads the scene and runs 60 frames.
    public static void Start(string scene)
    {
        _fingerDown = false;
        // Names layers 11 and 14, the numbers that Scenes gives to walls and to the moving wall.
        Engine.LayerNames[11] = "Walls";
        Engine.LayerNames[14] = "Moving Walls";
        // Scenes must be registered before LoadScene can find one by name.
        Scenes.Register();
        SceneManager.LoadScene(scene);
        Frames(60);
    }

    // Runs one command; false after quit.
    public static bool Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return true;
        // Every word after the command becomes a number, read with the invariant culture; a word
        // that does not parse gives 0, so "drag 10 x" gives [10, 0]. Commands that read numbers[0]
        // or numbers[1] need that many words, or the index throws.
        float[] numbers = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0).ToArray();
        switch (words[0])
        {
            case "frames":
                // The cast truncates toward zero: "frames 2.9" runs 2 frames.
                Frames((int)numbers[0]);
                break;
            case "click":
                // The other words are rejoined with single spaces, so names with spaces work.
                Click(string.Join(" ", words.Skip(1)));
                break;
            case "drag":
                // Holds one finger at the screen centre, moving by DX DY for this frame; repeated
                // drags keep it down and send OnPointerDown only the first time.
                var shotControl = GameObject.Find("Shot Control").GetComponent<ShotControl>();
                if (!_fingerDown)
                    shotControl.OnPointerDown(new PointerEventData { pointerId = 0 });
                _fingerDown = true;
                Touches(new[] { Screen.width / 2f, Screen.height / 2f, numbers[0], numbers[1] });
                Engine.Frame();
                break;
            case "release":
                if (_fingerDown)
                    GameObject.Find("Shot Control").GetComponent<ShotControl>().OnPointerUp(new PointerEventData { pointerId = 0 });
                _fingerDown = false;
                // Touches are cleared even when no drag was in progress.
                Input.touchList.Clear();
                Engine.Frame();
                break;
            case "touch":
                // These touches last exactly one frame.
                Touches(numbers);
                Engine.Frame();
                Input.touchList.Clear();
                break;
            case "key":
                // The name must match a KeyCode member exactly, or Enum.Parse throws; the key is
                // held for one frame only.
                Input.heldKeys.Add(Enum.Parse<KeyCode>(words[1]));
                Engine.Frame();
                Input.heldKeys.Clear();
                break;
            case "mouse":
                Input.mouseButtons[0] = true;
                Input.mousePosition = new Vector3(numbers[0], numbers[1], 0);
                Engine.Frame();
                Input.mouseButtons[0] = false;
                break;
            case "show":
                Show();
                break;
            case "pause":
                Engine.Pause(true);
                break;
            case "quit":
                Engine.Quit();
                return false;
            default:
                Console.WriteLine("unknown command: " + line);
                break;
        }
        return true;
    }

    private static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            Engine.Frame();
    }

    // Moving touches from groups of X Y DX DY.
    private static void Touches(float[] numbers)
    {
        Input.touchList.Clear();
        // Only full groups of four count: with six numbers, one touch is made and the last two are
        // ignored.
        for (int i = 0; i + 3 < numbers.Length; i += 4)
            Input.touchList.Add(new Touch { position = new Vector2(numbers[i], numbers[i + 1]), deltaPosition = new Vector2(numbers[i + 2], numbers[i + 3]), phase = TouchPhase.Moved });
    }

    private static void Click(string name)
    {
        // A Button comes first and is clicked only when interactable; any other object gets
        // OnPointerClick from its first IPointerClickHandler, and nothing happens when it has
        // none.
        GameObject target = GameObject.Find(name);
        if (target == null)
            Console.WriteLine("no active object named " + name);
        else if (target.GetComponent<Button>() is Button button)
        {
            if (button.interactable)
                button.onClick.Invoke();
            else
                Console.WriteLine(name + " is not interactable");
        }
        else
            target.GetComponent<IPointerClickHandler>()?.OnPointerClick(new PointerEventData());
    }

    private static void Show()
    {
        Console.WriteLine("scene " + SceneManager.GetActiveScene().name);
        // One line per active object, indented two spaces per ancestor, with its world position
        // and every component but Transform, whose position is already printed.
        foreach (GameObject go in Engine.ActiveObjects())
        {
            int depth = 0;
            for (Transform t = go.transform.parent; t != null; t = t.parent)
                depth++;
            var parts = go.GetComponents<Component>().Where(c => !(c is Transform)).Select(Describe);
            Console.WriteLine(new string(' ', 2 * depth) + go.name + " " + Format(go.transform.position) + " " + string.Join(" ", parts));
        }
    }

    private static string Describe(Component c)
    {
        var values = new List<string>();
        // Lists public instance fields of plain types or Sprite, then plain public properties not
        // declared on Component or Object, then an Animator's current parameters, as Name{a=1,
        // b=x}.
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            if (Plain(f.FieldType) || f.FieldType == typeof(Sprite))
                values.Add(f.Name + "=" + Format(f.GetValue(c)));
        foreach (PropertyInfo p in c.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            if (p.DeclaringType != typeof(Component) && p.DeclaringType != typeof(Object) && Plain(p.PropertyType))
                values.Add(p.Name + "=" + Format(p.GetValue(c)));
        if (c is Animator animator)
            values.AddRange(animator.parameters.Select(v => v.Key + "=" + v.Value));
        return c.GetType().Name + "{" + string.Join(", ", values) + "}";
    }

    private static bool Plain(Type t) =>
        t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Color);

    /// <summary>
    /// Unity objects print by name, floats with at most two decimals (1.234 gives 1.23, 2 gives 2),
    /// and newlines as \n so each object stays on one line.
    /// </summary>
    private static string Format(object value) => value switch
    {
        null => "null",
        Object o => o.name,
        float f => f.ToString("0.##", CultureInfo.InvariantCulture),
        string s => s.Replace("\n", "\\n"),
        Vector3 v => "(" + Format(v.x) + ", " + Format(v.y) + ", " + Format(v.z) + ")",
        Vector2 v => "(" + Format(v.x) + ", " + Format(v.y) + ")",
        Color c => "(" + Format(c.r) + ", " + Format(c.g) + ", " + Format(c.b) + ", " + Format(c.a) + ")",
        _ => value.ToString()
    };
}
