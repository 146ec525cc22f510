// Does the engine's part for the start and the tests: loads the scene, runs frames of 1/60 s, delivers taps,
// holds, drags, keys and tilt through the NGUI and input stand-ins, and prints what the screen shows.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

public class GameHost
{
    // The startup frames: GameManager spawns traffic and the startup objects after its first frames.
    public const float StartupSeconds = 1f;

    public GameHost()
    {
        EngineLoop.LoadScene(GameScene.Build);
        EngineLoop.Run(StartupSeconds);
    }

    public string Execute(string line)
    {
        var words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        try
        {
            switch (words[0])
            {
                case "tap": UICamera.Tap(Target(words[1])); break;
                case "hold": UICamera.Press(Target(words[1]), true); break;
                case "release": UICamera.Press(Target(words[1]), false); break;
                case "drag": UICamera.Drag(Target(words[1]), new Vector2(Number(words[2]), Number(words[3]))); break;
                case "key": Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true), words[2] == "down"); break;
                case "tilt": Input.SetAcceleration(new Vector3(Number(words[1]), Number(words[2]), Number(words[3]))); break;
                case "wait": EngineLoop.Run(Number(words[1])); return "";
                case "show": return Show();
                case "quit": Application.Quit(); return "";
                default: return "unknown command: " + words[0] + "\n";
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
        {
            return "bad command: " + line + " (" + e.Message + ")\n";
        }
        EngineLoop.Frame();
        return "";
    }

    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    // The active button whose action, toggle action or object name is the name given; a weapon cell by its name.
    public static GameObject Target(string name)
    {
        var found = UnityEngine.Object.FindObjectsOfType<ButtonHandler>().Where(b => b.ButtonActionType.ToString() == name).Select(b => b.gameObject)
            .Concat(UnityEngine.Object.FindObjectsOfType<ToggleButtonHandler>().Where(b => b.ButtonAction.ToString() == name).Select(b => b.gameObject))
            .Concat(UnityEngine.Object.FindObjectsOfType<WeaponIconHandler>().Where(w => w.Name != null && w.Name.text == name).Select(w => w.gameObject))
            .FirstOrDefault() ?? GameObject.Find(name);
        if (found == null) throw new ArgumentException("no active button or object named " + name);
        return found;
    }

    public static string Show()
    {
        var text = new StringBuilder();
        var screens = ScreenManager.Instance.ScreenObj.Select((o, i) => (o, i)).Where(s => s.o != null && s.o.activeInHierarchy)
            .Select(s => ((ScreenManager.ScreenType)s.i).ToString());
        text.AppendLine("screens: " + string.Join(", ", screens));
        var popup = MessagePopupManager.Instance;
        if (popup != null && popup.Container != null && popup.Container.activeInHierarchy)
            text.AppendLine("popup: " + popup.TitleLabel.text + " | " + popup.BodyLabel.text.Replace("\n", " / "));
        foreach (var label in UnityEngine.Object.FindObjectsOfType<UILabel>())
            if (label.isVisible && !string.IsNullOrEmpty(label.text)) text.AppendLine("  " + label.name + ": " + label.text.Replace("\n", " / "));
        foreach (var s in GUI.DrawnTexts) text.AppendLine("  gui: " + s);
        return text.ToString();
    }
}
