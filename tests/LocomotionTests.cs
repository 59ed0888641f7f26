/*
 * Drives character walk, step, stop, turn, jump and tumble commands and checks where the actor and
 * its bones are as time passes. playScript runs a script whose current line, read by
 * getLinenumber, stays on a motion until it ends. playOnelinetvml with wait=no returns at once.
 * Engine.Run advances time in seconds and RunFrame by a single frame, 60 to the second, as the
 * two-second loops of 120 frames assume.
 */
using UnityEngine;
using Xunit;

public class LocomotionTests
{
    /// <summary>
    /// Looked up by name on every read, so it always gives the actor object present at that moment.
    /// </summary>
    static Transform Anna { get { return GameObject.Find("anna").transform; } }

    [Fact]
    public void WalkTurnsStepsAlongAndEndsStandingOnTheTarget()
    {
        ZTvmlengine teg = Scene.Build("anna");
        teg.playScript("character:walk(name=anna,x=1,z=0,speed=0.5)\nwait(time=1)");
        // lowest starts at 1, above any hip height seen, so the first frame sets it.
        float lift = 0, bend = 0, lowest = 1;
        for (int i = 0; i < 60 * 2; i++)
        {
            Engine.RunFrame();
            // For the whole two seconds of this loop the walk holds the script on its first line.
            Assert.Equal(1, teg.getLinenumber());
            // Foot lift is measured from 0.054, the foot height checked once the actor stands at
            // the target.
            lift = Mathf.Max(lift, Scene.Bone("anna", "RightFoot").position.y - 0.054f);
            bend = Mathf.Max(bend, Quaternion.Angle(Quaternion.identity, Scene.Bone("anna", "RightLeg").localRotation));
            lowest = Mathf.Min(lowest, Scene.Bone("anna", "hip").position.y);
        }
        // Walking from the origin to x=1, z=0 turns the actor to face +x, a yaw of 90.
        Assert.Equal(90f, Anna.eulerAngles.y, 2);
        Assert.True(Anna.position.x > 0.2f && Anna.position.x < 0.8f, "walking at " + Anna.position.x);
        Assert.Equal(0.0405f, lift, 3);
        Assert.True(bend > 20, "knee bent " + bend);
        Assert.Equal(0.19f, lowest, 3);
        // Two more seconds end the walk, and the script moves on to its wait line.
        Engine.Run(2);
        Assert.Equal(2, teg.getLinenumber());
        Scene.Near(new Vector3(1, 0, 0), Anna.position);
        Assert.Equal(90f, Anna.eulerAngles.y, 2);
        Assert.Equal(0.208f, Scene.Bone("anna", "hip").position.y, 4);
        Scene.Near(new Vector3(1, 0.054f, -0.03f), Scene.Bone("anna", "RightFoot").position);

        // step=3 with stride=0.1 walks three strides with no target, ending 0.3 along z.
        teg.playScript("character:walk(name=anna,step=3,stride=0.1,speed=0.2)");
        Engine.Run(2);
        Scene.Near(new Vector3(0, 0, 0.3f), Anna.position);
    }

    [Fact]
    public void StepMovesInTheActorsFrameAndStopEndsIt()
    {
        ZTvmlengine teg = Scene.Build("anna");
        teg.playOnelinetvml("character:position(name=anna,ry=90)");
        teg.playOnelinetvml("character:step(name=anna,x=0.1,z=0.2,speed=0.3,wait=no)");
        Engine.Run(3);
        // Facing +x after ry=90, the actor's own z maps to world x and its x to world -z, so
        // x=0.1, z=0.2 lands at (0.2, 0, -0.1).
        Scene.Near(new Vector3(0.2f, 0, -0.1f), Anna.position);
        Assert.Equal(90f, Anna.eulerAngles.y, 2);

        teg.playOnelinetvml("character:walk(name=anna,x=5,z=-0.1,speed=0.5,wait=no)");
        Engine.Run(1.5f);
        teg.playOnelinetvml("character:stop(name=anna)");
        float x = Anna.position.x;
        Engine.Run(1);
        // After stop, x must not change over a further second.
        Assert.Equal(x, Anna.position.x, 4);
        Assert.True(x < 1, "stopped at " + x);
        Assert.False(GameObject.Find("anna").GetComponent<ZActor>().IsWalk());
        Assert.Equal(0.208f, Scene.Bone("anna", "hip").position.y, 4);
        // A stopped actor ends with both feet at the same x.
        Assert.Equal(Scene.Bone("anna", "LeftFoot").position.x, Scene.Bone("anna", "RightFoot").position.x, 4);
    }

