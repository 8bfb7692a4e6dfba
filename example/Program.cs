using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// The host: does the Unity player's part (scenes, frames, a player's hands and eyes) and leaves
/// everything else to the game. Commands come one a line on standard input:
/// tap NAME [X Y] | press NAME | release NAME | drag NAME DX DY | click X Y | key KEYCODE | wait SECONDS | show | quit
/// (a tap lands on the object's centre, or at screen pixel X Y of the 960x640 screen; click X Y taps the
/// game world there). The argument "NetTest" starts the developers' network panel scene instead of scene 0.
/// </summary>
public static class Program
{
    const float FrameTime = 1f / 30f;

    // Frames run after each command so that its results show.
    const int SettleFrames = 3;

    public static void Main(string[] args)
    {
        Engine.ResourcesPath = FindResources();
        Scenes.Register();
        Engine.LoadScene(args.Length > 0 && args[0] == "NetTest" ? Scenes.NetTestScene : 0);
        Run(SettleFrames);

        string line;
        while (!Engine.Quitting && (line = Console.In.ReadLine()) != null)
        {
            string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            if (words[0] == "quit")
            {
                break;
            }
            try
            {
                Do(words);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(line + ": " + ex.Message);
            }
        }
        if (!Engine.Quitting)
        {
            Application.Quit();
        }
    }

