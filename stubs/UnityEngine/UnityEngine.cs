// Stand-in for the game engine (namespace UnityEngine, Unity 4 era API). It holds only the members
// that the scripts in src/ call, written from those calls, plus the internal setters that the
// Player (stubs/Player) needs to play the host: input state, screen size, clock, platform, data
// folder, main camera and Resources folder. Textures, PNG files, WAV lengths and read-backs are
// real; the renderer and the sound device are not rebuilt: Camera.Render leaves its target blank
// and AudioSource prints what it plays.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using NAudio.Wave;
using StbImageSharp;
using StbImageWriteSharp;

[assembly: InternalsVisibleTo("Player")]

namespace UnityEngine
{
    /// <summary>
    /// Keeps the engine's state in static classes that the Player writes and the game's scripts
    /// read. GameObject.all is the scene that Find searches. Input, Screen, Time and Application
    /// hold one frame's input and settings, and GUI.drawList collects each frame's draws.
    /// Components join an object through AddComponent. Each MonoBehaviour keeps its own Invoke
    /// queue, which is run by method name once the clock reaches the due time.
    /// </summary>
    public class Object
    {
        public string name = "";

        /// <summary>
        /// Only a GameObject is affected, at once, and only by leaving the list that Find searches;
        /// Unity also destroys components and assets passed here, and delays destruction until
        /// after the current Update loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject)
            {
                GameObject.all.Remove(gameObject);
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        readonly List<Component> components = new List<Component>();
        public readonly Transform transform = new Transform();

        /// <summary>
        /// Internal here, so scripts cannot create objects; Unity's GameObject(string) constructor
        /// is public.
        /// </summary>
        internal GameObject(string name)
        {
            this.name = name;
            all.Add(this);
        }

        public static GameObject Find(string name)
        {
            return all.Find(g => g.name == name);
        }

        public T GetComponent<T>() where T : Component
        {
            return (T)components.Find(c => c is T);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }
    }

    public class Transform
    {
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);
    }

    public class Component : Object
    {
        internal GameObject gameObject;

        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class MonoBehaviour : Component
    {
        readonly List<KeyValuePair<string, float>> invokes = new List<KeyValuePair<string, float>>();

        public AudioSource audio { get { return GetComponent<AudioSource>(); } }

        public void Invoke(string methodName, float time)
        {
            invokes.Add(new KeyValuePair<string, float>(methodName, Time.realtimeSinceStartup + time));
        }

        // Calls a message method (Start, Update, OnGUI or an invoked one) if the script has it.
        internal void Call(string methodName)
        {
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        internal void RunDueInvokes()
        {
            foreach (KeyValuePair<string, float> due in invokes.FindAll(i => i.Value <= Time.realtimeSinceStartup))
            {
                invokes.Remove(due);
                Call(due.Key);
            }
        }
    }

    public class Camera : Component
    {
        public static Camera main { get; internal set; }
        public float orthographicSize;
        public RenderTexture targetTexture;

        // The renderer is not rebuilt: the target texture keeps its blank pixels.
        public void Render()
        {
        }
    }

    public class MeshRenderer : Component
    {
        public Material[] materials { get; internal set; } = { new Material() };
        public Material material { get { return materials[0]; } }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        public Texture mainTexture;

        public void SetFloat(string propertyName, float value)
        {
            properties[propertyName] = value;
        }

        public void SetColor(string propertyName, Color value)
        {
            properties[propertyName] = value;
        }
    }

    public class Texture : Object
    {
        internal Color[] pixels = new Color[0];
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public enum TextureFormat { ARGB32 }

    /// <summary>Pixel (x, y) is pixels[x + y * width]; y = 0 is the bottom row.</summary>
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public Color GetPixel(int x, int y)
        {
            return pixels[Math.Clamp(x, 0, width - 1) + Math.Clamp(y, 0, height - 1) * width];
        }

        public Color[] GetPixels()
        {
            return (Color[])pixels.Clone();
        }

        public void SetPixel(int x, int y, Color color)
        {
            pixels[x + y * width] = color;
        }

        public void SetPixels(Color[] colors)
        {
            Array.Copy(colors, pixels, pixels.Length);
        }

        // The pixels live in memory only: there is nothing to upload.
        public void Apply(bool updateMipmaps)
        {
        }

        /// <summary>
        /// Returns true whenever it returns: data the decoder can't read throws here, whereas
        /// Unity's LoadImage returns false on failure.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            ImageResult image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            width = image.Width;
            height = image.Height;
            pixels = new Color[width * height];
            for (int i = 0; i < pixels.Length; i++)
            {
                int p = 4 * (i % width + (height - 1 - i / width) * width);
                pixels[i] = new Color(image.Data[p] / 255f, image.Data[p + 1] / 255f, image.Data[p + 2] / 255f, image.Data[p + 3] / 255f);
            }
            return true;
        }

        public byte[] EncodeToPNG()
        {
            byte[] data = new byte[4 * pixels.Length];
            for (int i = 0; i < pixels.Length; i++)
            {
                int p = 4 * (i % width + (height - 1 - i / width) * width);
                Color c = pixels[i];
                data[p] = ToByte(c.r);
                data[p + 1] = ToByte(c.g);
                data[p + 2] = ToByte(c.b);
                data[p + 3] = ToByte(c.a);
            }
            MemoryStream png = new MemoryStream();
            new ImageWriter().WritePng(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, png);
            return png.ToArray();
        }

        static byte ToByte(float channel)
        {
            return (byte)Math.Round(Math.Clamp(channel, 0f, 1f) * 255f);
        }

        /// <summary>Copies the source rect (y from the bottom) of RenderTexture.active to (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture active = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    SetPixel(destX + x, destY + y, active.pixels[(int)source.x + x + ((int)source.y + y) * active.width]);
                }
            }
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    /// <summary>The sound device is not rebuilt: playing and stopping are printed.</summary>
    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool loop;
        float playStartTime = -1;

