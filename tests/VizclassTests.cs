/*
 * Runs the player as a separate mono process on a show written to vizscript.txt, feeds it clicks,
 * keys, waits and screen requests on standard input, and splits its standard output into one text
 * report per screen request. Assertions search those reports for lines naming drawings, sounds,
 * objects, buttons and the caption, and compare the indexes where things first appear to check
 * their order. Every test writes the same vizscript.txt in Application.dataPath, so they depend on
 * the assembly's DisableTestParallelization setting to run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The presenter front end, driven as a viewer drives it: the player started on a show,
/// with clicks, keys and waits on its input, its screen reports read back.</summary>
public class VizclassTests
{
    /// <summary>
    /// The bar's Play button covers x 885 to 955 and y 530 to 550, so (920, 540) hits it; Stop
    /// covers 965 to 1035, holding (1000, 540); (100, 100) misses both.
    /// </summary>
    const string Play = "click 920 540\n", Stop = "click 1000 540\n", Outside = "click 100 100\n";

    const string Show = "(opening image: title.png)\n(opening music: music.wav)\n(opening title: 1 sec)\n"
        + "Good evening.\n(image: slide1.png)\nThis is the first slide. (subtitle: The first slide)\n( image169: slide2.png)\nAnd a wide one.\n(pause: 5)\n";

    /// <summary>Runs the player from the test's folder on this show and input, with no path mapping as on a
    /// Linux player; one report a screen.</summary>
    static List<string> Run(string show, string input)
    {
        string dir = Application.dataPath;
        File.WriteAllText(Path.Combine(dir, "vizscript.txt"), show);
        var start = new ProcessStartInfo("mono", "player.exe")
        {
            WorkingDirectory = dir, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true
        };
        // Without MONO_IOMAP, mono matches file names by exact case, as a Linux player does.
        start.EnvironmentVariables.Remove("MONO_IOMAP");
        using (Process player = Process.Start(start))
        {
            // The whole input is written and closed before any output is read; closing the stream
            // is what ends the player's input.
            player.StandardInput.Write(input);
            player.StandardInput.Close();
            string output = player.StandardOutput.ReadToEnd();
            // The player gets up to 120000 ms (two minutes) to exit.
            Assert.True(player.WaitForExit(120000));
            // The leading newline lets a report at the very start of the output split like the
            // rest, and Skip(1) drops the text before it; "time 0.05 s...\ntime 0.55 s..." becomes
            // two reports beginning "0.05 s..." and "0.55 s...".
            return ("\n" + output).Split(new[] { "\ntime " }, StringSplitOptions.None).Skip(1).ToList();
        }
    }

    /// <summary>
    /// Screens(3, 0.5f) asks for three reports half a second apart.
    /// </summary>
    static string Screens(int count, float every) { return string.Concat(Enumerable.Repeat("wait " + every + "\nscreen\n", count)); }

    static string Caption(string screen)
    {
        string line = screen.Split('\n').FirstOrDefault(l => l.StartsWith("ui text Text"));
        // The result runs from the first quote to the line's end, quotes included, such as "\"Good
        // evening.\""; null when no text line is present.
        return line == null ? null : line.Substring(line.IndexOf('"'));
    }

    /// <summary>
    /// Gives -1 when no report matches, which makes the order checks below fail.
    /// </summary>
    static int First(List<string> screens, Func<string, bool> seen) { return screens.FindIndex(s => seen(s)); }

    [Fact]
    public void PlayReadsTheShowAndPlaysItInOrder()
    {
        // Forty reports half a second apart cover twenty seconds of the show.
        List<string> screens = Run(Show, "\n" + Play + Screens(40, 0.5f));
        Assert.DoesNotContain("button Play", screens[0]);
        int title = First(screens, s => s.Contains("drawing titleimage (x 0, y 0, w 1920, h 1080)"));
        int music = First(screens, s => s.Contains("sound titlemusic music"));
        int greeting = First(screens, s => Caption(s) == "\"Good evening.\"" && s.Contains("sound TTSRtvoice"));
        int slide1 = First(screens, s => s.Contains("object slide1 [tvmlprop] at (0.2, 0.3, 0.2) rot (0, 0, 0) scale (1, 1, 1) shown"));
        int subtitle = First(screens, s => Caption(s) == "\"The first slide\"");
        int slide2 = First(screens, s => s.Contains("object slide2 [tvmlprop] at (0.2, 0.3, 0.2) rot (0, 0, 0) scale (1, 1, 1) shown"));
        Assert.True(title == 0 && music == 0, "title " + title + ", music " + music);
        // The subtitle may share a report with slide1, since both come from the same show line.
        Assert.True(greeting > title && slide1 > greeting && subtitle >= slide1 && slide2 > subtitle,
            string.Join(" ", title, greeting, slide1, subtitle, slide2));
        Assert.DoesNotContain("titleimage", screens[greeting]);
        Assert.Contains("object slide1 [tvmlprop] at (0.2, 0.3, 0.2) rot (0, 0, 0) scale (1, 1, 1) hidden", screens[slide2]);
        Assert.Contains("object presenter [Untagged] at (-0.45, 0, 0) rot (0, 180, 0)", screens[greeting]);
    }

    [Fact]
    public void ASubtitleLeavesTheOtherWordsAndAShowNeedsNoMusic()
    {
        // The same words appear twice, once with a subtitle note in the middle; the show has no
        // opening music.
        List<string> screens = Run("(opening image: title.png)\n(opening title: 1 sec)\nHello everyone (subtitle: Hello) and welcome (all of you).\n"
            + "Hello everyone and welcome (all of you).\n", "screen\n" + Play + Screens(16, 0.5f));
        Assert.DoesNotContain("Exception", string.Concat(screens));
        Assert.DoesNotContain("sound titlemusic", string.Concat(screens));
        Assert.Contains("drawing titleimage", screens[1]);
        // Takes the first line of each clip, grouped by its third word, and keeps the sixth word;
        // two clips with equal values mean the subtitle note left the spoken words unchanged.
        var lengths = screens.SelectMany(s => s.Split('\n')).Where(l => l.StartsWith("sound TTSRtvoice"))
            .Select(l => l.Split(' ')).GroupBy(w => w[2], w => w[5]).Select(g => g.First()).ToList();
        Assert.Equal(2, lengths.Count);
        Assert.Equal(lengths[0], lengths[1]);
    }

    [Fact]
    public void PauseHoldsTheShowAndPlayGoesOn()
    {
        // Four reports: 1 s into play; just after a click outside and on Play pauses; 1 s into the
        // pause; 0.5 s after playing again.
        List<string> screens = Run("A long sentence for the presenter to say while the show is held for a while.\n",
            Play + "wait 1\nscreen\n" + Outside + Play + "screen\nwait 1\nscreen\n" + Play + "wait 0.5\nscreen\n");
        string voice(string s) => s.Split('\n').FirstOrDefault(l => l.StartsWith("sound TTSRtvoice"));
        float at(string s) => float.Parse(voice(s).Split(' ')[3], System.Globalization.CultureInfo.InvariantCulture);
        Assert.DoesNotContain("button Play", screens[0]);
        // Paused: the bar is back, the voice is silent and the caption stays.
        Assert.Contains("button Stop", screens[1]);
        Assert.Contains("button Play", screens[2]);
        Assert.Null(voice(screens[2]));
        Assert.Contains("A long sentence", Caption(screens[2]));
        // Play again: the same voice goes on from where it was held.
        Assert.Equal(voice(screens[0]).Split(' ')[2], voice(screens[3]).Split(' ')[2]);
        // The paused second does not advance the voice: its position is 0.5 s past where report 0
        // saw it, within 0.1.
        Assert.Equal(at(screens[0]) + 0.5f, at(screens[3]), 0.1f);
        Assert.DoesNotContain("button Play", screens[3]);
    }

    [Fact]
    public void StopResetsAndTheNextPlayStartsOver()
    {
        // Clicking outside first brings the bar back so that the Stop click lands on its button.
        List<string> screens = Run(Show, Play + "wait 3\nscreen\n" + Outside + Stop + "screen\n" + Play + "wait 0.5\nscreen\n");
        Assert.Contains("object presenter", screens[0]);
        Assert.DoesNotContain("object presenter", screens[1]);
        Assert.DoesNotContain("drawing titleimage", screens[1]);
        Assert.Null(Caption(screens[1]));
        Assert.Contains("button Stop", screens[1]);
        Assert.Contains("drawing titleimage", screens[2]);
    }

    [Fact]
    public void RightArrowCutsTheSpeechAndRunsTheNextLine()
    {
        // The pause keeps the show running after the second line so it can still be reported.
        List<string> screens = Run("The first sentence is rather long and keeps going on and on.\nThe second one.\n(pause: 5)\n",
            Play + "wait 1\nscreen\nkey right\nwait 0.2\nscreen\n");
        Assert.Contains("The first sentence", Caption(screens[0]));
        Assert.Equal("\"The second one.\"", Caption(screens[1]));
    }

    [Fact]
    public void ClicksOutsideTheBarHideAndShowIt()
    {
        // Each click outside the bar toggles it, starting from shown.
        List<string> screens = Run(Show, "screen\n" + Outside + "screen\n" + Outside + "screen\n");
        Assert.Contains("button Play (x 885, y 530, w 70, h 20)", screens[0]);
        Assert.Contains("button Stop (x 965, y 530, w 70, h 20)", screens[0]);
        Assert.DoesNotContain("button", screens[1]);
        Assert.Contains("button Play", screens[2]);
    }

    [Fact]
    public void F11SwitchesBetweenFullScreenAndAWindow()
    {
        // The new size takes effect after the frame of the key, and the next frame lays the screen out for it.
        List<string> screens = Run(Show, "key f11\nwait 0.017\nscreen\n" + "click 360 225\nwait 0.5\nscreen\nkey f11\nwait 0.017\nscreen\n");
        // The bar stays centred: in the 800x450 window Play sits at 400 - 75 = 325 and 225 - 10 =
        // 215, as 885 and 530 are on the full 1920x1080 screen.
        Assert.StartsWith("0.05 s, screen 800x450 window", screens[0]);
        Assert.Contains("button Play (x 325, y 215, w 70, h 20)", screens[0]);
        Assert.Contains("viewport (x 0, y 0, w 1, h 1)", screens[0]);
        // The Play button at its new place starts the show.
        Assert.Contains("drawing titleimage (x 0, y 0, w 800, h 450)", screens[1]);
        Assert.Contains("screen 1920x1080 full screen", screens[2]);
        Assert.Contains("drawing titleimage (x 0, y 0, w 1920, h 1080)", screens[2]);
    }
}
