/*
 * Checks props: loading models from Resources or a zipped bundle, placing, hiding and moving them,
 * picture and movie plates, and sound playback with levels and fades. A prop carries the tvmlprop
 * tag whether openmodel loaded it or the scene already held it. reset removes loaded props but
 * keeps the others. Each case runs scripts through playScript, or single lines through
 * playOnelinetvml, and advances the engine so the commands take effect.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine;
using UnityEngine.Video;
using Xunit;

public class PropTests
{
    static Transform Prop(string name) { return GameObject.Find(name).transform; }

    [Fact]
    public void OpenmodelLoadsAPropAndSceneObjectsTaggedAsPropsCount()
    {
        // The scene is built with a plane tagged tvmlprop, so box counts as a prop without
        // openmodel.
        ZTvmlengine teg = Scene.Build(() =>
        {
            GameObject box = GameObject.CreatePrimitive(PrimitiveType.Plane);
            box.name = "box";
            box.tag = "tvmlprop";
        });
        teg.playScript("prop:openmodel(name=chair,filename=placeholder)\nprop:position(name=chair,x=2,y=0,z=1,ry=90,scale=0.5)\n"
            + "prop:position(name=box,x=-1,y=0.5,z=0)\nprop:visible(name=box,switch=off)");
        Engine.RunFrame();
        Assert.Equal(1, teg.getLinenumber());
        Engine.Run(0.2f);
        Assert.Equal("tvmlprop", GameObject.Find("chair").tag);
        Scene.Near(new Vector3(2, 0, 1), Prop("chair").position);
        Assert.Equal(90f, Prop("chair").eulerAngles.y, 0.01f);
        // scale=0.5 applies to all three axes alike.
        Assert.Equal(Vector3.one * 0.5f, Prop("chair").localScale);
        Scene.Near(new Vector3(-1, 0.5f, 0), Prop("box").position);
        Assert.False(Prop("box").GetComponent<Renderer>().enabled);
        teg.reset();
        Engine.RunFrame();
        // reset removes the loaded chair but keeps the box that was in the scene.
        Assert.Null(GameObject.Find("chair"));
        Assert.NotNull(GameObject.Find("box"));

        // A prop added after a loaded one is kept by a reset, and the loaded one goes.
        ZPropDB props = teg.GetComponent<ZPropDB>();
        teg.playOnelinetvml("prop:openmodel(name=chair,filename=placeholder)");
        Engine.RunFrame();
        GameObject lamp = GameObject.CreatePrimitive(PrimitiveType.Plane);
        lamp.name = "lamp";
        lamp.AddComponent<ZProp>();
        // AddProp registers the lamp in ZPropDB directly, after chair was loaded.
        props.AddProp(lamp);
        teg.reset();
        Engine.RunFrame();
        Assert.Null(props.GetGameobjectByName("chair"));
        Assert.Equal(lamp, props.GetGameobjectByName("lamp"));
    }

    [Fact]
    public void OpenmodelTakesTheBundleAssetAndGoesOnPastAMissingModel()
    {
        string bundle = Path.Combine(Fixtures.Folder(), "models");
        // The zip holds guy.prefab, copied from the placeholder, and seat.prefab, written as text
        // with seat and an indented Cushion line.
        using (ZipArchive zip = ZipFile.Open(bundle, ZipArchiveMode.Create))
        {
            zip.CreateEntryFromFile(Path.Combine(Application.dataPath, "Resources", "placeholder.prefab"), "guy.prefab");
            using (var w = new StreamWriter(zip.CreateEntry("seat.prefab").Open())) w.Write("seat\n  Cushion\n");
        }
        ZTvmlengine teg = Scene.Build();
        teg.playScript("character:openmodel(name=carl,filename=" + bundle + ",assetname=guy)\nprop:openmodel(name=chair,filename=" + bundle + ",assetname=seat)\n"
            + "prop:openmodel(name=ghost,filename=nosuch)\nwait(time=0.1)");
        Engine.Run(0.5f);
        Assert.False(teg.getStatusPlay());
        // The seat asset from the bundle gives chair a child named Cushion.
        Assert.NotNull(Scene.Bone("chair", "Cushion"));
        Assert.Null(GameObject.Find("ghost"));
    }

    [Fact]
    public void MoveArrivesInSpeedSecondsAndHoldsTheScript()
    {
        // An empty object tagged tvmlprop is enough for box to be a prop.
        ZTvmlengine teg = Scene.Build(() => new GameObject("box").tag = "tvmlprop");
        teg.playScript("prop:position(name=box,x=1)\nprop:move(name=box,x=2,y=0,z=0,ry=90,speed=1)\n"
            + "prop:move(name=box,x=0,speed=0.5,wait=no)\nprop:wait_move(name=box)\nwait(time=0.1)");
        Engine.Run(2 / 60f + 0.5f);
        // Half way through the one-second move from x=1 to x=2.
        Assert.Equal(1.5f, Prop("box").position.x, 0.03f);
        Assert.Equal(2, teg.getLinenumber());
        Engine.Run(0.55f);
        Assert.Equal(4, teg.getLinenumber());
        Engine.Run(0.55f);
        Assert.Equal(0f, Prop("box").position.x, 0.001f);
        Assert.Equal(5, teg.getLinenumber());
    }

    [Fact]
    public void OpenimageplateShowsThePictureAtItsSize()
    {
        string dir = Fixtures.Folder();
        // The picture is 4 by 2 pixels, all red; the next is 2 by 4, all blue.
        Fixtures.Png(Path.Combine(dir, "wide.png"), 4, 2, 255, 0, 0);
        Fixtures.Png(Path.Combine(dir, "tall.png"), 2, 4, 0, 0, 255);
        ZTvmlengine teg = Scene.Build();
        teg.setDataSearchPath(dir);
        // aspect=fit keeps the picture's 2:1 shape inside the 2 by 2 plate, giving 2 wide and 1
        // high.
        teg.playOnelinetvml("prop:openimageplate(name=slide,filename=wide.png,hsize=2,vsize=2,aspect=fit)");
        GameObject slide = GameObject.Find("slide");
        Assert.Equal("tvmlprop", slide.tag);
        Vector3[] v = slide.GetComponent<MeshFilter>().mesh.vertices;
        Assert.Equal(2f, v.Max(p => p.x) - v.Min(p => p.x), 4);
        Assert.Equal(1f, v.Max(p => p.y) - v.Min(p => p.y), 4);
        var picture = (Texture2D)slide.GetComponent<Renderer>().material.mainTexture;
        Assert.Equal(4, picture.width);
        Assert.Equal(Color.red, picture.GetPixel(1, 1));
        Engine.RunFrame();
        Assert.Equal(Vector3.one, slide.transform.localScale);
        // After a frame the plate is at scale one and at the place it has before any position is
        // given.
        Assert.Equal(new Vector3(-90, 0, 0), slide.transform.position);

        // Opening the same name again reuses the object. aspect=free stretches the 2 by 4 picture
        // over the full 3 by 1 plate.
        teg.playOnelinetvml("prop:openimageplate(name=slide,filename=tall.png,hsize=3,vsize=1,aspect=free)");
        Assert.Same(slide, GameObject.Find("slide"));
        v = slide.GetComponent<MeshFilter>().mesh.vertices;
        Assert.Equal(3f, v.Max(p => p.x) - v.Min(p => p.x), 4);
        Assert.Equal(1f, v.Max(p => p.y) - v.Min(p => p.y), 4);
        Assert.Equal(Color.blue, ((Texture2D)slide.GetComponent<Renderer>().material.mainTexture).GetPixel(0, 0));

        teg.playOnelinetvml("prop:openimageplate(name=blank,filename=Draw/clear,hsize=1,vsize=1)");
        // The filename Draw/clear gives a texture 4 pixels high.
        Assert.Equal(4, GameObject.Find("blank").GetComponent<Renderer>().material.mainTexture.height);
        teg.playOnelinetvml("prop:position(name=slide,x=0,y=1,z=2)");
        Engine.RunFrame();
        Scene.Near(new Vector3(0, 1, 2), Prop("slide").position);
    }

    [Fact]
    public void MoviePlaysOnThePlateAndHoldsTheScript()
    {
        string movie = Fixtures.Mp4(Path.Combine(Fixtures.Folder(), "clip.mp4"), 2f);
        ZTvmlengine teg = Scene.Build();
        teg.playScript("movie:open(name=clip,filename=" + movie + ")\nprop:openmovieplate(name=screen,moviename=clip,hsize=1.6,vsize=0.9)\n"
            + "movie:play(name=clip,wait=yes)\nwait(time=0.1)");
        // The open, the plate and the play lines run in the first few frames.
        Engine.Run(3 / 60f);
        VideoPlayer player = GameObject.Find("clip").GetComponent<VideoPlayer>();
        // The video player draws onto the plate's renderer.
        Assert.Same(GameObject.Find("screen").GetComponent<Renderer>(), player.targetMaterialRenderer);
        Assert.True(player.isPlaying);
        Assert.Equal(Vector3.one, GameObject.Find("screen").transform.localScale);
        Assert.Contains("movie clip " + movie, Report.Screen());
        Engine.Run(1.8f);
        Assert.Equal(3, teg.getLinenumber());
        Engine.Run(0.3f);
        Assert.False(player.isPlaying);
        Assert.Equal(4, teg.getLinenumber());

        teg.playOnelinetvml("movie:play(name=clip)");
        Engine.Run(0.5f);
        teg.playOnelinetvml("movie:pause(name=clip)");
        Engine.Run(0.5f);
        // Played for 0.5 s and then paused for 0.5 s, the time stays near 0.5.
        Assert.Equal(0.5, player.time, 1);
        Assert.False(player.isPlaying);
        teg.playOnelinetvml("movie:resume(name=clip)");
        Assert.True(player.isPlaying);
        teg.playOnelinetvml("movie:stop(name=clip)");
        Assert.False(player.isPlaying);
        // stop also rewinds to the start.
        Assert.Equal(0, player.time);

        string other = Fixtures.Mp4(Path.Combine(Fixtures.Folder(), "other.mp4"), 1f);
        // Opening again under the same name changes the file the clip plays.
        teg.playOnelinetvml("movie:open(name=clip,filename=" + other + ")");
        teg.playOnelinetvml("movie:play(name=clip)");
        Assert.Contains("movie clip " + other, Report.Screen());
    }

    [Fact]
    public void SoundPlaysLevelsAndFades()
    {
        string tone = Fixtures.Wav(Path.Combine(Fixtures.Folder(), "tone.wav"), 1f);
        ZTvmlengine teg = Scene.Build();
        teg.playScript("sound:open(name=tone,filename=" + tone + ")\nsound:play(name=tone,wait=yes)\nwait(time=0.1)");
        Engine.Run(2 / 60f);
        AudioSource source = GameObject.Find("tone").GetComponent<AudioSource>();
        Assert.Equal(1f, source.clip.length, 3);
        Assert.True(source.isPlaying);
        Engine.Run(0.9f);
        Assert.Equal(2, teg.getLinenumber());
        Engine.Run(0.2f);
        Assert.False(source.isPlaying);
        Assert.Equal(3, teg.getLinenumber());

        // A level in decibels becomes 10^(dB/20), so -6dB gives 0.5012. A plain number is used as
        // it is, and off and on give 0 and 1.
        foreach (var level in new[] { ("bg", 0.3162f), ("-6dB", 0.5012f), ("0.3", 0.3f), ("off", 0f), ("on", 1f) })
        {
            teg.playOnelinetvml("sound:level(name=tone,level=" + level.Item1 + ")");
            Assert.Equal(level.Item2, source.volume, 3);
        }
        teg.playOnelinetvml("sound:play(name=tone)");
        Engine.Run(0.3f);
        teg.playOnelinetvml("sound:pause(name=tone)");
        float at = source.time;
        Engine.Run(0.3f);
        // While paused the play position does not move.
        Assert.Equal(at, source.time);
        teg.playOnelinetvml("sound:resume(name=tone)");
        Assert.True(source.isPlaying);
        teg.playOnelinetvml("sound:stop(name=tone)");
        Assert.False(source.isPlaying);

        teg.playScript("sound:open(name=tone,filename=" + tone + ")\nsound:level(name=tone,level=on)\nsound:play(name=tone)\nsound:fade(name=tone,level=off,speed=2,wait=yes)\nwait(time=0.1)");
        Engine.Run(4 / 60f);
        // Opening again gives a new AudioSource, so it is looked up again.
        source = GameObject.Find("tone").GetComponent<AudioSource>();
        Engine.Run(1);
        // Half way down a fade to silence: -15 dB on the way to -30 dB.
        Assert.Equal(Mathf.Pow(10, -15f / 20), source.volume, 2);
        Assert.Equal(4, teg.getLinenumber());
        Engine.Run(1.1f);
        Assert.Equal(0f, source.volume, 3);
        // After the fade's 2 s the volume is 0 and the script is on its wait.
        Assert.Equal(5, teg.getLinenumber());

        // A fade with no time ends on its level; a level in decibels is read with a dot, whatever the culture.
        teg.playOnelinetvml("sound:fade(name=tone,level=0.5,speed=0,wait=no)");
        Engine.Run(2 / 60f);
        Assert.Equal(0.5f, source.volume, 3);
        Scene.InCommaCulture(() => teg.playOnelinetvml("sound:level(name=tone,level=-4.5dB)"));
        // -4.5 dB gives 10^(-4.5/20) = 0.5957.
        Assert.Equal(0.5957f, source.volume, 3);
    }
}
