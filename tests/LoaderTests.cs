using System.Collections.Generic;
using System.IO;
using System.Linq;
using DrawingHelper;
using UnityEngine;
using Xunit;

public class LoaderTests
{
    static MovieTexture Load(TLoadTextures loader, string file, int frames = 3)
    {
        loader.SetPath(file, TFILE_TYPE.ANOTHER);
        loader.StartCoroutine(loader.LoadMovieTexture());
        Engine.Run(frames / 60f);
        return loader.GetMovieTexture();
    }

    [Fact]
    public void MovieTexturesLoadFromDiskOrResourcesAndRecordWhatIsMissing()
    {
        string disk = Fixtures.Mp4(Path.Combine(Fixtures.Folder(), "clip.mp4"), 2.5f);
        Fixtures.Mp4(Path.Combine(Application.dataPath, "Resources", "reel.mp4"), 4f);
        ZTvmlengine teg = Scene.Build();
        TLoadTextures loader = teg.GetComponent<TLoadTextures>();

        MovieTexture movie = Load(loader, disk);
        Assert.Equal(disk, movie.path);
        Assert.Equal(2.5f, movie.duration);
        Assert.Equal(0, loader.CheckMovietextureloaderror());

        Assert.Equal(4f, Load(loader, "reel").duration);

        TError.ResetError();
        Assert.Null(Load(loader, "nosuch"));
        Assert.Equal(1, loader.CheckMovietextureloaderror());
        Assert.Contains("faild loading movie from Resource", TError.GetError());

        TError.ResetError();
        Assert.Null(Load(loader, Path.Combine(Fixtures.Folder(), "gone.mp4")));
        Assert.Equal(1, loader.CheckMovietextureloaderror());
        Assert.Contains("gone.mp4", TError.GetError());
    }

    [Fact]
    public void BorderOutlinesGoRoundTheTextRingByRing()
    {
        Engine.Reset();
        Assert.Empty(DrawingAccessories.CreateBorderObject(0, "t", 100, 50, Color.red));
        List<GameObject> one = DrawingAccessories.CreateBorderObject(1, "t", 100, 50, Color.red);
        Assert.Equal(new[] { new Vector2(101, 50), new Vector2(100, 51), new Vector2(99, 50), new Vector2(100, 49) },
            one.Select(o => o.GetComponent<GUIText>().pixelOffset).ToArray());
        Assert.All(one, o => Assert.Equal(Color.red, o.GetComponent<GUIText>().material.color));
        Assert.All(one, o => Assert.Equal("t:outline", o.name));

        List<GameObject> two = DrawingAccessories.CreateBorderObject(2, "t", 0, 0, Color.clear);
        Assert.Equal(16, two.Count);
        // The second ring: four copies two pixels out, and eight diagonal ones a pixel aside.
        var offsets = two.Skip(4).Select(o => o.GetComponent<GUIText>().pixelOffset).ToList();
        Assert.Equal(new Vector2(2, 0), offsets[0]);
        Assert.Contains(new Vector2(-2, 1), offsets);
        Assert.Contains(new Vector2(1, -2), offsets);
        Assert.Contains(new Vector2(2, 1), offsets);
        Assert.All(two, o => Assert.Equal(Color.black, o.GetComponent<GUIText>().material.color));
    }
}
