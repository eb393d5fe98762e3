/*
 * Drives the game through the Player's text commands, with one job per test, and checks what the
 * game prints, draws and saves and how its camera moves. Each test builds a Game, which starts a
 * fresh Player and sends it commands. Points are window pixels from the top-left of a 1024x768
 * window unless a size command changes it. Every test after the first starts with key Return,
 * which closes the title screen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>One test a job of the game, through the scene that the Player builds.</summary>
public class JobTests
{
    // Palette 2 (the one selected at start): slot 0, and slot 9 (the swatch at 45, 726).
    const float Slot0R = 0.125f, Slot0G = 0.125f, Slot0B = 0.133f;
    const float Slot9R = 0.004f, Slot9G = 0.404f, Slot9B = 1f;

    /// <summary>
    /// A fill counts as started when the game printed its Fill time line; Run returns only the
    /// output of its own batch of commands.
    /// </summary>
    static bool Filled(string output)
    {
        return output.Contains("Fill time");
    }

    [Fact]
    public void TitleScreen_ClosesWithReturn_NotWithAPressDraggedOntoItsButton()
    {
        using Game game = new Game();
        // One frame runs OnGUI, so the draw list shows the title screen and its OK button.
        game.Run("wait 1");
        Assert.True(game.Drawn("Popups/Title Screen"));
        Assert.True(game.Drawn("PopupsButtons/ok_up"));

        // The press starts off the button at 100,100 and is released on it; the title stays up.
        game.Run("down 100 100", "move 500 700", "up 500 700", "wait 1");
        Assert.True(game.Drawn("Popups/Title Screen"));

        game.Run("key Return", "wait 1");
        Assert.False(game.Drawn("Popups/Title Screen"));
    }

    [Fact]
    public void About_OpensWithItsButtonOrI_ClosesWithItsOk_AndQuitEndsThePlayer()
    {
        using Game game = new Game();
        // 954,45 opens About; the extra frame redraws after the click's frames.
        game.Run("key Return", "click 954 45", "wait 1");
        Assert.True(game.Drawn("Popups/About_dialog"));
        game.Run("click 500 570", "wait 1");
        Assert.False(game.Drawn("Popups/About_dialog"));
        game.Run("key I", "wait 1");
        Assert.True(game.Drawn("Popups/About_dialog"));
        game.Run("click 500 570");

        Assert.False(game.Player.Quit);
        // Q ends the run: Quit turns true, and any later frame returns at once.
        game.Run("key Q");
        Assert.True(game.Player.Quit);

        using Game clicked = new Game();
        // A second scene is needed because the first has quit and runs no more frames; 70,45 is
        // the quit button.
        clicked.Run("key Return", "click 70 45");
        Assert.True(clicked.Player.Quit);
    }

    [Fact]
    public void Palette_SwapsTheSwatches_KeepsTheSlot_AndPlaysPop()
    {
        using Game game = new Game();
        // A swatch is chosen before palette 4 is picked at 396,44, and the selected slot must
        // carry over.
        game.Run("key Return", "click 45 466");
        string output = game.Run("click 396 44", "wait 1");

        Assert.Contains("sound: play Sounds/pop", output);
        Assert.True(game.Drawn("ColoringPalettes/p4_sel"));
        Assert.True(game.Drawn("ColorButtons/4/cb0405_sel"));
        // Palette 4 draws 28 swatches, and none of palette 2's are left.
        Assert.Equal(28, game.Player.DrawList.Count(d => d.Key != null && d.Key.StartsWith("ColorButtons/4/")));
        Assert.DoesNotContain(game.Player.DrawList, d => d.Key != null && d.Key.StartsWith("ColorButtons/2/"));
    }

    [Fact]
    public void Colour_TheChosenSwatchIsWhatTheNextFillPaints_BlackOnABlankRegionToo_APressReleasedElsewhereChoosesNone()
    {
        using Game game = new Game(art: Game.TwoRegionPage());
        game.Run("key Return");
        // Pressing swatch 45,726 and releasing 65 px lower chooses nothing, so no pop plays.
        Assert.DoesNotContain("Sounds/pop", game.Run("down 45 726", "move 45 661", "up 45 661"));
        Assert.Contains("sound: play Sounds/pop", game.Run("click 45 726"));
        // x 300 falls in the red region; 10 frames let the fill finish and save page 1.
        game.Run("click 300 384", "wait 10");

        // Texel 100,300 lies in the red region (x < 420), which now has slot 9's colour.
        Game.AssertColor(Slot9R, Slot9G, Slot9B, 1, game.SavedPicture(1).GetPixel(100, 300));

        // Palette 4's first swatch is pure black: it paints a blank (clear) region, once.
        game.Run("click 396 44", "click 45 141");
        Assert.True(Filled(game.Run("click 700 384", "wait 10")));
        Game.AssertColor(0, 0, 0, 1, game.SavedPicture(1).GetPixel(700, 300));
        // Black on the region that is now black is refused, so no second fill starts.
        Assert.False(Filled(game.Run("click 700 384", "wait 5")));
    }

    [Fact]
    public void Fill_RecoloursExactlyTheTappedRegion_AndSavesIt()
    {
        using Game game = new Game(art: Game.TwoRegionPage());
        // With no swatch chosen, the fill uses slot 0.
        string output = game.Run("key Return", "click 300 384", "wait 10");

        Assert.True(Filled(output));
        Assert.Contains("Radial animation done", output);
        Assert.Contains("Saved to :" + game.Data + "/page_data/page_data_1.dat", output);
        Texture2D saved = game.SavedPicture(1);
        Assert.Equal(844, saved.width);
        Game.AssertColor(Slot0R, Slot0G, Slot0B, 1, saved.GetPixel(0, 0));
        // 419,587 is the red region's last column and top row, so the fill reached its far corner.
        Game.AssertColor(Slot0R, Slot0G, Slot0B, 1, saved.GetPixel(419, 587));
        // The outline column 421 and the blue region at 700 keep clear pixels in the saved
        // picture.
        Game.AssertColor(0, 0, 0, 0, saved.GetPixel(421, 300));
        Game.AssertColor(0, 0, 0, 0, saved.GetPixel(700, 300));
        // ShownPixel reads the on-screen background, which agrees with the saved file.
        Game.AssertColor(Slot0R, Slot0G, Slot0B, 1, game.ShownPixel(100, 300));
    }

    [Fact]
    public void Fill_IsRefused_OnTheOutline_OnItsOwnColour_OutsideThePage_UnderAPopup_AndDuringAFill()
    {
        using Game game = new Game(art: Game.TwoRegionPage());
        game.Run("key Return");
        Assert.False(Filled(game.Run("click 512 384", "wait 5")));
        Assert.False(Filled(game.Run("click 80 400", "wait 5")));
        Assert.False(Filled(game.Run("key I", "click 300 450", "wait 5")));
        game.Run("click 500 570");

        Assert.True(Filled(game.Run("click 300 384", "wait 10")));
        // A second tap on red asks for the colour the region already has.
        Assert.False(Filled(game.Run("click 300 384", "wait 5")));

        // After the frame rate is measured, a fill's reveal lasts long enough to tap again.
        game.Run("wait 70", "click 45 726");
        // The 70 frames before it pass 70/60 ≈ 1.17 s of the Player's clock, and slot 9 is chosen
        // so that the blue fill differs from red.
        Assert.True(Filled(game.Run("click 700 384", "wait 2")));
        // A tap on red during the blue reveal is refused for good: after 200 frames, red still
        // holds slot 0 and not slot 9.
        Assert.False(Filled(game.Run("click 300 384", "wait 200")));
        Game.AssertColor(Slot0R, Slot0G, Slot0B, 1, game.SavedPicture(1).GetPixel(100, 300));
    }

    [Fact]
    public void Pages_WrapBothWays_AndAFilledPictureComesBack_AlsoAfterARestart()
    {
        using Game game = new Game(art: Game.TwoRegionPage());
        game.Run("key Return", "click 300 384", "wait 10");

        // Left from page 1 wraps to page 26, which has no saved picture.
        game.Run("key LeftArrow", "wait 1");
        Assert.True(game.Drawn("PageNumbers/26"));
        Assert.Equal("Pages/Anti_aliased/p0026", GameObject.Find("PlanePageAntialiased").GetComponent<MeshRenderer>().material.mainTexture.name);
        Game.AssertColor(0, 0, 0, 0, game.ShownPixel(100, 300));
        // 649,724 is the next button, half of the 1298,1448 centre that the layout test finds at
        // double size; from 26 it wraps to 01, and the fill shows again.
        game.Run("click 649 724", "wait 1");
        Assert.True(game.Drawn("PageNumbers/01"));
        Game.AssertColor(Slot0R, Slot0G, Slot0B, 1, game.ShownPixel(100, 300));
        // Next and then previous (375,724) land back on page 1.
        game.Run("click 649 724", "click 375 724", "wait 1");
        Assert.True(game.Drawn("PageNumbers/01"));

        // A new Player on the same data folder shows the saved fill after one frame.
        game.Restart();
        game.Run("wait 1");
        Game.AssertColor(Slot0R, Slot0G, Slot0B, 1, game.ShownPixel(100, 300));
    }

    [Fact]
    public void Erase_ClearsThePictureAndDeletesItsFile_AndDoesNothingOnABlankPage()
    {
        using Game game = new Game(art: Game.TwoRegionPage());
        game.Run("key Return", "click 300 384", "wait 10");
        Assert.True(File.Exists(game.SavedPage(1)));

        Assert.Contains("sound: play Sounds/clear", game.Run("key C", "wait 10"));
        Assert.False(File.Exists(game.SavedPage(1)));
        Game.AssertColor(0, 0, 0, 0, game.ShownPixel(100, 300));

        // A second erase, now on a blank page, plays no sound.
        Assert.DoesNotContain("Sounds/clear", game.Run("key C", "wait 10"));
    }

    [Fact]
    public void Print_HandsThePageNumberAndThePageImageToThePrinter()
    {
        using Game game = new Game();
        string folder = Directory.GetCurrentDirectory();
        // The print files are read by relative path, so the current folder moves to the data
        // folder; finally restores it because the whole process shares it.
        Directory.SetCurrentDirectory(game.Data);
        try
        {
            Assert.Contains("Send image to printer", game.Run("key Return", "click 479 45"));
            // RightArrow goes to page 2 and P prints it, after 479,45 printed page 1.
            game.Run("key RightArrow", "key P");

            foreach (int page in new[] { 1, 2 })
            {
                byte[] ppm = File.ReadAllBytes("print_page_" + page + ".ppm");
                // The 15-byte header is P6, 844 588 and 255, each ended by a newline, followed by
                // 844*588*3 = 1,488,816 bytes of RGB.
                Assert.StartsWith("P6\n844 588\n255\n", System.Text.Encoding.ASCII.GetString(ppm, 0, 15));
                Assert.Equal(15 + 844 * 588 * 3, ppm.Length);
            }

            // The pixels handed over (8 MB a print) are let go once the print is done.
            long before = GC.GetTotalMemory(true);
            game.Run("key P", "key P", "key P");
            // 8 MB is 844*588 = 496,272 Colors of 16 bytes each; three prints may grow the heap by
            // less than 4 MB, which is less than one print's pixels.
            Assert.InRange(GC.GetTotalMemory(true) - before, long.MinValue, 4000000);
        }
        finally
        {
            Directory.SetCurrentDirectory(folder);
        }
    }

    [Fact]
    public void Touch_FillsOnRelease_ZoomButtonZoomsInAndOut_PinchAndScrollStayOnThePage()
    {
        using Game game = new Game("Android");
        game.Run("key Return", "wait 1");
        // On Android a finger held down does not fill; lifting it does.
        Assert.False(Filled(game.Run("touch 300 384", "wait 2")));
        Assert.True(Filled(game.Run("touch", "wait 10")));
        // P prints nothing on Android.
        Assert.DoesNotContain("Send image to printer", game.Run("key P", "wait 40", "key P", "wait 40"));

        game.Run("touch 479 45", "touch", "wait 40");
        // Here 479,45 is the zoom button: the size drops from 5 to 1.25, and the next press brings
        // it back to 5.
        Assert.Equal(1.25f, Camera.main.orthographicSize, 3);
        game.Run("touch 479 45", "touch", "wait 40");
        Assert.Equal(5f, Camera.main.orthographicSize, 3);

        game.Run("touch 400 300 600 400", "touch 300 250 700 450", "touch");
        float size = Camera.main.orthographicSize;
        // The fingers start 223.6 px apart (200 by 100) and end 447.2 px apart (400 by 200), twice
        // as far, so the size halves from 5 to 2.5.
        Assert.Equal(2.5f, size, 2);

        // The finger moves 10 px and then jumps to 100 as the same Moved touch, so this scrolls
        // instead of filling and pushes the camera right.
        Assert.False(Filled(game.Run("touch 800 384", "touch 790 384", "touch 100 384", "touch", "wait 2")));
        // The camera width in world units is 2 * size * 1024/768; the page's right edge is its x
        // scale times 5.
        float cameraWidth = 2 * size * 1024 / 768f;
        float pageRight = GameObject.Find("PlaneBackground").transform.localScale.x * 5;
        Vector3 camera = Camera.main.transform.position;
        Assert.True(camera.x > 0);
        // The camera stops where the page's right edge sits at window x 936, 88 px from the right,
        // which is half the 176 px margin that the layout test sees at double size.
        Assert.Equal(pageRight, camera.x + (936 / 1024f - 0.5f) * cameraWidth, 2);

        // Scroll, pinch, lift one finger: the one left drags on from where the pinch put the camera
        // (its first move takes the new start point).
        game.Run("touch 300 384", "touch 310 384", "touch 710 384", "touch 710 384 810 384", "touch 510 384 910 384", "touch 510 384");
        // The pinch spreads the fingers from 100 to 400 px apart, and the last touch keeps only
        // the finger at 510.
        Vector3 pinched = Camera.main.transform.position;
        game.Run("touch 500 384", "touch 490 384");
        // Going from 500 to 490 moves 10 px left, so the camera moves right by 10/1024 of its
        // width.
        Assert.Equal(pinched.x + 10 / 1024f * 2 * Camera.main.orthographicSize * 1024 / 768f, Camera.main.transform.position.x, 2);
    }

    [Fact]
    public void Layout_ASizeChangeMovesTheButtonsAndThePage()
    {
        using Game game = new Game();
        game.Run("key Return", "size 2048 1536", "wait 1");

        Rect next = game.DrawnAt("OtherButtons/next_up");
        Assert.Equal(new[] { 1234f, 1388f, 128f, 120f }, new[] { next.x, next.y, next.width, next.height });
        Rect page = GameObject.Find("UI").GetComponent<AppUI>().getPageRect();
        // The page rect leaves 176 px on each side: 176 + 1696 + 176 = 2048.
        Assert.Equal(new[] { 176f, 176f, 1696f, 1182f }, new[] { page.x, page.y, page.width, page.height });
        // The next button's centre is 1234 + 128/2 = 1298 across and 1388 + 120/2 = 1448 down.
        Assert.Contains("next page", game.Run("click 1298 1448"));
    }

    [Fact]
    public void Sounds_FillPlaysSplashThenBubbleLoopThenStops_ErasePlaysClearThenBubble2()
    {
        using Game game = new Game(art: Game.TwoRegionPage());
        game.Run("key Return", "wait 70");

        string fill = game.Run("click 300 384", "wait 200");
        int splash = fill.IndexOf("sound: play Sounds/splash");
        int bubble = fill.IndexOf("sound: play Sounds/bubble loop");
        // Splash comes before the bubble loop, and a stop is printed after the loop starts.
        Assert.InRange(splash, 0, bubble);
        Assert.True(fill.LastIndexOf("sound: stop") > bubble);

        string erase = game.Run("key C", "wait 200");
        int clear = erase.IndexOf("sound: play Sounds/clear");
        int bubble2 = erase.IndexOf("sound: play Sounds/bubble2 loop");
        Assert.InRange(clear, 0, bubble2);
        Assert.True(erase.LastIndexOf("sound: stop") > bubble2);
    }

    [Fact]
    public void Cursor_BrushOverThePage_PointerElsewhere_WaitFramesDuringAFill_TintFromTheTipMask()
    {
        Dictionary<string, Texture2D> art = Game.TwoRegionPage();
        // The tip mask is clear except for one orange pixel at 10,10.
        art["Scene/cursor_brush_tip"] = Game.Image(128, 128, (x, y) => x == 10 && y == 10 ? new Color(0.968f, 0.58f, 0.117f) : Color.clear);
        using Game game = new Game(art: art);
        game.Run("key Return", "move 300 300");
        Assert.True(game.Drawn("Cursor/Cursor_Brush"));
        // At x 50, off the page, the pointer is drawn in place of the brush.
        game.Run("move 50 300");
        Assert.True(game.Drawn("Scene/cursor_pointer"));
        Assert.False(game.Drawn("Cursor/Cursor_Brush"));

        game.Run("click 45 726");
        Texture2D brush = GameObject.Find("UI").GetComponent<CursorController>().cursorBrush;
        // Choosing slot 9 gives the masked pixel that swatch's colour and leaves the rest clear.
        Game.AssertColor(Slot9R, Slot9G, Slot9B, 1, brush.GetPixel(10, 10));
        Game.AssertColor(0, 0, 0, 0, brush.GetPixel(50, 50));

        game.Run("wait 70", "click 300 384");
        HashSet<string> waitFrames = new HashSet<string>();
        // Gathers every wait-cursor name drawn over 40 single frames of a fill; all four names
        // must appear.
        for (int i = 0; i < 40; i++)
        {
            game.Run("wait 1");
            waitFrames.UnionWith(game.Player.DrawList.Select(d => d.Key).Where(n => n != null && n.StartsWith("Cursor/wait/")));
        }
        Assert.Equal(new[] { "Cursor/wait/wait1", "Cursor/wait/wait2", "Cursor/wait/wait3", "Cursor/wait/wait4" }, waitFrames.OrderBy(n => n));
    }
}
