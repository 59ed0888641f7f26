/*
 * Checks sit, stand, bow, look, gaze, shake, swing, mouth and gesture commands by reading bone
 * turns and positions on the actor anna. Angle gives the size of a bone's local turn whatever its
 * axis. Head gives the head's local Euler angles folded into -180..180. Script line numbers show
 * which commands hold the script until their motion ends.
 */
using UnityEngine;
using Xunit;

public class PostureTests
{
    /// <summary>
    /// Quaternion.Angle against identity gives a turn of 0 to 180 with no sign or axis, so it suits
    /// checks of how far a joint has bent.
    /// </summary>
    static float Angle(string bone) { return Quaternion.Angle(Quaternion.identity, Scene.Bone("anna", bone).localRotation); }
    static Vector3 Head() { Vector3 e = Scene.Bone("anna", "Head").localEulerAngles; return new Vector3(Mathf.DeltaAngle(0, e.x), Mathf.DeltaAngle(0, e.y), Mathf.DeltaAngle(0, e.z)); }

    [Fact]
    public void SitLowersTheHipsWithFeetPutAndStandRaisesThem()
    {
        ZTvmlengine teg = Scene.Build("anna");
        Vector3 foot = Scene.Bone("anna", "LeftFoot").position;
        teg.playScript("character:sit(name=anna,speed=1)\nwait(time=0.5)\ncharacter:stand(name=anna,speed=0.5)\nwait(time=1)\ncharacter:sit(name=anna,hiplevel=0.15,hipposition=-0.03,speed=0)");
        Engine.Run(0.5f);
        float half = Scene.Bone("anna", "hip").position.y;
        // Half way from the standing 0.208 down to the seated 0.082 is 0.145, inside this range.
        Assert.InRange(half, 0.13f, 0.16f);
        Engine.Run(0.6f);
        Scene.Near(new Vector3(0, 0.082f, -0.072f), Scene.Bone("anna", "hip").position);
        Assert.Equal(120f, Angle("LeftLeg"), 0);
        // The feet stay where they stood while the hips drop and move back.
        Scene.Near(foot, Scene.Bone("anna", "LeftFoot").position);
        Engine.Run(1.2f);
        Scene.Near(new Vector3(0, 0.208f, 0), Scene.Bone("anna", "hip").position);
        // By 2.3 s the stand has finished, with the knee straight and the hips at standing height.
        Assert.Equal(0f, Angle("LeftLeg"), 1);
        Engine.Run(1.1f);
        // hiplevel and hipposition give the seated hip height and its z directly.
        Scene.Near(new Vector3(0, 0.15f, -0.03f), Scene.Bone("anna", "hip").position);
        Scene.Near(foot, Scene.Bone("anna", "LeftFoot").position);
    }

    [Fact]
    public void BowBendsAtWaistAndChestAndComesBackUp()
    {
        ZTvmlengine teg = Scene.Build("anna");
        teg.playScript("character:bow(name=anna,speed=1,level=40)\nwait(time=1)");
        Engine.Run(1.05f);
        // level=40 is split evenly: 20 at the hips and 20 at the spine.
        Assert.Equal(20f, Angle("hip"), 1f);
        Assert.Equal(20f, Angle("Spine"), 1f);
        Assert.True(Scene.Bone("anna", "Head").position.z > 0.08f);
        Assert.Equal(1, teg.getLinenumber());
        Engine.Run(1.1f);
        Assert.Equal(0f, Angle("Spine"), 1);
        Assert.Equal(2, teg.getLinenumber());
    }

    [Fact]
    public void LookTurnsTheHeadToTheTargetAndTracksIt()
    {
        ZTvmlengine teg = Scene.Build("anna", "bob");
        teg.playScript("character:position(name=bob,x=1,z=1)\ncharacter:look(name=anna,target=bob,speed=0.5)\nwait(time=0.1)");
        Engine.Run(0.65f);
        // From the origin facing +z, bob at (1, 0, 1) is 45 to one side, and the eyes turn too.
        Assert.Equal(45f, Head().y, 1);
        Assert.Equal(0f, Head().x, 1);
        Assert.True(Scene.Bone("anna", "LeftEye").localEulerAngles.y > 5);
        teg.playOnelinetvml("character:position(name=bob,x=-1,z=1)");
        Engine.Run(0.1f);
        // With tracking on, moving bob to x=-1 turns the head to -45 within 0.1 s.
        Assert.Equal(-45f, Head().y, 1);

        // The camera is straight ahead at a height where the head needs no tilt, as the 0 checks
        // below show.
        teg.playOnelinetvml("camera:position(name=cam2,x=0,y=0.388,z=1)");
        Engine.RunFrame();
        teg.playOnelinetvml("character:look(name=anna,target=cam2,speed=0.5,track=off,wait=no)");
        Engine.Run(0.6f);
        Assert.Equal(0f, Head().y, 1);
        Assert.Equal(0f, Head().x, 1);
        teg.playOnelinetvml("camera:position(name=cam2,x=1,y=0.388,z=1)");
        Engine.Run(0.1f);
        // With track=off, moving the camera leaves the head where it was.
        Assert.Equal(0f, Head().y, 1);

        // The look at bob does not wait. The look with target lookforward then brings the head
        // back to forward.
        teg.playScript("character:look(name=anna,target=bob,speed=0.5,wait=no)\ncharacter:look(name=anna,target=lookforward)\nwait(time=0.1)");
        Engine.Run(3 / 60f);
        Assert.Equal(3, teg.getLinenumber());
        Engine.Run(0.6f);
        Assert.Equal(0f, Head().y, 1);
    }

