/*
 * Checks pose definition and playback, pose sequences, and motion capture from BVH text. Poses and
 * sequences are defined by script lines and then played with a speed in seconds and an easing
 * type. Mocap files are written into Resources, opened by openmocap under a motion name, and
 * played on the actor's bones through ZActorMocap. Bone angles are compared as local Euler values
 * folded into -180..180, so turns either way read as signed numbers.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class PoseTests
{
    static Vector3 Euler(string bone)
    {
        Vector3 e = Scene.Bone("anna", bone).localEulerAngles;
        // DeltaAngle(0, a) folds Unity's 0..360 Euler values into -180..180, so 340 becomes -20.
        return new Vector3(Mathf.DeltaAngle(0, e.x), Mathf.DeltaAngle(0, e.y), Mathf.DeltaAngle(0, e.z));
    }

    [Fact]
    public void DefineposeKeepsOnlyTheGivenAxesAndPoseMovesTheJoints()
    {
        ZTvmlengine teg = Scene.Build("anna");
        teg.playScript("character:definepose(name=anna,pose=lift,joint=LeftShoulder,rx=30)\n"
            + "character:definepose(name=anna,pose=out,joint=LeftShoulder,rz=-60)\n"
            + "character:definepose(name=anna,pose=out,joint=RightElbow,rx=-20)\n"
            + "character:definepose(name=anna,pose=more,joint=LeftShoulder,rz=10,relative=on)\n"
            + "character:pose(name=anna,pose=lift,speed=1,type=servo)\ncharacter:pose(name=anna,pose=out,speed=1,type=uniform)\nwait(time=0.5)\n"
            + "character:pose(name=anna,pose=nosuch)\ncharacter:pose(name=anna,pose=more,speed=0,wait=no)\ncharacter:wait_pose(name=anna)\nwait(time=1)");
        Engine.Run(4 / 60f + 0.5f);
        Assert.Equal(5, teg.getLinenumber());
        // servo eases in: seven eighths of the way at half time.
        Assert.Equal(30f * 0.875f, Euler("LeftArm").x, 1f);
        // The pose joint LeftShoulder drives the bone named LeftArm.
        Engine.Run(1.05f);
        Assert.Equal(6, teg.getLinenumber());
        // The out pose sets only rz=-60, so half way through its uniform second the arm is at -30
        // about z.
        Assert.Equal(-30f, Euler("LeftArm").z, 3f);
        Engine.Run(0.6f);
        Assert.Equal(7, teg.getLinenumber());
        // Pose out, defined only about z, leaves the x=30 that lift set, giving (30, 0, -60).
        Scene.Near(new Vector3(30, 0, -60), Euler("LeftArm"), 0.01f);
        // Poses turn the joints from the model's own pose, not from the rest that Modelinfo gives.
        Scene.Near(new Vector3(-20, 0, 0), Euler("RightForeArm"), 0.01f);
        Engine.Run(0.6f);
        Assert.Equal(11, teg.getLinenumber());
        Scene.Near(new Vector3(30, 0, -50), Euler("LeftArm"), 0.01f);
    }

    [Fact]
    public void SequenceposeTakesThePosesInTurn()
    {
        ZTvmlengine teg = Scene.Build("anna");
        teg.playScript("character:definepose(name=anna,pose=a,joint=Head,ry=40)\ncharacter:definepose(name=anna,pose=b,joint=Head,ry=-40)\n"
            + "character:definesequencepose(name=anna,sequencepose=shake,pose=a,speed=0.5,type=uniform)\n"
            + "character:definesequencepose(name=anna,sequencepose=shake,pose=b,speed=1,type=uniform)\n"
            + "character:sequencepose(name=anna,sequencepose=shake,speed=1,wait=no)\ncharacter:wait_sequencepose(name=anna)\nwait(time=1)");
        Engine.Run(5 / 60f + 0.5f);
        // Pose a has finished, so the head is at 40.
        Assert.Equal(40f, Euler("Head").y, 1f);
        Engine.Run(0.5f);
        // Half way through b's second, the head passes 0 on its way from 40 to -40.
        Assert.Equal(0f, Euler("Head").y, 2f);
        Assert.Equal(6, teg.getLinenumber());
        Engine.Run(0.6f);
        Assert.Equal(-40f, Euler("Head").y, 0.1f);
        Assert.Equal(7, teg.getLinenumber());
    }

    /// <summary>
    /// The hips carry six channels, and each joint turns in Z, X, Y order. Each frame line has 18
    /// values: the hips' position and turns, then the turns of LeftHip, LeftKnee, LeftAnkle and
    /// Chest. The leg offsets add up to 4 + 4 + 2 = 10 units, so hips at y=10 stand on the ground.
    /// The three frames are 0.5 s apart.
    /// </summary>
    const string Bvh = @"HIERARCHY
ROOT Hips
{
  OFFSET 0 0 0
  CHANNELS 6 Xposition Yposition Zposition Zrotation Xrotation Yrotation
  JOINT LeftHip
  {
    OFFSET 1 0 0
    CHANNELS 3 Zrotation Xrotation Yrotation
    JOINT LeftKnee
    {
      OFFSET 0 -4 0
      CHANNELS 3 Zrotation Xrotation Yrotation
      JOINT LeftAnkle
      {
        OFFSET 0 -4 0
        CHANNELS 3 Zrotation Xrotation Yrotation
        End Site
        {
          OFFSET 0 -2 1
        }
      }
    }
  }
  JOINT Chest
  {
    OFFSET 0 2 0
    CHANNELS 3 Zrotation Xrotation Yrotation
  }
}
MOTION
Frames: 3
Frame Time: 0.5
0 10 0 0 0 0 0 0 0 0 10 0 0 0 0 0 0 0
1 10 0 0 0 0 0 0 0 0 20 0 0 0 0 0 20 0
2 12 0 0 0 0 0 0 0 0 30 0 0 0 0 0 40 10
";

    static void WriteBvh(string name)
    {
        // Writes into Resources, so openmocap can find the file by name.
        File.WriteAllText(Path.Combine(Application.dataPath, "Resources", name + ".bvh"), Bvh);
    }

    [Fact]
    public void OpenmocapReadsFramesFromAFileOrAResource()
    {
        WriteBvh("motionfile");
        ZTvmlengine teg = Scene.Build("anna");
        teg.playOnelinetvml("character:openmocap(motion=m1,filename=motionfile.bvh)");
        teg.playOnelinetvml("character:openmocap(motion=m2,filename=motionfile)");
        // m1 gives the file name with its extension and m2 without. m3 names no file and gets no
        // id, so getMocapID returns -1.
        teg.playOnelinetvml("character:openmocap(motion=m3,filename=nosuch)");
        ZActorMocap mocap = teg.GetComponent<ZActorMocap>();
        Assert.Equal(3, mocap.getFrameCount(mocap.getMocapID("m1")));
        Assert.Equal(3, mocap.getFrameCount(mocap.getMocapID("m2")));
        Assert.Equal(-1, mocap.getMocapID("m3"));
        var frame = new ManData { node = new Node[23] };
        mocap.getMotiondata(mocap.getMocapID("m2"), ref frame, 1.0f, 0, 3, false);
        // At time 1.0 with frames 0.5 s apart, this is frame 2, where the chest turns 40 about x
        // and 10 about y.
        Assert.Equal(40f, frame.node[1].rx);
        Assert.Equal(10f, frame.node[1].ry);
        // The hips' position of 2 and 12 units, divided by the 10-unit leg, gives 0.2 and 1.2.
        Assert.Equal(0.2f, frame.node[0].mx, 4);
        Assert.Equal(1.2f, frame.node[0].my, 4);

        // The file's decimals are read with a dot, whatever the culture.
        File.WriteAllText(Path.Combine(Application.dataPath, "Resources", "motiondecimal.bvh"), Bvh.Replace("OFFSET 0 -2 1", "OFFSET 0 -2.0 1"));
        Scene.InCommaCulture(() => teg.playOnelinetvml("character:openmocap(motion=m4,filename=motiondecimal)"));
        mocap.getMotiondata(mocap.getMocapID("m4"), ref frame, 1.0f, 0, 3, false);
        Assert.Equal(0.2f, frame.node[0].mx, 4);
    }

    [Fact]
    public void MocapPlaysOnTheBonesAndReturnsToTheFirstPose()
    {
        WriteBvh("motionplay");
        ZTvmlengine teg = Scene.Build("anna");
        teg.playScript("character:openmocap(motion=m,filename=motionplay.bvh)\n"
            + "character:mocap(name=anna,motion=m,preresettime=0.5,resettime=0.5,xzscale=2,yscale=1)\nwait(time=1)");
        // Half way through the 0.5 s blend-in, the knee is at 5, half of frame 0's 10. The BVH
        // LeftKnee drives the bone LeftLeg.
        Engine.Run(2 / 60f + 0.25f);
        // Blending in towards the first frame.
        Assert.Equal(5f, Euler("LeftLeg").x, 0.5f);
        Engine.Run(0.75f);
        // Half a second into the motion is frame 1, where the chest, which drives Spine, and the
        // knee are both at 20.
        Assert.Equal(20f, Euler("Spine").x, 0.5f);
        Assert.Equal(20f, Euler("LeftLeg").x, 0.5f);
        Engine.Run(0.25f);
        // Between the last two frames: chest 30 about x, then 5 about y (turned to the engine's hand).
        Assert.InRange(Quaternion.Angle(Quaternion.Euler(30, 0, 0) * Quaternion.Euler(0, -5, 0), Scene.Bone("anna", "Spine").localRotation), 0f, 0.5f);
        Engine.Run(0.65f);
        // The motion has ended after its second, and the script is on its wait line.
        Assert.Equal(2, teg.getLinenumber());
        // The last frame: hips 1.2 leg lengths up, moved 0.2 leg lengths along -x, twice over.
        Scene.Near(new Vector3(-0.2f * 0.21f * 2, 1.2f * 0.21f, 0), Scene.Bone("anna", "hip").position, 0.002f);
        Engine.Run(0.7f);
        // Over resettime's 0.5 s the actor goes back to its standing pose: spine at 0, hips at
        // 0.208, and the wait line done.
        Assert.Equal(0f, Euler("Spine").x, 0.1f);
        Assert.Equal(0.208f, Scene.Bone("anna", "hip").position.y, 4);
        Assert.Equal(3, teg.getLinenumber());
    }

    [Fact]
    public void MocapOptionsRangeRepeatSpeedIgnoredJointsAndHold()
    {
        WriteBvh("motionopts");
        ZTvmlengine teg = Scene.Build("anna");
        teg.playScript("character:openmocap(motion=m,filename=motionopts.bvh)\n"
            + "character:mocap(name=anna,motion=m,preresettime=0,from=1,to=2,speed=2,repeat=2,stopmode=hold,ydiff=on,jointignored=LeftKnee)\nwait(time=1)");
        Engine.Run(3 / 60f);
        Assert.Equal(20f, Euler("Spine").x, 2f);
        // LeftKnee is in jointignored, so LeftLeg stays at 0 although frames 1 and 2 turn the
        // knee.
        Assert.Equal(0f, Euler("LeftLeg").x, 0.01f);
        // Frames 1 to 2 last a second: at double speed half a second, twice over.
        Engine.Run(0.5f);
        // The first pass of 0.5 s has ended and the second starts again at frame 1, so the chest
        // is back at 20.
        Assert.Equal(20f, Euler("Spine").x, 2f);
        Assert.Equal(2, teg.getLinenumber());
        Engine.Run(0.55f);
        Assert.Equal(3, teg.getLinenumber());
        // stopmode=hold keeps frame 2's chest of 40 about x and 10 about y, with y negated as in
        // the earlier played motion.
        Assert.InRange(Quaternion.Angle(Quaternion.Euler(40, 0, 0) * Quaternion.Euler(0, -10, 0), Scene.Bone("anna", "Spine").localRotation), 0f, 0.1f);
        // ydiff keeps only the change of height from the first frame played: 0.2 leg lengths.
        Assert.Equal(0.208f + 0.2f * 0.21f, Scene.Bone("anna", "hip").position.y, 3);

        // A walk takes the legs and the hips back from the held motion.
        teg.playOnelinetvml("character:walk(name=anna,step=2,speed=0.5,wait=no)");
        float thigh = 0;
        for (int i = 0; i < 60 * 2; i++)
        {
            Engine.RunFrame();
            thigh = Mathf.Max(thigh, Mathf.Abs(Euler("LeftUpLeg").x));
        }
        Assert.True(thigh > 10, "thigh turned " + thigh);
        // After two steps the hips are back at standing height, 0.4 ahead along z.
        Scene.Near(new Vector3(0, 0.208f, 0.4f), Scene.Bone("anna", "hip").position, 0.001f);
    }

    [Fact]
    public void MocapComposesAJointsTurnsInTheFilesChannelOrder()
    {
        // The two frames are the same. The hips stand at y=4, level with LeftHip's offset of -4,
        // and LeftShoulder turns Z -80 and Y 40.
        File.WriteAllText(Path.Combine(Application.dataPath, "Resources", "armup.bvh"), "HIERARCHY\nROOT Hips\n{\nOFFSET 0 0 0\n"
            + "CHANNELS 6 Xposition Yposition Zposition Zrotation Xrotation Yrotation\nJOINT LeftHip\n{\nOFFSET 1 -4 0\nCHANNELS 3 Zrotation Xrotation Yrotation\n}\n"
            + "JOINT LeftShoulder\n{\nOFFSET 1 4 0\nCHANNELS 3 Zrotation Xrotation Yrotation\n}\n}\nMOTION\nFrames: 2\nFrame Time: 0.1\n"
            + "0 4 0 0 0 0 0 0 0 -80 0 40\n0 4 0 0 0 0 0 0 0 -80 0 40\n");
        ZTvmlengine teg = Scene.Build("anna");
        teg.playScript("character:openmocap(motion=up,filename=armup.bvh)\ncharacter:mocap(name=anna,motion=up,preresettime=0,stopmode=hold)");
        Engine.Run(0.5f);
        // Z -80 then Y 40 from the T-pose: the left arm down, forward and in.
        Vector3 arm = (Scene.Bone("anna", "LeftForeArm").position - Scene.Bone("anna", "LeftArm").position).normalized;
        Scene.Near(new Vector3(-0.133f, -0.754f, -0.643f), arm, 0.002f);
    }
}
