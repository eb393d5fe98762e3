using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The scene that the Player builds, on a temporary data folder, with the test's own art searched
/// before the shipped Resources, driven by the Player's commands; the console is captured.
/// </summary>
sealed class Game : IDisposable
{
    public readonly string Data = Directory.CreateTempSubdirectory("book-data").FullName;
    public readonly string Art = Directory.CreateTempSubdirectory("book-art").FullName;
    readonly string platform;
    readonly TextWriter console = Console.Out;
    readonly StringWriter output = new StringWriter();
    public Player Player;

    public Game(string platform = "WindowsPlayer", Dictionary<string, Texture2D> art = null)
    {
        this.platform = platform;
        foreach (KeyValuePair<string, Texture2D> file in art ?? new Dictionary<string, Texture2D>())
        {
            string path = Path.Combine(Art, file.Key + ".png");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, file.Value.EncodeToPNG());
        }
        Console.SetOut(output);
        Restart();
    }

    /// <summary>A new scene on the same data folder, as after a restart.</summary>
    public void Restart()
    {
        Player = new Player("--platform", platform, "--data", Data, "--resources", Art);
    }

    /// <summary>Runs the commands and returns what they printed.</summary>
    public string Run(params string[] commands)
    {
        output.GetStringBuilder().Clear();
        foreach (string command in commands)
        {
            Player.Command(command);
        }
        return output.ToString();
    }

    public bool Drawn(string name)
    {
        return Player.DrawList.Any(d => d.Key == name);
    }

    public Rect DrawnAt(string name)
    {
        return Player.DrawList.First(d => d.Key == name).Value;
    }

    public string SavedPage(int page)
    {
        return Path.Combine(Data, "page_data", "page_data_" + page + ".dat");
    }

    /// <summary>The picture in a saved page file: three int32 (width, height, PNG length), then the PNG.</summary>
    public Texture2D SavedPicture(int page)
    {
        byte[] file = File.ReadAllBytes(SavedPage(page));
        Texture2D picture = new Texture2D(0, 0, TextureFormat.ARGB32, false);
        picture.LoadImage(file.Skip(12).Take(BitConverter.ToInt32(file, 8)).ToArray());
        return picture;
    }

    public Color ShownPixel(int x, int y)
    {
        return GameObject.Find("PlaneBackground").GetComponent<BackgroundComponent>().getPixel(x, y);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Directory.Delete(Data, true);
        Directory.Delete(Art, true);
    }

    public static Texture2D Image(int width, int height, Func<int, int, Color> pixel)
    {
        Texture2D image = new Texture2D(width, height, TextureFormat.ARGB32, false);
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                image.SetPixel(x, y, pixel(x, y));
            }
        }
        return image;
    }

    /// <summary>
    /// Page 1 as two regions, red left of texel column 420 and blue right of 423, split by a black
    /// outline. On a 1024x768 window, a click at x 300 lands in the red one, at 700 in the blue one
    /// and at 512 on the outline.
    /// </summary>
    public static Dictionary<string, Texture2D> TwoRegionPage()
    {
        return new Dictionary<string, Texture2D>
        {
            ["Pages/Filled/p0001"] = Image(844, 588, (x, y) => x < 420 ? new Color(1, 0, 0) : x > 423 ? new Color(0, 0, 1) : Color.black),
            ["Pages/Anti_aliased/p0001"] = Image(844, 588, (x, y) => x < 420 || x > 423 ? Color.clear : Color.black),
        };
    }

    public static void AssertColor(float r, float g, float b, float a, Color actual)
    {
        Assert.Equal(new[] { r, g, b, a }, new[] { actual.r, actual.g, actual.b, actual.a }, (e, v) => Math.Abs(e - v) < 0.01f);
    }
}