    [Fact]
    public void GazeTurnsTheHeadToOrByTheAngles()
    {
        ZTvmlengine teg = Scene.Build("anna");
        teg.playScript("character:gaze(name=anna,rx=10,ry=30,speed=0.5)\ncharacter:gaze(name=anna,ry=-20,mode=relative,speed=0.5)\nwait(time=1)");
        Engine.Run(0.55f);
        // An absolute gaze reaches (10, 30, 0).
        Scene.Near(new Vector3(10, 30, 0), Head(), 0.1f);
        Engine.Run(0.6f);
        // The relative ry=-20 is added to the 30 already reached, giving 10.
        Scene.Near(new Vector3(10, 10, 0), Head(), 0.1f);
    }

    [Fact]
    public void ShakeAndSwingMoveOnUntilSwitchedOff()
    {
        ZTvmlengine teg = Scene.Build("anna");
        teg.playOnelinetvml("character:shake(name=anna,switch=on,degree=2)");
        teg.playOnelinetvml("character:swing(name=anna,switch=on,speed=1,degree=1)");
        float yaw = 0, roll = 0;
        // Peaks are taken as absolute values over 120 frames, so the checks match the amplitude
        // whichever way each motion starts.
        for (int i = 0; i < 120; i++)
        {
            Engine.RunFrame();
            yaw = Mathf.Max(yaw, Mathf.Abs(Head().y));
            roll = Mathf.Max(roll, Mathf.Abs(Mathf.DeltaAngle(0, Scene.Bone("anna", "Spine").localEulerAngles.z)));
        }
        // Shake at degree 2 peaks at 20 of head yaw, and swing at degree 1 at 5 of spine roll.
        Assert.Equal(20f, yaw, 0.5f);
        Assert.Equal(5f, roll, 0.5f);
        teg.playOnelinetvml("character:shake(name=anna,switch=off)");
        teg.playOnelinetvml("character:swing(name=anna,switch=off)");
        // Once switched off, both come back to rest within a second.
        Engine.Run(1);
        Assert.Equal(0f, Head().y, 1);
        Assert.Equal(0f, Angle("Spine"), 1);
    }

    [Fact]
    public void OpenmouthOpensAndClosesTheJaw()
    {
        ZTvmlengine teg = Scene.Build("anna");
        teg.playScript("character:openmouth(name=anna,switch=on,degree=0.5,speed=0.5)\nwait(time=0.1)\ncharacter:openmouth(name=anna,switch=off,speed=0.5)");
        Engine.Run(0.3f);
        Assert.Equal(1, teg.getLinenumber());
        Engine.Run(0.4f);
        // 0.5 of Modelinfo's 0.6 radians.
        Assert.Equal(0.3f * Mathf.Rad2Deg, Angle("Jaw"), 1);
        Engine.Run(0.8f);
        Assert.Equal(0f, Angle("Jaw"), 1);
    }

    [Fact]
    public void GestureMovesHeadAndArmsWithTheSpeech()
    {
        ZTvmlengine teg = Scene.Build("anna");
        // Runs a frame so the talk can start, then steps frames until IsTalk is false. It keeps
        // the largest forward z or absolute x turn of the bone. If no talk is running after that
        // first frame, it returns 0.
        float Moved(string bone, bool forward = false)
        {
            float most = 0;
            ZActor anna = GameObject.Find("anna").GetComponent<ZActor>();
            Engine.RunFrame();
            while (anna.IsTalk())
            {
                Transform b = Scene.Bone("anna", bone);
                most = Mathf.Max(most, forward ? b.position.z : Mathf.Abs(Mathf.DeltaAngle(0, b.localEulerAngles.x)));
                Engine.RunFrame();
            }
            return most;
        }
        teg.playOnelinetvml("character:gesture(name=anna,switch=on,type=stress,speed=1,degree=1)");
        teg.playOnelinetvml("character:talk(name=anna,text=Nodding along to every loud syllable,wait=no)");
        // Gesture type stress nods the head along with the speech.
        Assert.True(Moved("Head") > 0.5f);
        teg.playOnelinetvml("character:talk(name=anna,text=But the arms stay still,wait=no)");
        // The stress gesture leaves the arms still.
        Assert.Equal(0f, Moved("LeftArm"), 3);
        teg.playOnelinetvml("character:gesture(name=anna,switch=off)");
        Engine.Run(1);
        teg.playOnelinetvml("character:talk(name=anna,text=Now nothing moves,wait=no)");
        // With gesture off and a second gone, a talk moves the head by nothing to three places.
        Assert.Equal(0f, Moved("Head"), 3);
        // autogesture is what brings the arms into the speech.
        teg.playOnelinetvml("character:autogesture(name=anna,switch=on)");
        teg.playOnelinetvml("character:talk(name=anna,text=And now the arms move as well,wait=no)");
        // The hand comes forward.
        Assert.True(Moved("LeftHand", true) > 0.002f);
    }
}
