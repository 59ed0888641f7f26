using UnityEngine;
using Xunit;

public class CameraTests
{
    static Transform Cam(string name) { return GameObject.Find(name).transform; }

    [Fact]
    public void PositionMakesADisabledCameraThatResetRemoves()
    {
        ZTvmlengine teg = Scene.Build();
        teg.playOnelinetvml("camera:position(name=cam2,x=1,y=2,z=-3,rx=10,ry=20,rz=0,vangle=40)");
        Engine.RunFrame();
        Scene.Near(new Vector3(1, 2, -3), Cam("cam2").position);
        Scene.Near(new Vector3(10, 20, 0), Cam("cam2").eulerAngles, 0.01f);
        Assert.Equal(40f, Cam("cam2").GetComponent<Camera>().fieldOfView);
        Assert.False(Cam("cam2").GetComponent<Camera>().enabled);
        Assert.True(Cam("Acam").GetComponent<Camera>().enabled);
        teg.reset();
        Engine.RunFrame();
        Assert.Null(GameObject.Find("cam2"));
    }

    [Fact]
    public void MoveByItsTypeEndsOnTheTargetAndHoldsTheScript()
    {
        ZTvmlengine teg = Scene.Build();
        teg.playScript("camera:position(name=Acam,x=0,y=1,z=0)\ncamera:move(name=Acam,x=2,y=1,z=0,speed=1,type=uniform)\nwait(time=0.1)");
        Engine.Run(2 / 60f + 0.5f);
        Assert.Equal(1f, Cam("Acam").position.x, 0.05f);
        Assert.Equal(2, teg.getLinenumber());
        Engine.Run(0.6f);
        Scene.Near(new Vector3(2, 1, 0), Cam("Acam").position);
        Assert.Equal(3, teg.getLinenumber());

        teg.playScript("camera:position(name=Acam,x=0,y=1,z=0)\ncamera:move(name=Acam,x=2,y=1,z=0,speed=1,type=servo,wait=no)");
        Engine.Run(2 / 60f);
        // servo closes a tenth of the gap each frame.
        Assert.Equal(0.2f, Cam("Acam").position.x, 0.001f);
        Engine.Run(2);
        Assert.Equal(2f, Cam("Acam").position.x, 0.01f);

        teg.playScript("camera:position(name=Acam,x=0,y=1,z=0,ry=0)\ncamera:move(name=Acam,x=2,y=1,z=0,ry=90,speed=1,type=humanlike,wait=no)\ncamera:wait_move(name=Acam)\nwait(time=0.1)");
        Engine.Run(3 / 60f);
        float early = Cam("Acam").position.x;
        Assert.True(early > 0 && early < 2f / 60, "humanlike starts slowly: " + early);
        Engine.Run(2);
        Assert.Equal(3, teg.getLinenumber());
        Engine.Run(6);
        Scene.Near(new Vector3(2, 1, 0), Cam("Acam").position, 0.01f);
        Assert.Equal(90f, Cam("Acam").eulerAngles.y, 0.5f);
        Assert.Equal(4, teg.getLinenumber());
    }

    [Fact]
    public void MoveTurnsTheShortWayRound()
    {
        ZTvmlengine teg = Scene.Build();
        teg.playScript("camera:position(name=Acam,ry=10)\ncamera:move(name=Acam,ry=350,speed=1,type=uniform)");
        Engine.Run(2 / 60f + 0.5f);
        Assert.Equal(0f, Mathf.DeltaAngle(0, Cam("Acam").eulerAngles.y), 0.5f);
        Engine.Run(0.6f);
        Assert.Equal(350f, Cam("Acam").eulerAngles.y, 0.01f);
    }

    [Fact]
    public void SwitchDisableAndRelativeOffset()
    {
        ZTvmlengine teg = Scene.Build();
        teg.playScript("camera:position(name=cam2,x=0,y=1,z=5)\ncamera:switch(name=cam2)\ncamera:switch(name=nosuch)");
        Engine.Run(4 / 60f);
        Assert.True(Cam("cam2").GetComponent<Camera>().enabled);
        Assert.True(Cam("cam2").GetComponent<AudioListener>().enabled);
        Assert.False(Cam("Acam").GetComponent<Camera>().enabled);
        Assert.False(Cam("Acam").GetComponent<AudioListener>().enabled);
        Assert.Contains("camera cam2 at (0, 1, 5)", Report.Screen());

        teg.playOnelinetvml("camera:disable(name=cam2,switch=on)");
        teg.playOnelinetvml("camera:move(name=cam2,x=3,y=1,z=5,speed=0.5,type=uniform,wait=no)");
        Engine.Run(1);
        Scene.Near(new Vector3(0, 1, 5), Cam("cam2").position);
        teg.playOnelinetvml("camera:disable(name=cam2,switch=off)");
        Engine.RunFrame();
        Scene.Near(new Vector3(3, 1, 5), Cam("cam2").position);

        teg.playOnelinetvml("camera:relativeoffset(name=cam2,switch=on,x=10,y=0,z=0,ry=90)");
        teg.playOnelinetvml("camera:position(name=cam2,x=0,y=1,z=2)");
        Engine.RunFrame();
        Scene.Near(new Vector3(12, 1, 0), Cam("cam2").position);
        Assert.Equal(90f, Cam("cam2").eulerAngles.y, 0.01f);

        // Cameras of the scene: the enabled one is current wherever it stands in the table, one on
        // a rig keeps its place on the rig, and a reset leaves only the first on.
        teg = Scene.Build(() =>
        {
            var rig = new GameObject("rig");
            rig.transform.position = new Vector3(0, 0, 10);
            rig.transform.rotation = Quaternion.Euler(0, 90, 0);
            var c1 = new GameObject("c1") { tag = "tvmlcamera" };
            c1.AddComponent<Camera>().enabled = false;
            c1.transform.parent = rig.transform;
            c1.transform.localPosition = new Vector3(1, 0, 0);
            new GameObject("c2") { tag = "tvmlcamera" }.AddComponent<Camera>();
        });
        Engine.RunFrame();
        Scene.Near(new Vector3(1, 0, 0), Cam("c1").localPosition);
        Assert.True(Cam("c2").GetComponent<Camera>().enabled);
        teg.playOnelinetvml("camera:switch(name=c1)");
        Assert.True(Cam("c1").GetComponent<Camera>().enabled);
        Assert.False(Cam("c2").GetComponent<Camera>().enabled);
        teg.reset();
        Assert.False(Cam("c1").GetComponent<Camera>().enabled);
        Assert.False(Cam("c1").GetComponent<AudioListener>().enabled);
        Assert.True(Cam("c2").GetComponent<Camera>().enabled);
    }