    [Fact]
    public void ArmSwingMovesTheHandsForwardAndBack()
    {
        ZTvmlengine teg = Scene.Build("anna");
        teg.playOnelinetvml("character:walk(name=anna,step=2,armswing=40,speed=0.5,wait=no)");
        float ahead = 0, behind = 0;
        for (int i = 0; i < 90; i++)
        {
            Engine.RunFrame();
            // The hand's z is taken relative to the body, so moving forward does not count as
            // swing.
            float z = Scene.Bone("anna", "LeftHand").position.z - Anna.position.z;
            ahead = Mathf.Max(ahead, z);
            behind = Mathf.Min(behind, z);
        }
        // The swing must reach past 0.05 both ahead of and behind the body.
        Assert.True(ahead > 0.05f && behind < -0.05f, "hand from " + behind + " to " + ahead);
    }

    [Fact]
    public void TurnGoesTheShortWayRound()
    {
        ZTvmlengine teg = Scene.Build("anna");
        // Turning from 0 to d=270 goes the short way through 315 at half time. The relative 100
        // from 270 then ends at 370, which reads back as 10.
        teg.playScript("character:turn(name=anna,d=270,speed=1)\nwait(time=0.5)\ncharacter:turn(name=anna,d=100,mode=relative,speed=1)");
        Engine.Run(0.5f);
        Assert.Equal(315f, Anna.eulerAngles.y, 2f);
        Engine.Run(0.7f);
        Assert.Equal(270f, Anna.eulerAngles.y, 1);
        Engine.Run(2);
        Assert.Equal(10f, Anna.eulerAngles.y, 1);
    }

    [Fact]
    public void JumpHopsAlongAParabolaAndLandsFacingD()
    {
        ZTvmlengine teg = Scene.Build("anna");
        teg.playScript("character:jump(name=anna,x=1,y=0,z=1,d=45,height=0.5,speed=1,spin=1)\nwait(time=1)");
        Engine.Run(0.5f);
        Assert.Equal(1, teg.getLinenumber());
        // Half way through the one-second hop, the actor is half way along and at the full height
        // of 0.5.
        Scene.Near(new Vector3(0.5f, 0.5f, 0.5f), Anna.position, 0.03f);
        // A whole spin plus 45 degrees, turned as far as the hop has come.
        Assert.Equal(405f * Anna.position.x - 180f, Anna.eulerAngles.y - 180f, 0.5f);
        Engine.Run(0.6f);
        Scene.Near(new Vector3(1, 0, 1), Anna.position);
        Assert.Equal(45f, Anna.eulerAngles.y, 2);
        Assert.Equal(2, teg.getLinenumber());

        // mode=relative moves z by -1 from (1, 0, 1), landing at (1, 0, 0).
        teg.playOnelinetvml("character:jump(name=anna,x=0,y=0,z=-1,d=0,height=0.2,speed=1,mode=relative,wait=no)");
        Engine.Run(1.1f);
        Scene.Near(new Vector3(1, 0, 0), Anna.position);
    }

    [Fact]
    public void TumbleTiltsAboutTheFeetAndHoldsTheScript()
    {
        ZTvmlengine teg = Scene.Build("anna");
        teg.playScript("character:tumble(name=anna,rx=90,rz=0,speed=1)\nwait(time=1)");
        Engine.Run(0.5f);
        Assert.Equal(1, teg.getLinenumber());
        // After half the time, half of rx=90.
        Assert.Equal(45f, Anna.eulerAngles.x, 2f);
        Engine.Run(0.6f);
        Assert.Equal(2, teg.getLinenumber());
        // The tilt is about the feet, so the root stays at the origin.
        Assert.Equal(Vector3.zero, Anna.position);
        // Lying on its face: the head is forward, at the height of the feet.
        Transform head = Scene.Bone("anna", "Head");
        Assert.Equal(0f, head.position.y, 2);
        Assert.True(head.position.z > 0.3f, "head at " + head.position);

        teg.playScript("character:tumble(name=anna,rx=0,rz=30,speed=1,wait=no)\ncharacter:wait_tumble(name=anna)\nwait(time=1)");
        Engine.Run(0.5f);
        Assert.Equal(2, teg.getLinenumber());
        Engine.Run(0.6f);
        Assert.Equal(3, teg.getLinenumber());
    }
}