        public float time
        {
            get
            {
                if (playStartTime < 0)
                {
                    return 0;
                }
                float elapsed = Time.realtimeSinceStartup - playStartTime;
                return loop ? elapsed % clip.length : Math.Min(elapsed, clip.length);
            }
        }

        public void Play()
        {
            playStartTime = Time.realtimeSinceStartup;
            Console.WriteLine("sound: play " + clip.name + (loop ? " loop" : ""));
        }

        public void Stop()
        {
            playStartTime = -1;
            Console.WriteLine("sound: stop");
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public Color(float r, float g, float b) : this(r, g, b, 1f)
        {
        }

        public static Color clear { get { return new Color(0, 0, 0, 0); } }
        public static Color white { get { return new Color(1, 1, 1, 1); } }
        public static Color black { get { return new Color(0, 0, 0, 1); } }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero { get { return new Vector2(0, 0); } }

        public static float Distance(Vector2 a, Vector2 b)
        {
            return Mathf.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
        }

        public static Vector2 operator +(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x + b.x, a.y + b.y);
        }

        public static Vector2 operator /(Vector2 a, float d)
        {
            return new Vector2(a.x / d, a.y / d);
        }

        public static implicit operator Vector2(Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    /// <summary>x and y are the top-left corner in GUI space; the right and bottom edges are outside.</summary>
    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public bool Contains(Vector2 point)
        {
            return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
        }

        public bool Contains(Vector3 point)
        {
            return Contains(new Vector2(point.x, point.y));
        }
    }

    public static class Mathf
    {
        public static float Abs(float f) { return Math.Abs(f); }
        public static float Round(float f) { return MathF.Round(f); }
        public static float Atan(float f) { return MathF.Atan(f); }
        public static float Sqrt(float f) { return MathF.Sqrt(f); }
        public static float Pow(float f, float p) { return MathF.Pow(f, p); }
        public static float Max(float a, float b) { return Math.Max(a, b); }

        /// <summary>t is clamped to [0, 1].</summary>
        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Math.Clamp(t, 0f, 1f);
        }
    }

    public static class Random
    {
        /// <summary>
        /// NextSingle never gives 1, unlike Unity's Random.value, whose range includes 1.0.
        /// </summary>
        public static float value { get { return System.Random.Shared.NextSingle(); } }
    }

    public static class Time
    {
        public static float realtimeSinceStartup { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public enum KeyCode { Return, Space, UpArrow, DownArrow, LeftArrow, RightArrow, Q, I, P, C }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>Screen space: the origin is the bottom-left corner.</summary>
    public static class Input
    {
        internal static bool mouseButton, mouseButtonDown, mouseButtonUp;
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; internal set; }
        public static Touch[] touches { get; internal set; } = new Touch[0];
        /// <summary>
        /// Counts keys only; Unity's anyKey is also true while a mouse button is held.
        /// </summary>
        public static bool anyKey { get { return keys.Count > 0; } }

        /// <summary>
        /// Only button 0 is tracked, so the right and middle buttons always read false here, unlike
        /// Unity.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && mouseButton; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseButtonDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && mouseButtonUp; }
        public static bool GetKey(KeyCode key) { return keys.Contains(key); }
    }

    public static class Screen
    {
        public static int width { get; internal set; }
        public static int height { get; internal set; }
        public static float dpi { get; internal set; }
        public static bool showCursor { get; set; } = true;
    }

    public enum RuntimePlatform { WindowsEditor, WindowsPlayer, IPhonePlayer, Android }

    public static class Application
    {
        internal static bool quitRequested;

        public static RuntimePlatform platform { get; internal set; }
        public static string persistentDataPath { get; internal set; }

        /// <summary>
        /// Only sets a flag, which the Player checks before it steps any more frames; in a built
        /// player, Unity's Quit closes the application.
        /// </summary>
        public static void Quit()
        {
            quitRequested = true;
        }
    }

    public static class GUI
    {
        internal static readonly List<KeyValuePair<string, Rect>> drawList = new List<KeyValuePair<string, Rect>>();

        /// <summary>
        /// Records the texture's name and rect instead of drawing, so tests can check what each
        /// frame showed.
        /// </summary>
        public static void DrawTexture(Rect position, Texture image)
        {
            drawList.Add(new KeyValuePair<string, Rect>(image?.name, position));
        }
    }

    /// <summary>Loads PNG and WAV files by path, without extension, from the Resources folders in order.</summary>
    public static class Resources
    {
        internal static readonly List<string> folders = new List<string>();

        public static Object Load(string path)
        {
            foreach (string folder in folders)
            {
                string file = Path.Combine(folder, path);
                if (File.Exists(file + ".png"))
                {
                    Texture2D texture = new Texture2D(0, 0, TextureFormat.ARGB32, false);
                    texture.name = path;
                    texture.LoadImage(File.ReadAllBytes(file + ".png"));
                    return texture;
                }
                if (File.Exists(file + ".wav"))
                {
                    using (WaveFileReader wave = new WaveFileReader(file + ".wav"))
                    {
                        return new AudioClip { name = path, length = (float)wave.TotalTime.TotalSeconds };
                    }
                }
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }

        // Nothing is cached: every Load reads its file anew, so there is nothing to free.
        public static void UnloadAsset(Object assetToUnload)
        {
        }

        public static void UnloadUnusedAssets()
        {
        }
    }
}
