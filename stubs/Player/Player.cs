// Stand-in for the engine's player, the host program: it builds the game's one scene, runs its
// frames (Start, Update, due Invokes, OnGUI, the clock, one-frame input) and feeds it the mouse,
// keys, touches and window size that the commands on stdin give, one a line. It does the host's
// part and no more; the game itself is the scripts in src/.
//   dotnet run --project stubs/Player -- [--platform NAME] [--size WxH] [--data DIR] [--resources DIR]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Plays the engine's host loop for one fixed scene: the constructor resets the engine's shared
/// static state and builds the objects, Frame steps each added script, and Command turns each stdin
/// line into input followed by one or more frames.
/// </summary>
public class Player
{
    readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
    bool started;
    int frame;

    public Player(params string[] args)
    {
        Application.platform = RuntimePlatform.WindowsPlayer;
        Application.persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ColoringBook");
        Application.quitRequested = false;
        Screen.width = 1024;
        Screen.height = 768;
        Resources.folders.Clear();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            string value = args[i + 1];
            switch (args[i])
            {
                case "--platform":
                    Application.platform = Enum.Parse<RuntimePlatform>(value);
                    break;
                case "--size":
                    string[] size = value.Split('x');
                    Screen.width = int.Parse(size[0]);
                    Screen.height = int.Parse(size[1]);
                    break;
                case "--data":
                    Application.persistentDataPath = value;
                    break;
                case "--resources":
                    Resources.folders.Add(value);
                    break;
                default:
                    throw new ArgumentException("unknown option " + args[i]);
            }
        }
        Resources.folders.Add(Path.Combine(AppContext.BaseDirectory, "Resources"));
        Time.realtimeSinceStartup = 0;
        Input.mousePosition = new Vector3();
        Input.mouseButton = Input.mouseButtonDown = Input.mouseButtonUp = false;
        Input.keys.Clear();
        Input.touches = new Touch[0];
        GUI.drawList.Clear();
        GameObject.all.Clear();
        BuildScene();
    }

    public bool Quit { get { return Application.quitRequested; } }

    public IReadOnlyList<KeyValuePair<string, Rect>> DrawList { get { return GUI.drawList; } }

    void BuildScene()
    {
        GameObject cameraObj = new GameObject("Main Camera");
        Camera camera = cameraObj.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 0, -10);
        camera.orthographicSize = 5;
        Camera.main = camera;

        GameObject background = new GameObject("PlaneBackground");
        background.AddComponent<MeshRenderer>().materials = new[] { new Material(), new Material() };
        Add<BackgroundComponent>(background);

        GameObject fill = new GameObject("PlaneFill");
        fill.AddComponent<MeshRenderer>();
        Add<PlaneFillComponent>(fill);

        new GameObject("PlanePageAntialiased").AddComponent<MeshRenderer>();

        GameObject sound = new GameObject("cbook_sound");
        sound.AddComponent<AudioSource>();
        Add<SoundsController>(sound);

        GameObject ui = new GameObject("UI");
        Add<AppUI>(ui).backgroundTexture = Resources.Load("Scene/background") as Texture;
        Add<TextureFloodFill>(ui);
        Add<PopupUI>(ui);
        CursorController cursor = Add<CursorController>(ui);
        cursor.cursorBrushColorTip = Resources.Load("Scene/cursor_brush_tip") as Texture2D;
        cursor.cursorPointer = Resources.Load("Scene/cursor_pointer") as Texture2D;
        Add<PageZoomController>(ui);
    }

    T Add<T>(GameObject gameObject) where T : MonoBehaviour, new()
    {
        T behaviour = gameObject.AddComponent<T>();
        behaviours.Add(behaviour);
        return behaviour;
    }

    /// <summary>One frame; none after Application.Quit.</summary>
    public void Frame()
    {
        if (Quit)
        {
            return;
        }
        if (!started)
        {
            started = true;
            behaviours.ForEach(b => b.Call("Start"));
        }
        behaviours.ForEach(b => b.Call("Update"));
        behaviours.ForEach(b => b.RunDueInvokes());
        GUI.drawList.Clear();
        behaviours.ForEach(b => b.Call("OnGUI"));

        frame++;
        // The clock moves a fixed 1/60 s per frame, so frame 60 reads 1.0, unlike Unity, whose
        // realtimeSinceStartup follows wall-clock time.
        Time.realtimeSinceStartup = frame / 60f;
        Input.mouseButtonDown = Input.mouseButtonUp = false;
        // A key counts as down for one frame only, because keys are cleared after every frame; in
        // Unity, GetKey stays true for as long as the key is held.
        Input.keys.Clear();
        List<Touch> touches = new List<Touch>();
        foreach (Touch touch in Input.touches)
        {
            if (touch.phase != TouchPhase.Ended)
            {
                touches.Add(new Touch { position = touch.position, phase = TouchPhase.Stationary });
            }
        }
        Input.touches = touches.ToArray();
    }

    /// <summary>Runs one command; points are window pixels from the top-left.</summary>
    public void Command(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return;
        }
        switch (words[0])
        {
            case "down":
                Mouse(words, true, true, false);
                break;
            case "move":
                Mouse(words, Input.mouseButton, false, false);
                break;
            case "up":
                Mouse(words, false, false, true);
                break;
            case "click":
                Mouse(words, true, true, false);
                Mouse(words, false, false, true);
                break;
            case "key":
                Input.keys.Add(Enum.Parse<KeyCode>(words[1]));
                Frame();
                Frame();
                break;
            case "touch":
                Touches(words);
                break;
            case "wait":
                for (int i = int.Parse(words[1]); i > 0; i--)
                {
                    Frame();
                }
                break;
            case "size":
                Screen.width = int.Parse(words[1]);
                Screen.height = int.Parse(words[2]);
                Frame();
                break;
            case "screen":
                Vector3 position = Camera.main.transform.position;
                Console.WriteLine("camera (" + Number(position.x) + ", " + Number(position.y) + ", " + Number(position.z)
                    + ") size " + Number(Camera.main.orthographicSize));
                foreach (KeyValuePair<string, Rect> draw in GUI.drawList)
                {
                    Rect r = draw.Value;
                    Console.WriteLine(draw.Key + " (" + Number(r.x) + ", " + Number(r.y) + ", " + Number(r.width) + ", " + Number(r.height) + ")");
                }
                break;
            default:
                Console.Error.WriteLine("unknown command: " + line);
                break;
        }
    }

    static string Number(float value)
    {
        return value.ToString("0.##", CultureInfo.InvariantCulture);
    }

    Vector2 Point(string[] words, int index)
    {
        return new Vector2(float.Parse(words[index], CultureInfo.InvariantCulture),
            Screen.height - float.Parse(words[index + 1], CultureInfo.InvariantCulture));
    }

    void Mouse(string[] words, bool button, bool down, bool up)
    {
        Vector2 point = Point(words, 1);
        Input.mousePosition = new Vector3(point.x, point.y, 0);
        Input.mouseButton = button;
        Input.mouseButtonDown = down;
        Input.mouseButtonUp = up;
        Frame();
    }

    /// <summary>Fingers at the given points for one frame, or, with no points, all lifted.</summary>
    void Touches(string[] words)
    {
        Touch[] previous = Input.touches;
        if (words.Length == 1)
        {
            for (int i = 0; i < previous.Length; i++)
            {
                previous[i].phase = TouchPhase.Ended;
            }
            Frame();
            Frame();
            return;
        }
        Touch[] touches = new Touch[(words.Length - 1) / 2];
        for (int i = 0; i < touches.Length; i++)
        {
            touches[i].position = Point(words, 1 + 2 * i);
            if (i >= previous.Length)
            {
                touches[i].phase = TouchPhase.Began;
            }
            else if (previous[i].position.x != touches[i].position.x || previous[i].position.y != touches[i].position.y)
            {
                touches[i].phase = TouchPhase.Moved;
            }
            else
            {
                touches[i].phase = TouchPhase.Stationary;
            }
        }
        Input.touches = touches;
        Frame();
    }

    static void Main(string[] args)
    {
        Player player = new Player(args);
        string line;
        while (!player.Quit && (line = Console.ReadLine()) != null)
        {
            player.Command(line);
        }
    }
}
