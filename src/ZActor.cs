using UnityEngine;

/// <summary>
/// A character: the engine's character commands act on its bones (named by Modelinfo) and its
/// speech (ZTts). Each motion has a part in manmove with a running status and a wait flag.
/// </summary>
public class ZActor : MonoBehaviour
{
    /// <summary>One motion's state: running, and whether the script waits for it.</summary>
    public struct Motion
    {
        public bool status;
        public bool wait;
    }

    public struct ManMove
    {
        public Motion talk, walk, step, stop, sit, stand, turn, bow, look, gaze, jump, openmouth, pose, sequencepose, mocap, tumble;
    }

    public ManMove manmove;

    public void initialize() { }
    public void reset() { }
    public void clearStatus() { }
    public void clearWaiting() { }
    public void pauseTTS() { }
    public void resumeTTS() { }
    public void stopTTS() { }

    public bool IsTalk() { return manmove.talk.status; }
    public bool IsWalk() { return manmove.walk.status; }
    public bool IsStep() { return manmove.step.status; }
    public bool IsStop() { return manmove.stop.status; }
    public bool IsSit() { return manmove.sit.status; }
    public bool IsStand() { return manmove.stand.status; }
    public bool IsTurn() { return manmove.turn.status; }
    public bool IsBow() { return manmove.bow.status; }
    public bool IsLook() { return manmove.look.status; }
    public bool IsGaze() { return manmove.gaze.status; }
    public bool IsJump() { return manmove.jump.status; }
    public bool IsOpenmouth() { return manmove.openmouth.status; }
    public bool IsPose() { return manmove.pose.status; }
    public bool IsSequencepose() { return manmove.sequencepose.status; }
    public bool IsMocap() { return manmove.mocap.status; }
    public bool IsTumble() { return manmove.tumble.status; }

    public void Talk(string text, float speed) { }
    public void Setvoice(string voicetype, float speed, float pitch, float volume, float adjlevel, float adjlpf) { }
    public void Position(float x, float y, float z, float rx, float ry, float rz, float scale, string posture) { }
    public void Visible(bool visible) { }
    public void Gesture(bool on, string type, float speed, float degree) { }
    public void Autogesture(bool on, string type) { }
    public void Walk(int step, float speed, float stride, float raise, float updown, float bodyswing, float armswing, float headswing, float waistlevel,
        bool defaultstride, bool defaultraise, bool defaultupdown, bool defaultbodyswing, bool defaultarmswing, bool defaultheadswing, bool defaultwaistlevel) { }
    public void Walk(float x, float z, float speed, float stride, float raise, float updown, float bodyswing, float armswing, float headswing, float waistlevel,
        bool defaultstride, bool defaultraise, bool defaultupdown, bool defaultbodyswing, bool defaultarmswing, bool defaultheadswing, bool defaultwaistlevel) { }
    public void Step(float x, float y, float z, float speed, float raise, string type, float updown, float bodyswing, float armswing, float headswing, float waistlevel,
        bool defaultraise, bool defaultupdown, bool defaultbodyswing, bool defaultarmswing, bool defaultheadswing, bool defaultwaistlevel) { }
    public void Stop() { }
    public void Sit(float speed, float hiplevel, float hipposition, bool defaulthiplevel, bool defaulthipposition) { }
    public void Stand(float speed) { }
    public void Turn(float d, float speed, string type, string mode) { }
    public void Bow(float speed, float level, string type) { }
    public void Look(GameObject target, SLook look) { }
    public void Gaze(float rx, float ry, float rz) { }
    public void Gaze(float rx, float ry, float rz, SGaze gaze) { }
    public void Jump(float x, float y, float z, float d, float height, float speed, float spin, string mode) { }
    public void Tumble(float rx, float rz, float speed) { }
    public void Shake(bool on, float degree) { }
    public void Swing(bool on, float speed, float degree, string type) { }
    public void Openmouth(bool on, float degree, float speed) { }
    public void Pose(string pose, float speed, string type) { }
    public void Definepose(string pose, string joint, float rx, float ry, float rz, float mx, float my, float mz,
        int rxis, int ryis, int rzis, int mxis, int myis, int mzis, bool relative) { }
    public void Definesequencepose(string sequencepose, string pose, float speed, string type) { }
    public void Sequencepose(string sequencepose, float speed) { }
    public void Mocap(ZActorMocap mocapdb, string motion, float preresettime, float resettime, string stopmode, float yscale, float xzscale,
        float speed, int repeat, int from, int to, bool ydiff, string jointignored) { }
}
