/*
 * Checks actor commands by building a scene with Scene.Build, feeding TVML to ZTvmlengine, and
 * advancing the simulated frame loop with Engine.RunFrame and Engine.Run before reading bones, the
 * actor database, the log and Report.Screen. playScript runs lines across frames, and a line that
 * waits for a model, a talk or a wait holds the script. playOnelinetvml applies one line at once,
 * so its asserts need no frames. getLinenumber counts lines from 1, so 2 is the script's second
 * line.
 */
using System.IO;
using System.IO.Compression;
using UnityEngine;
using Xunit;

public class ActorTests
{
    [Fact]
    public void OpenmodelLoadsFromResourcesAndBundlesAndHoldsTheScript()
    {
        // The Guid in "N" form, 32 hex digits with no hyphens, gives each run its own temp folder.
        string dir = Path.Combine(Path.GetTempPath(), "bundle" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        string bundle = Path.Combine(dir, "models");
        // The bundle is written as a zip with one entry, guy.prefab, copied from the placeholder
        // prefab, so assetname=guy in the script finds it.
        using (ZipArchive zip = ZipFile.Open(bundle, ZipArchiveMode.Create))
            zip.CreateEntryFromFile(Path.Combine(Application.dataPath, "Resources", "placeholder.prefab"), "guy.prefab");

        ZTvmlengine teg = Scene.Build();
        // Six lines: anna from Resources, bob with a file that is not there, carl from the bundle,
        // a second anna from the bundle, a move of anna, and a one-second wait.
        teg.playScript("character:openmodel(name=anna,filename=placeholder)\ncharacter:openmodel(name=bob,filename=nosuch)\n"
            + "character:openmodel(name=carl,filename=" + bundle + ",assetname=guy)\ncharacter:openmodel(name=anna,filename=" + bundle + ",assetname=guy)\n"
            + "character:position(name=anna,x=1)\nwait(time=1)");
        // After one frame the first openmodel line still holds the script, and anna is not in the
        // scene yet.
        Engine.RunFrame();
        Assert.Equal(1, teg.getLinenumber());
        Assert.Null(GameObject.Find("anna"));
        // 0.2 s is enough for the remaining loads and the position line to run.
        Engine.Run(0.2f);
        Assert.NotNull(Scene.Bone("anna", "LeftFoot"));
        // The missing file for bob only leaves a log line, and the script goes on.
        Assert.Contains("model not found on Resources", Engine.Log);
        Assert.NotNull(Scene.Bone("carl", "Head"));
        // The second anna was ignored: one actor of that name, from Resources, placed by the next line.
        Assert.Equal(2, teg.GetComponent<ZActorDB>().num);
        Assert.Equal(new Vector3(1, 0, 0), GameObject.Find("anna").transform.position);

        // An actor added after the loaded ones is kept by a reset, and the loaded ones go.
        ZActorDB actors = teg.GetComponent<ZActorDB>();
        // dave is built from the same prefab outside the script and added straight to the
        // database.
        GameObject dave = Object.Instantiate(Resources.Load<GameObject>("placeholder"));
        dave.name = "dave";
        actors.AddActor(dave, 0);
        // After the reset and one frame, only dave is left: anna and carl, loaded by the script,
        // are gone.
        teg.reset();
        Engine.RunFrame();
        Assert.Equal(1, actors.num);
        Assert.Equal(dave, actors.GetGameobjectByName("dave"));
    }

    [Fact]
    public void PositionPlacesAndSeatsTheActor()
    {
        ZTvmlengine teg = Scene.Build("anna");
        teg.playOnelinetvml("character:position(name=anna,x=1,y=0,z=2,ry=90,scale=2)");
        Transform anna = GameObject.Find("anna").transform;
        Assert.Equal(new Vector3(1, 0, 2), anna.position);
        Assert.Equal(90f, anna.eulerAngles.y, 3);
        Assert.Equal(Vector3.one * 2, anna.localScale);
        // The hip stands 0.208 high at scale 1, so scale 2 gives 0.416, compared to 4 decimals.
        Assert.Equal(0.208f * 2, Scene.Bone("anna", "hip").position.y, 4);
        // DeltaAngle folds an angle such as 360 to 0, so a straight leg passes however the Euler
        // angle is written.
        Assert.Equal(0f, Mathf.DeltaAngle(0, Scene.Bone("anna", "LeftLeg").localEulerAngles.x), 1);

        teg.playOnelinetvml("character:position(name=anna,x=1,y=0,z=2,ry=90,scale=2,posture=sitting)");
        // Seated, the hip drops to 0.082 × 2 = 0.164.
        Assert.Equal(0.082f * 2, Scene.Bone("anna", "hip").position.y, 4);
        // Knees bent, ankles where they stood, on the ground.
        Assert.Equal(120f, Quaternion.Angle(Quaternion.identity, Scene.Bone("anna", "LeftLeg").localRotation), 0);
        // With ry=90 the feet sit side by side along z, at 2.06 and 1.94, and both are 0.108 up.
        Scene.Near(new Vector3(1, 0.054f * 2, 2.06f), Scene.Bone("anna", "LeftFoot").position);
        Scene.Near(new Vector3(1, 0.054f * 2, 1.94f), Scene.Bone("anna", "RightFoot").position);

        // This line gives no scale, and the hip is back at the unscaled 0.208.
        teg.playOnelinetvml("character:position(name=anna,posture=standing)");
        Assert.Equal(0.208f, Scene.Bone("anna", "hip").position.y, 4);
    }

    [Fact]
    public void VisibleHidesEveryRenderer()
    {
        ZTvmlengine teg = Scene.Build("anna");
        teg.playOnelinetvml("character:visible(name=anna,switch=off)");
        Assert.All(GameObject.Find("anna").GetComponentsInChildren<Renderer>(), r => Assert.False(r.enabled));
        // The report line shows the actor at the origin with the tvmlactor tag and "hidden",
        // because no renderer under it is enabled.
        Assert.Contains("object anna [tvmlactor] at (0, 0, 0) rot (0, 0, 0) scale (1, 1, 1) hidden", Report.Screen());
        teg.playOnelinetvml("character:visible(name=anna,switch=on)");
        Assert.All(GameObject.Find("anna").GetComponentsInChildren<Renderer>(), r => Assert.True(r.enabled));
    }

    [Fact]
    public void TalkMovesTheJawWithTheVoiceAndHoldsTheScript()
    {
        ZTvmlengine teg = Scene.Build("anna");
        teg.playScript("character:setvoice(name=anna,voicetype=en-us)\ncharacter:talk(name=anna,text=Hello everybody and welcome,caption=Welcome)\nwait(time=1)");
        // Three frames at 60 per second let the talk line start and show its caption.
        Engine.Run(3 / 60f);
        Assert.Equal(2, teg.getLinenumber());
        Assert.Equal("Welcome", Scene.Subtitle(teg));
        Transform jaw = Scene.Bone("anna", "Jaw");
        float opened = 0;
        while (GameObject.Find("anna").GetComponent<ZActor>().IsTalk())
        {
            Assert.Equal(2, teg.getLinenumber());
            opened = Mathf.Max(opened, Mathf.Abs(Mathf.DeltaAngle(0, jaw.localEulerAngles.x)));
            Engine.RunFrame();
        }
        Assert.True(opened > 0.5f, "jaw opened " + opened + " degrees");
        // After the talk the wait line runs, the jaw is back at 0, and the caption is cleared.
        Engine.Run(0.1f);
        Assert.Equal(3, teg.getLinenumber());
        Assert.Equal(0f, jaw.localEulerAngles.x, 3);
        Assert.Null(Scene.Subtitle(teg));
    }
}
