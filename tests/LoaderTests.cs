/*
 * Checks that the movie loader reads a clip either from a disk path or from a bare name under
 * Resources. A failed load returns null, makes the loader's error check return 1 and leaves a
 * message in the shared TError text.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class LoaderTests
{
    /// <summary>
    /// Sets the path and starts the load as a coroutine, then runs the engine for the given frames
    /// at 60 per second (3 frames is 0.05 s) before reading back the texture.
    /// </summary>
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

        // TError text carries over between loads, so it is reset before each failing case and the
        // Contains check sees only that failure.
        TError.ResetError();
        Assert.Null(Load(loader, "nosuch"));
        Assert.Equal(1, loader.CheckMovietextureloaderror());
        Assert.Contains("faild loading movie from Resource", TError.GetError());

        TError.ResetError();
        Assert.Null(Load(loader, Path.Combine(Fixtures.Folder(), "gone.mp4")));
        Assert.Equal(1, loader.CheckMovietextureloaderror());
        Assert.Contains("gone.mp4", TError.GetError());
    }
}
