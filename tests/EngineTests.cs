/*
 * Drives the player's script engine through the frame loop, checking script playback, pausing and
 * stepping, subtitle timing, viewport layout and data-file lookup. Each test builds a fresh scene
 * with Scene.Build and feeds the ZTvmlengine a script or a single line. It then advances play time
 * with Engine.RunFrame or Engine.Run, 60 frames a second, and reads the result back through line
 * numbers, the play flag, the subtitle canvas and objects found by name. A script's effects are
 * seen only after the frames that run it, while a line given to playOnelinetvml shows its subtitle
 * before any frame runs.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class EngineTests
{
    [Fact]
    public void PlayingAScriptSkipsCommentsWaitsAndResets()
    {
        ZTvmlengine teg = Scene.Build();
        teg.playScript("// a comment\n\n/* a block\nsuper:subtitle(text=never)\n*/\nsetcaption(displaytime=-1)\ncamera:position(name=cam2,x=1)\n"
            + "wait(time=2)\nsuper:subtitle(text=first)\nreset()\nwait(time=1)\nsuper:subtitle(text=after)");
        Engine.RunFrame();
        // Comments and blank lines are skipped within the frame: the first command is line 6.
        Assert.Equal(6, teg.getLinenumber());
        Engine.Run(0.5f);
        Assert.Equal(8, teg.getLinenumber());
        Assert.NotNull(GameObject.Find("cam2"));
        // About 1.9 s have now passed since the wait began, so it still holds and "first" has not
        // been shown.
        Engine.Run(1.4f);
        Assert.Equal(8, teg.getLinenumber());
        Assert.Null(Scene.Subtitle(teg));
        Engine.Run(0.4f);
        // The script's reset() removed the camera it made and hid the subtitle, and playing went on.
        Assert.Equal(11, teg.getLinenumber());
        Assert.Null(GameObject.Find("cam2"));
        Assert.Null(Scene.Subtitle(teg));
        Assert.True(teg.getStatusPlay());
        // 1.2 s outlasts wait(time=1), so the last subtitle shows and the script, out of lines,
        // stops playing.
        Engine.Run(1.2f);
        Assert.Equal("after", Scene.Subtitle(teg));
        Assert.False(teg.getStatusPlay());

        // An event and a command that the spec does not pair make no command.
        Assert.Null(teg.GetComponent<ZParser>().Parser("camera:talk(name=Acam,text=Hi)"));
        // Decimals in the script and in the spec's defaults are read with a dot, whatever the culture.
        Scene.InCommaCulture(() =>
        {
            teg = Scene.Build();
            teg.playOnelinetvml("camera:position(name=cam2,x=1.5)");
            Engine.RunFrame();
            Scene.Near(new Vector3(1.5f, 1, 3), GameObject.Find("cam2").transform.position);
        });
    }

    [Fact]
    public void PlaybackControl()
    {
        ZTvmlengine teg = Scene.Build();
        teg.playScript("setcaption(displaytime=-1)\nwait(time=5)\nsuper:subtitle(text=done)");
        Engine.Run(2 / 60f);
        teg.pause();
        Engine.Run(2);
        Assert.Equal(2, teg.getLinenumber());
        teg.play();
        Engine.Run(0.5f);
        // Half a second after play() is well short of five seconds, so the wait holds until
        // stepForwardLine skips past it.
        Assert.Equal(2, teg.getLinenumber());
        Assert.Null(Scene.Subtitle(teg));
        teg.stepForwardLine();
        Engine.Run(0.1f);
        Assert.Equal("done", Scene.Subtitle(teg));
        Engine.Run(3);
        Assert.False(teg.getStatusPlay());

        // Without a reset, the new script leaves the earlier subtitle shown.
        teg.playScriptWithoutReset("wait(time=1)");
        Engine.RunFrame();
        Assert.Equal("done", Scene.Subtitle(teg));
        teg.stop();
        Assert.Equal(0, teg.getLinenumber());
        Assert.False(teg.getStatusPlay());
        Assert.Null(Scene.Subtitle(teg));

        // playOnelinetvml runs its line at once, so the subtitle is read here without running a
        // frame.
        teg.playOnelinetvml("setcaption(displaytime=-1)");
        teg.playOnelinetvml("super:subtitle(text=at once)");
        Assert.Equal("at once", Scene.Subtitle(teg));
    }

    [Fact]
    public void SubtitleShowsForItsDisplayTime()
    {
        ZTvmlengine teg = Scene.Build();
        teg.playScript("setcaption(displaytime=2)\nsuper:subtitle(text=Good evening)");
        Engine.Run(1);
        Assert.Equal("Good evening", Scene.Subtitle(teg));
        Assert.Contains("ui text Text", Report.Screen());
        Assert.Contains("\"Good evening\"", Report.Screen());
        // At 2.5 s the two-second display time is over and the subtitle canvas is hidden.
        Engine.Run(1.5f);
        Assert.Null(Scene.Subtitle(teg));

        // With display time 0 the subtitle stays only while someone speaks: nobody does here.
        teg.playScript("setcaption(displaytime=0)\nsuper:subtitle(text=brief)");
        Engine.Run(0.1f);
        Assert.Null(Scene.Subtitle(teg));
    }

    [Fact]
    public void ViewportAndDataPath()
    {
        ZTvmlengine teg = Scene.Build();
        teg.setPlayerViewPortRect(0f, 0f, 0.5f, 0.5f);
        Assert.Equal(new Rect(0, 0, 0.5f, 0.5f), GameObject.Find("Acam").GetComponent<Camera>().rect);
        teg.playOnelinetvml("super:subtitle(text=Hi)");
        RectTransform text = teg.GetComponent<ZDrawing>().textplane.rectTransform;
        // The subtitle is laid out in the lower-left quarter: centred on it, its bottom on the middle.
        Assert.Equal(-480f, text.anchoredPosition.x, 3);
        float height = teg.GetComponent<ZDrawing>().textplane.preferredHeight;
        Assert.Equal(-270f + height / 2, text.anchoredPosition.y, 3);
        Assert.Equal(new Vector2(960, 540), text.sizeDelta);

        string dir = Path.Combine(Path.GetTempPath(), "datapath" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "slide.png"), "");
        teg.setDataSearchPath(dir);
        string filetype = "", datatype = "";
        // The found path joins the folder and the name with a forward slash, whatever the system's
        // own separator is.
        Assert.Equal(dir + "/slide.png", ZUtil.FileCheck("slide.png", ref filetype, ref datatype));
        Assert.Equal("Rawdata", datatype);
        string path = "slide.png";
        TFILE_TYPE type = TFILE_TYPE.ANOTHER;
        teg.gameObject.AddComponent<TFilePath>().FILENAME_PATH(ref path, ref type);
        Assert.Equal(dir + "/slide.png", path);
        Assert.Equal(TFILE_TYPE.LOCALFILE, type);
    }
}