    public static void Do(string[] words)
    {
        switch (words[0])
        {
            case "tap":
                // A button of an OnGUI panel by its label, else an object.
                if (Engine.PressButton(words[1]))
                {
                    break;
                }
                if (words.Length > 3)
                {
                    UICamera.Tap(Find(words[1]), new Vector2(Number(words[2]), Number(words[3])));
                }
                else
                {
                    UICamera.Tap(Find(words[1]));
                }
                break;
            case "press":
                UICamera.Press(Find(words[1]), true);
                break;
            case "release":
                UICamera.Press(Find(words[1]), false);
                break;
            case "drag":
                UICamera.Drag(Find(words[1]), new Vector2(Number(words[2]), Number(words[3])));
                break;
            case "click":
                // A tap on the game at a screen point (pixels from the bottom left).
                Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0f);
                Engine.PressKey(KeyCode.Mouse0);
                break;
            case "key":
                Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                break;
            case "wait":
                Run((int)Math.Round(Number(words[1]) / FrameTime));
                return;
            case "show":
                Show();
                return;
            default:
                throw new ArgumentException("commands: tap NAME [X Y] | press NAME | release NAME | drag NAME DX DY | click X Y | key KEYCODE | wait SECONDS | show | quit");
        }
        Run(SettleFrames);
    }

    static void Run(int frames)
    {
        for (int i = 0; i < frames && !Engine.Quitting; i++)
        {
            Engine.Step(FrameTime);
            // A frame takes real time on a device: server replies arrive between frames.
            Thread.Sleep(1);
        }
    }

    static float Number(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    // An object by name or by the end of its path ("Login/startGame"); an active one if any.
    static GameObject Find(string name)
    {
        GameObject found = null;
        foreach (GameObject go in Engine.AllObjects)
        {
            string path = PathOf(go);
            if (path == name || path.EndsWith("/" + name, StringComparison.Ordinal))
            {
                if (go.activeInHierarchy)
                {
                    return go;
                }
                found = found ?? go;
            }
        }
        if (found == null)
        {
            throw new ArgumentException("no object named " + name);
        }
        return found;
    }

    static string PathOf(GameObject go)
    {
        string path = go.name;
        for (Transform t = go.transform.parent; t != null; t = t.parent)
        {
            path = t.name + "/" + path;
        }
        return path;
    }

    // The open screens, each with its shown texts, sprites (and a gray tint), textures, slider
    // values, panel (and list scroll) positions and button states.
    static void Show()
    {
        if (Engine.GUIControls.Count > 0)
        {
            Console.WriteLine("[OnGUI] " + string.Join(" ", Engine.GUIControls).Replace("\n", "\\n"));
        }
        foreach (GameObject go in Engine.AllObjects)
        {
            if (!go.activeInHierarchy || go.GetComponent<UIBase>() == null)
            {
                continue;
            }
            string root = PathOf(go) + "/";
            Console.WriteLine("[" + go.GetComponent<UIBase>().GetType().Name + "] " + PathOf(go));
            // Widgets under one parent share a line: "parent: name state, name state".
            Transform group = null;
            StringBuilder line = new StringBuilder();
            foreach (GameObject child in Engine.AllObjects)
            {
                string path = PathOf(child);
                string state = child.activeInHierarchy && path.StartsWith(root, StringComparison.Ordinal) ? Describe(child) : "";
                if (state.Length == 0)
                {
                    continue;
                }
                path = path.Substring(root.Length);
                int cut = path.LastIndexOf('/');
                if (child.transform.parent != group || cut < 0)
                {
                    Flush(line);
                    group = child.transform.parent;
                    line.Append("  " + (cut < 0 ? "" : path.Substring(0, cut) + ": "));
                }
                else
                {
                    line.Append(", ");
                }
                line.Append(child.name + state);
            }
            Flush(line);
        }
        // The running character: where it is and what it does.
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        PlayerMoveCtrl move = player == null ? null : player.GetComponent<PlayerMoveCtrl>();
        if (move != null)
        {
            Vector3 p = player.transform.position;
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[Player] {0:0.0} {1:0.0} {2}", p.x, p.y, move.State));
        }
        foreach (GameObject go in Engine.AllObjects)
        {
            if (go.activeInHierarchy && go.GetComponent<AIBase>() != null)
            {
                Vector3 p = go.transform.position;
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[Monster] {0:0.0} {1:0.0}", p.x, p.y));
            }
            if (go.activeInHierarchy && go.GetComponent<DynamicItem>() != null)
            {
                Vector3 p = go.transform.position;
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[Block] {0} {1:0.0} {2:0.0}", go.name, p.x, p.y));
            }
        }
        // The run's scene items per screen, each with how many pieces (coins) it holds.
        foreach (GameObject go in Engine.AllObjects)
        {
            if (go.activeInHierarchy && go.GetComponent<SceneItemsManager>() != null)
            {
                StringBuilder items = new StringBuilder("[Items] " + go.name + ":");
                foreach (Transform type in go.transform)
                {
                    foreach (Transform item in type)
                    {
                        items.Append(" " + item.name + " " + item.childCount + (item.gameObject.activeInHierarchy ? "" : " (hidden)") + ",");
                    }
                }
                Console.WriteLine(items.ToString().TrimEnd(','));
            }
        }
        // The effects, each with the frame its sprite sheet shows; a stopped sheet holds its frame.
        foreach (GameObject go in Engine.AllObjects)
        {
            SpriteAnimation sheet = go.activeInHierarchy && go.GetComponent<ParticlePlay>() != null ? go.GetComponentInChildren<SpriteAnimation>() : null;
            if (sheet != null && sheet.material != null)
            {
                Vector2 cell = sheet.material.GetTextureOffset("_MainTex");
                int frame = (int)Math.Round(cell.y * sheet.Row) * sheet.Col + (int)Math.Round(cell.x * sheet.Col);
                Console.WriteLine("[Effect] " + go.name + " frame " + frame + (sheet.enabled ? "" : " (stopped)"));
            }
        }
        Console.Out.Flush();
    }

    static void Flush(StringBuilder line)
    {
        if (line.Length > 0)
        {
            Console.WriteLine(line.ToString());
            line.Clear();
        }
    }

    static string Describe(GameObject go)
    {
        StringBuilder state = new StringBuilder();
        UILabel label = go.GetComponent<UILabel>();
        if (label != null && !string.IsNullOrEmpty(label.text))
        {
            state.Append(" \"" + label.text.Replace("\n", "\\n") + "\"");
        }
        UISprite sprite = go.GetComponent<UISprite>();
        if (sprite != null && !string.IsNullOrEmpty(sprite.spriteName))
        {
            state.Append(" [" + sprite.spriteName + "]" + (sprite.color == Color.gray ? " (gray)" : ""));
        }
        UITexture texture = go.GetComponent<UITexture>();
        if (texture != null && texture.mainTexture != null && !string.IsNullOrEmpty(texture.mainTexture.name))
        {
            state.Append(" <" + texture.mainTexture.name + ">");
        }
        UISlider slider = go.GetComponent<UISlider>();
        if (slider != null)
        {
            state.Append(" =" + slider.sliderValue.ToString("0.###", CultureInfo.InvariantCulture));
        }
        Component panel = (Component)go.GetComponent<UIDraggablePanel>() ?? go.GetComponent<UIPanel>();
        if (panel != null)
        {
            state.Append(" x=" + panel.transform.localPosition.x.ToString(CultureInfo.InvariantCulture));
        }
        UIImageButton button = go.GetComponent<UIImageButton>();
        if (button != null)
        {
            state.Append(button.isEnabled ? " (enabled)" : " (disabled)");
        }
        return state.ToString();
    }

    // The Resources folder: the first folder above the working folder or the executable that
    // holds Resources/Config.
    public static string FindResources()
    {
        foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
        {
            for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                if (Directory.Exists(Path.Combine(dir.FullName, "Resources", "Config")))
                {
                    return Path.Combine(dir.FullName, "Resources");
                }
            }
        }
        throw new DirectoryNotFoundException("no Resources/Config above " + Directory.GetCurrentDirectory());
    }
}