    [Fact]
    public void AutoswitchingFollowsWhoeverStartsToTalk()
    {
        ZTvmlengine teg = Scene.Build("anna", "bob");
        teg.playScript("character:position(name=anna,x=-2,z=0)\ncharacter:position(name=bob,x=2,z=0)\n"
            + "camera:position(name=onanna,x=-2,y=0.3,z=3,ry=180)\ncamera:position(name=onbob,x=2,y=0.3,z=3,ry=180)\n"
            + "camera:autoswitching(switch=on)\ncharacter:talk(name=bob,text=Hello,wait=yes)\ncharacter:talk(name=anna,text=Hi,wait=yes)\nwait(time=1)");
        Engine.Run(7 / 60f);
        Assert.True(Cam("onbob").GetComponent<Camera>().enabled);
        Engine.Run(2);
        Assert.True(Cam("onanna").GetComponent<Camera>().enabled);
        Assert.False(Cam("onbob").GetComponent<Camera>().enabled);

        teg.playOnelinetvml("camera:switch(name=Acam)");
        teg.reset();
        teg.playOnelinetvml("character:talk(name=bob,text=Nobody switches now,wait=no)");
        Engine.Run(0.1f);
        Assert.True(Cam("Acam").GetComponent<Camera>().enabled);
    }

    [Fact]
    public void EngineCameraCalls()
    {
        ZTvmlengine teg = Scene.Build();
        teg.playOnelinetvml("camera:position(name=cam2,x=1,y=2,z=3,rx=4,ry=5,rz=6)");
        float x = 0, y = 0, z = 0, rx = 0, ry = 0, rz = 0;
        teg.getCameraData("cam2", ref x, ref y, ref z, ref rx, ref ry, ref rz);
        Assert.Equal(new[] { 1f, 2, 3, 4, 5, 6 }, new[] { x, y, z, rx, ry, rz });
        Engine.RunFrame();

        teg.disableCamera("cam2");
        teg.playOnelinetvml("camera:position(name=cam2,x=7,y=2,z=3)");
        Engine.RunFrame();
        Assert.Equal(1f, Cam("cam2").position.x);
        teg.enableCamera("cam2");
        Engine.RunFrame();
        Assert.Equal(7f, Cam("cam2").position.x);

        teg.setRelativeCameraParameters("cam2", 0, 5, 0, 0, 0, 0);
        teg.playOnelinetvml("camera:relativeoffset(name=cam2,switch=on)");
        teg.playOnelinetvml("camera:position(name=cam2,x=1,y=1,z=1)");
        Engine.RunFrame();
        Scene.Near(new Vector3(1, 6, 1), Cam("cam2").position);
    }

    [Fact]
    public void LightsAreMadeSetSwitchedAndReset()
    {
        ZTvmlengine teg = Scene.Build();
        teg.playOnelinetvml("light:flat(name=sun,r=1,g=0.5,b=0,vx=0,vy=-1,vz=1,intensity=2,shadow=hard)");
        teg.playOnelinetvml("light:point(name=bulb,x=1,y=2,z=3,range=5,shadow=off)");
        teg.playOnelinetvml("light:spot(name=spot,x=0,y=3,z=0,vx=0,vy=-1,vz=0,intensity=1.5,range=8,spotangle=25)");
        Light sun = GameObject.Find("sun").GetComponent<Light>();
        Assert.Equal(LightType.Directional, sun.type);
        Assert.Equal(new Color(1, 0.5f, 0, 1), sun.color);
        Assert.Equal(2f, sun.intensity);
        Assert.Equal(LightShadows.Hard, sun.shadows);
        Scene.Near(new Vector3(0, -1, 1).normalized, sun.transform.forward);
        Light bulb = GameObject.Find("bulb").GetComponent<Light>();
        Assert.Equal(LightType.Point, bulb.type);
        Assert.Equal(new Vector3(1, 2, 3), bulb.transform.position);
        Assert.Equal(5f, bulb.range);
        Assert.Equal(LightShadows.None, bulb.shadows);
        Light spot = GameObject.Find("spot").GetComponent<Light>();
        Assert.Equal(LightType.Spot, spot.type);
        // At its position, aimed along its direction.
        Assert.Equal(new Vector3(0, 3, 0), spot.transform.position);
        Scene.Near(Vector3.down, spot.transform.forward);
        Assert.Equal(25f, spot.spotAngle);
        Assert.Equal(8f, spot.range);

        teg.playOnelinetvml("light:switch(name=light,switch=off)");
        Assert.Contains("light light off Directional", Report.Screen());
        teg.reset();
        Engine.RunFrame();
        Assert.Null(GameObject.Find("sun"));
        Assert.True(GameObject.Find("light").GetComponent<Light>().enabled);
    }
}
