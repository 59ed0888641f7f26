using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A character: the engine's character commands act on its bones (named by Modelinfo, found
/// anywhere under the actor) and its speech (ZTts). Each motion has a part in manmove with a running
/// status and a wait flag; motions run over frames as coroutines that change the actor's pose
/// state, and LateUpdate lays the bones out from that state every frame. Legs are placed by
/// two-bone inverse kinematics from Modelinfo's lengths, so feet stay where they are put.
/// Times given as speed are in seconds, as for cameras and props; a mocap's speed is its rate.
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

    enum Part { talk, walk, step, stop, sit, stand, turn, bow, look, gaze, jump, openmouth, pose, sequencepose, mocap, tumble }

    /// <summary>The actor's own swing defaults, in degrees, for a walk that leaves them out.</summary>
    const float defaultArmswing = 20f, defaultBodyswing = 5f, defaultHeadswing = 3f;
    const int NODES = 23;

    /// <summary>The BVH joint names of ZActorMocap's node map, by node.</summary>
    static readonly string[] jointnames = {
        "Hips", "Chest", "LeftCollar", "LeftShoulder", "LeftElbow", "LeftWrist", "RightCollar", "RightShoulder", "RightElbow", "RightWrist",
        "LeftHip", "LeftKnee", "LeftAnkle", "", "RightHip", "RightKnee", "RightAnkle", "", "Neck", "Head" };

    Modelinfo info;
    ZTts tts;
    ZActorPose poses;

    /// <summary>Bones by node of the map; jaw and eyes beside them.</summary>
    readonly Transform[] node = new Transform[20];
    Transform jaw, leye, reye;
    readonly Dictionary<Transform, Quaternion> rest = new Dictionary<Transform, Quaternion>();
    readonly Dictionary<Transform, Quaternion> bind = new Dictionary<Transform, Quaternion>();
    readonly Dictionary<Transform, Quaternion> restFromRoot = new Dictionary<Transform, Quaternion>();
    Vector3 hipRest;
    float footHeight;
    readonly float[] footSide = new float[2];

    Vector3 firstPosition;
    Quaternion firstRotation;
    Vector3 firstScale;

    // The pose state that LateUpdate lays the bones out from.
    float heading, tiltX, tiltZ;
    float hipLevel, hipPosition, hipBob;
    /// <summary>Ankles in the actor's own frame: 0 left, 1 right.</summary>
    readonly Vector3[] foot = new Vector3[2];
    float waist, chest, bodyYaw, sway, armSwing;
    Vector3 head, eyes;
    float mouth, nod, armGesture;
    readonly Vector3[] joint = new Vector3[NODES];
    readonly bool[] jointSet = new bool[NODES];
    Vector3 hipOffset;

    GameObject lookTarget;
    bool lookTracking;
    bool shakeOn, swingOn, gestureOn;
    float shakeDegree, swingSpeed, swingDegree, shakeAngle, gestureSpeed, gestureDegree;
    string gestureType = "";
    Coroutine lookforward;

    readonly Coroutine[] running = new Coroutine[16];

    ref Motion M(Part p)
    {
        switch (p)
        {
            case Part.talk: return ref manmove.talk;
            case Part.walk: return ref manmove.walk;
            case Part.step: return ref manmove.step;
            case Part.stop: return ref manmove.stop;
            case Part.sit: return ref manmove.sit;
            case Part.stand: return ref manmove.stand;
            case Part.turn: return ref manmove.turn;
            case Part.bow: return ref manmove.bow;
            case Part.look: return ref manmove.look;
            case Part.gaze: return ref manmove.gaze;
            case Part.jump: return ref manmove.jump;
            case Part.openmouth: return ref manmove.openmouth;
            case Part.pose: return ref manmove.pose;
            case Part.sequencepose: return ref manmove.sequencepose;
            case Part.mocap: return ref manmove.mocap;
            default: return ref manmove.tumble;
        }
    }

    /// <summary>Starts a motion in its part, ending the one that ran there.</summary>
    void Run(Part p, IEnumerator body)
    {
        Halt(p);
        M(p).status = true;
        running[(int)p] = StartCoroutine(Track(p, body));
    }

    IEnumerator Track(Part p, IEnumerator body)
    {
        while (body.MoveNext())
            yield return body.Current;
        M(p).status = false;
    }

    void Halt(Part p)
    {
        if (running[(int)p] != null)
            StopCoroutine(running[(int)p]);
        running[(int)p] = null;
        M(p).status = false;
    }

    /// <summary>Calls step with 0..1 over the time: servo eases in, humanlike accelerates and
    /// settles, other types move evenly; 0 or less is at once.</summary>
    static IEnumerator Over(float seconds, string type, Action<float> step)
    {
        for (float t = 0; t < seconds; t += Time.deltaTime)
        {
            float f = t / seconds;
            step(type == "servo" ? 1f - (1f - f) * (1f - f) * (1f - f) : type == "humanlike" ? Mathf.SmoothStep(0f, 1f, f) : f);
            yield return null;
        }
        step(1f);
    }

    static Transform FindBone(Transform t, string name)
    {
        if (t.name == name)
            return t;
        foreach (Transform c in t)
        {
            Transform found = FindBone(c, name);
            if (found != null)
                return found;
        }
        return null;
    }

    /// <summary>
    /// Binds the bones by Modelinfo's names, keeps the model's own pose for poses and mocap, brings
    /// the arms down from a T-pose by the initpose_ values when t_pose is set, keeps that as the
    /// rest pose and this place as the first, and sets up speech.
    /// </summary>
    public void initialize()
    {
        info = GetComponent<Modelinfo>();
        tts = GetComponent<ZTts>();
        poses = GetComponent<ZActorPose>();
        string[] names = {
            info.bonename_hip, info.bonename_chest, info.bonename_lcollar, info.bonename_lshoulder, info.bonename_lelbow, info.bonename_lwrist,
            info.bonename_rcollar, info.bonename_rshoulder, info.bonename_relbow, info.bonename_rwrist,
            info.bonename_lhip, info.bonename_lknee, info.bonename_lankle, null, info.bonename_rhip, info.bonename_rknee, info.bonename_rankle, null,
            info.bonename_neck, info.bonename_head };
        for (int i = 0; i < names.Length; i++)
            node[i] = names[i] == null ? null : FindBone(transform, names[i]);
        jaw = FindBone(transform, info.bonename_jaw);
        leye = FindBone(transform, info.bonename_leye);
        reye = FindBone(transform, info.bonename_reye);
        foreach (Transform b in Bones())
            bind[b] = b.localRotation;

        if (info.t_pose)
        {
            Turn(node[3], info.initpose_l_shoulder_rotx, info.initpose_l_shoulder_roty, info.initpose_l_shoulder_rotz);
            Turn(node[7], info.initpose_r_shoulder_rotx, info.initpose_r_shoulder_roty, info.initpose_r_shoulder_rotz);
            Turn(node[4], info.initpose_l_elbow_rotx, 0, 0);
            Turn(node[8], info.initpose_r_elbow_rotx, 0, 0);
            Turn(node[5], 0, info.initpose_l_wrist_roty, 0);
            Turn(node[9], 0, info.initpose_r_wrist_roty, 0);
        }
        foreach (Transform b in Bones())
        {
            rest[b] = b.localRotation;
            restFromRoot[b] = Quaternion.Inverse(transform.rotation) * b.rotation;
        }
        if (node[0] != null)
            hipRest = transform.InverseTransformPoint(node[0].position);
        if (node[12] != null && node[16] != null)
        {
            footHeight = transform.InverseTransformPoint(node[12].position).y;
            footSide[0] = transform.InverseTransformPoint(node[12].position).x;
            footSide[1] = transform.InverseTransformPoint(node[16].position).x;
        }
        firstPosition = transform.position;
        firstRotation = transform.rotation;
        firstScale = transform.localScale;
        tts.initialize();
        reset();
    }

    static void Turn(Transform b, float rx, float ry, float rz)
    {
        if (b != null)
            b.localRotation = b.localRotation * Quaternion.Euler(rx, ry, rz);
    }

    IEnumerable<Transform> Bones()
    {
        foreach (Transform b in node)
            if (b != null)
                yield return b;
        foreach (Transform b in new[] { jaw, leye, reye })
            if (b != null)
                yield return b;
    }

    /// <summary>Back at the first place and the rest pose, standing, every motion and voice stopped.</summary>
    public void reset()
    {
        StopAllCoroutines();
        Array.Clear(running, 0, running.Length);
        clearStatus();
        if (tts != null)
            stopTTS();
        transform.position = firstPosition;
        transform.localScale = firstScale;
        Vector3 e = firstRotation.eulerAngles;
        heading = e.y;
        tiltX = e.x;
        tiltZ = e.z;
        Standing();
        waist = chest = bodyYaw = sway = armSwing = mouth = nod = armGesture = shakeAngle = 0;
        head = eyes = hipOffset = Vector3.zero;
        Array.Clear(joint, 0, joint.Length);
        Array.Clear(jointSet, 0, jointSet.Length);
        lookTarget = null;
        lookTracking = shakeOn = swingOn = gestureOn = false;
        Apply();
    }

    void Standing()
    {
        hipLevel = info.initpose_hiplevel;
        hipPosition = hipBob = 0;
        FeetTogether();
    }

    void FeetTogether()
    {
        foot[0] = new Vector3(footSide[0], footHeight, 0);
        foot[1] = new Vector3(footSide[1], footHeight, 0);
    }

    public void clearStatus()
    {
        foreach (Part p in Enum.GetValues(typeof(Part)))
            M(p).status = false;
    }

    public void clearWaiting()
    {
        foreach (Part p in Enum.GetValues(typeof(Part)))
            M(p).wait = false;
    }

    public void pauseTTS() { tts.Pause(); }
    public void resumeTTS() { tts.Resume(); }
    public void stopTTS() { tts.Stop(); }

    public bool IsTalk() { return manmove.talk.status = tts.IsSpeak(); }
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

    // ---------------------------------------------------------------- speech and look

    /// <summary>Speaks the text at the speed given, or at the voice's rate for -1.</summary>
    public void Talk(string text, float speed)
    {
        tts.Speak(text, speed);
        manmove.talk.status = true;
    }

    public void Setvoice(string voicetype, float speed, float pitch, float volume, float adjlevel, float adjlpf)
    {
        tts.SetVoice(voicetype, speed, pitch, volume, adjlevel, adjlpf);
    }

    public void Visible(bool visible)
    {
        foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
            r.enabled = visible;
    }

    /// <summary>Places, turns and scales the actor, seated or standing.</summary>
    public void Position(float x, float y, float z, float rx, float ry, float rz, float scale, string posture)
    {
        transform.position = new Vector3(x, y, z);
        transform.localScale = Vector3.one * scale;
        heading = ry;
        tiltX = rx;
        tiltZ = rz;
        Standing();
        if (posture == "sitting")
        {
            hipLevel = info.sit_hiplevel;
            hipPosition = info.sit_hipposition;
        }
        Apply();
    }

    /// <summary>Head and arms move with the speech while it lasts: stress nods on loud syllables,
    /// arm moves the arms; speed is how quickly they follow, degree how far.</summary>
    public void Gesture(bool on, string type, float speed, float degree)
    {
        gestureOn = on;
        gestureType = type;
        gestureSpeed = speed;
        gestureDegree = degree;
    }

    public void Autogesture(bool on, string type)
    {
        Gesture(on, type == "normal" ? "stress+arm" : type, 1f, 1f);
    }

    /// <summary>Head and eyes turn to face the target over speed seconds; with track they keep
    /// following it after.</summary>
    public void Look(GameObject target, SLook look)
    {
        StopLookforward();
        lookTarget = target;
        lookTracking = false;
        Run(Part.look, LookBody(look));
    }

    IEnumerator LookBody(SLook look)
    {
        Vector3 from = head;
        Vector3 fixedTo = Facing(lookTarget);
        IEnumerator e = Over(look.speed, look.type, f =>
        {
            Vector3 to = look.track ? Facing(lookTarget) : fixedTo;
            head = new Vector3(Mathf.LerpAngle(from.x, to.x, f), Mathf.LerpAngle(from.y, to.y, f), Mathf.LerpAngle(from.z, to.z, f));
            eyes = head * 0.3f;
        });
        while (e.MoveNext())
            yield return e.Current;
        lookTracking = look.track;
    }

    /// <summary>Head angles (pitch, yaw) in the actor's frame that face the target's head, or the
    /// target itself where it has none.</summary>
    Vector3 Facing(GameObject target)
    {
        if (target == null || node[19] == null)
            return head;
        ZActor other = target.GetComponent<ZActor>();
        Vector3 at = other != null && other.node[19] != null ? other.node[19].position : target.transform.position;
        Vector3 d = Quaternion.Inverse(transform.rotation) * (at - node[19].position);
        float yaw = Mathf.Clamp(Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg, -80f, 80f);
        float pitch = Mathf.Clamp(-Mathf.Atan2(d.y, new Vector2(d.x, d.z).magnitude) * Mathf.Rad2Deg, -60f, 60f);
        return new Vector3(pitch, yaw, 0);
    }

    void StopLookforward()
    {
        if (lookforward != null)
            StopCoroutine(lookforward);
        lookforward = null;
    }

    /// <summary>Faces ahead again, ending a look, without a status to wait for.</summary>
    public void Gaze(float rx, float ry, float rz)
    {
        Halt(Part.look);
        lookTarget = null;
        lookTracking = false;
        StopLookforward();
        Vector3 from = head;
        Vector3 to = new Vector3(rx, ry, rz);
        lookforward = StartCoroutine(Over(0.5f, "servo", f => { head = Vector3.Lerp(from, to, f); eyes = head * 0.3f; }));
    }

    /// <summary>The head turns to the angles (absolute) or by them (relative) over speed seconds.</summary>
    public void Gaze(float rx, float ry, float rz, SGaze gaze)
    {
        Halt(Part.look);
        lookTarget = null;
        lookTracking = false;
        StopLookforward();
        Vector3 from = head;
        Vector3 to = gaze.mode == "relative" ? head + new Vector3(rx, ry, rz) : new Vector3(rx, ry, rz);
        Run(Part.gaze, Over(gaze.speed, gaze.type, f => { head = Vector3.Lerp(from, to, f); eyes = head * 0.3f; }));
    }

    public void Shake(bool on, float degree)
    {
        shakeOn = on;
        shakeDegree = degree;
    }

    public void Swing(bool on, float speed, float degree, string type)
    {
        swingOn = on;
        swingSpeed = speed;
        swingDegree = degree;
    }

    /// <summary>Opens the jaw to degree times Modelinfo.openmouth_degree (radians) over speed
    /// seconds; off closes it.</summary>
    public void Openmouth(bool on, float degree, float speed)
    {
        float from = mouth;
        float to = on ? degree * info.openmouth_degree * Mathf.Rad2Deg : 0f;
        Run(Part.openmouth, Over(speed, "", f => mouth = Mathf.Lerp(from, to, f)));
    }

    // ---------------------------------------------------------------- locomotion

    void Defaults(ref float stride, ref float raise, ref float updown, ref float bodyswing, ref float armswing, ref float headswing, ref float waistlevel,
        bool defaultstride, bool defaultraise, bool defaultupdown, bool defaultbodyswing, bool defaultarmswing, bool defaultheadswing, bool defaultwaistlevel)
    {
        if (defaultstride) stride = info.walk_stride;
        if (defaultraise) raise = info.walk_raise;
        if (defaultupdown) updown = info.walk_updown;
        if (defaultwaistlevel) waistlevel = info.walk_waistlevel;
        if (defaultbodyswing) bodyswing = defaultBodyswing;
        if (defaultarmswing) armswing = defaultArmswing;
        if (defaultheadswing) headswing = defaultHeadswing;
    }

    /// <summary>Walks step strides straight ahead.</summary>
    public void Walk(int step, float speed, float stride, float raise, float updown, float bodyswing, float armswing, float headswing, float waistlevel,
        bool defaultstride, bool defaultraise, bool defaultupdown, bool defaultbodyswing, bool defaultarmswing, bool defaultheadswing, bool defaultwaistlevel)
    {
        Defaults(ref stride, ref raise, ref updown, ref bodyswing, ref armswing, ref headswing, ref waistlevel,
            defaultstride, defaultraise, defaultupdown, defaultbodyswing, defaultarmswing, defaultheadswing, defaultwaistlevel);
        Vector3 ahead = Quaternion.Euler(0, heading, 0) * Vector3.forward * (step * stride * transform.localScale.x);
        Halt(Part.step);
        Run(Part.walk, Steps(transform.position + ahead, false, speed, stride, raise, updown, bodyswing, armswing, headswing, waistlevel));
    }

    /// <summary>Turns toward (x, z) and walks there, ending on it facing the way it walked.</summary>
    public void Walk(float x, float z, float speed, float stride, float raise, float updown, float bodyswing, float armswing, float headswing, float waistlevel,
        bool defaultstride, bool defaultraise, bool defaultupdown, bool defaultbodyswing, bool defaultarmswing, bool defaultheadswing, bool defaultwaistlevel)
    {
        Defaults(ref stride, ref raise, ref updown, ref bodyswing, ref armswing, ref headswing, ref waistlevel,
            defaultstride, defaultraise, defaultupdown, defaultbodyswing, defaultarmswing, defaultheadswing, defaultwaistlevel);
        Halt(Part.step);
        Run(Part.walk, Steps(new Vector3(x, transform.position.y, z), true, speed, stride, raise, updown, bodyswing, armswing, headswing, waistlevel));
    }

    /// <summary>Small steps (half a stride) that move the actor by (x, z) in its own frame without turning.</summary>
    public void Step(float x, float y, float z, float speed, float raise, string type, float updown, float bodyswing, float armswing, float headswing, float waistlevel,
        bool defaultraise, bool defaultupdown, bool defaultbodyswing, bool defaultarmswing, bool defaultheadswing, bool defaultwaistlevel)
    {
        float stride = 0;
        Defaults(ref stride, ref raise, ref updown, ref bodyswing, ref armswing, ref headswing, ref waistlevel,
            true, defaultraise, defaultupdown, defaultbodyswing, defaultarmswing, defaultheadswing, defaultwaistlevel);
        Vector3 target = transform.position + transform.rotation * new Vector3(x, y, z) * transform.localScale.x;
        Halt(Part.walk);
        Run(Part.step, Steps(target, false, speed, stride / 2, raise, updown, bodyswing, armswing, headswing, waistlevel));
    }

    /// <summary>
    /// Steps to the target: strides as long as stride at most (in the actor's units), each taking
    /// speed seconds, right foot first, the other foot closing alongside at the end. The planted
    /// foot stays where it is; the hips ride midway between the feet at waistlevel.
    /// </summary>
    IEnumerator Steps(Vector3 target, bool turnFirst, float speed, float stride, float raise, float updown, float bodyswing, float armswing, float headswing, float waistlevel)
    {
        FreeLegs();
        Vector3 start = transform.position;
        Vector3 d = target - start;
        float distance = d.magnitude;
        if (distance < 1e-4f)
            yield break;
        Vector3 u = d / distance;
        if (turnFirst)
        {
            float h0 = heading;
            float dh = Mathf.DeltaAngle(h0, Mathf.Atan2(u.x, u.z) * Mathf.Rad2Deg);
            IEnumerator turn = Over(Mathf.Abs(dh) / 360f, "", f => heading = h0 + dh * f);
            while (turn.MoveNext())
                yield return turn.Current;
        }
        float scale = transform.localScale.x;
        int n = Mathf.Max(1, Mathf.CeilToInt(distance / (stride * scale) - 1e-4f));
        float length = distance / n;
        float[] s = { 0, 0 };
        float level0 = hipLevel;
        float time = Mathf.Max(speed, Time.deltaTime);
        for (int k = 0; k <= n; k++)
        {
            int f = (1 + k) % 2;
            float from = s[f];
            float to = k < n ? Mathf.Min(distance, (k + 1) * length) : distance;
            float sign = f == 1 ? 1f : -1f;
            for (float t = 0; t < time; t += Time.deltaTime)
            {
                float p = t / time;
                float arc = Mathf.Sin(Mathf.PI * p);
                s[f] = from + (to - from) * Mathf.SmoothStep(0f, 1f, p);
                float sRoot = (s[0] + s[1]) / 2;
                transform.position = start + u * sRoot;
                hipLevel = k == 0 ? Mathf.Lerp(level0, waistlevel, p) : waistlevel;
                hipBob = updown * arc;
                armSwing = armswing * sign * arc;
                bodyYaw = bodyswing * sign * arc;
                head.y = -headswing * sign * arc;
                for (int i = 0; i < 2; i++)
                {
                    Vector3 along = Quaternion.Inverse(transform.rotation) * (u * (s[i] - sRoot)) / scale;
                    foot[i] = new Vector3(footSide[i], footHeight + (i == f ? raise * arc : 0f), 0) + along;
                }
                yield return null;
            }
            s[f] = to;
        }
        transform.position = target;
        IEnumerator settle = Settle(0.2f);
        while (settle.MoveNext())
            yield return settle.Current;
    }

    /// <summary>Gives the legs and hips back to walking and posture from a pose or a held mocap.</summary>
    void FreeLegs()
    {
        foreach (int n in new[] { 10, 11, 12, 14, 15, 16 })
            jointSet[n] = false;
        hipOffset = Vector3.zero;
    }

    /// <summary>Feet together under the actor, hips at standing height, swings at rest.</summary>
    IEnumerator Settle(float seconds)
    {
        Vector3 l = foot[0], r = foot[1];
        float level = hipLevel, bob = hipBob, arm = armSwing, body = bodyYaw, headYaw = head.y;
        return Over(seconds, "", f =>
        {
            foot[0] = Vector3.Lerp(l, new Vector3(footSide[0], footHeight, 0), f);
            foot[1] = Vector3.Lerp(r, new Vector3(footSide[1], footHeight, 0), f);
            hipLevel = Mathf.Lerp(level, info.initpose_hiplevel, f);
            hipBob = Mathf.Lerp(bob, 0, f);
            armSwing = Mathf.Lerp(arm, 0, f);
            bodyYaw = Mathf.Lerp(body, 0, f);
            head.y = Mathf.Lerp(headYaw, 0, f);
        });
    }

    /// <summary>Ends a walk or a step where it is and settles into standing.</summary>
    public void Stop()
    {
        Halt(Part.walk);
        Halt(Part.step);
        Run(Part.stop, Settle(0.3f));
    }

    /// <summary>Turns to heading d (absolute) or by d (relative), the short way round, over speed seconds.</summary>
    public void Turn(float d, float speed, string type, string mode)
    {
        float h0 = heading;
        float dh = Mathf.DeltaAngle(0, mode == "relative" ? d : d - h0);
        Run(Part.turn, Over(speed, "", f => heading = h0 + dh * f));
    }

    /// <summary>A hop along a parabola height high to (x, y, z), absolute or relative to where it
    /// stands, landing facing d, spinning round spin times on the way; it takes speed seconds.</summary>
    public void Jump(float x, float y, float z, float d, float height, float speed, float spin, string mode)
    {
        Vector3 from = transform.position;
        Vector3 to = mode == "relative" ? from + new Vector3(x, y, z) : new Vector3(x, y, z);
        float h0 = heading;
        float dh = (mode == "relative" ? d : Mathf.DeltaAngle(h0, d)) + 360f * spin;
        Run(Part.jump, Over(speed, "", f =>
        {
            transform.position = Vector3.Lerp(from, to, f) + Vector3.up * (4f * height * f * (1f - f));
            heading = h0 + dh * f;
        }));
    }

    /// <summary>Tilts the whole actor about its feet to rx forward and rz sideways over speed seconds.</summary>
    public void Tumble(float rx, float rz, float speed)
    {
        float x0 = tiltX, z0 = tiltZ;
        Run(Part.tumble, Over(speed, "", f => { tiltX = Mathf.LerpAngle(x0, rx, f); tiltZ = Mathf.LerpAngle(z0, rz, f); }));
    }

    // ---------------------------------------------------------------- posture

    /// <summary>The hips go down to hiplevel and back by hipposition over speed seconds, knees
    /// bending, feet staying put.</summary>
    public void Sit(float speed, float hiplevel, float hipposition, bool defaulthiplevel, bool defaulthipposition)
    {
        if (defaulthiplevel) hiplevel = info.sit_hiplevel;
        if (defaulthipposition) hipposition = info.sit_hipposition;
        Halt(Part.stand);
        Run(Part.sit, Hips(speed, hiplevel, hipposition));
    }

    /// <summary>The hips come back up to initpose_hiplevel over speed seconds.</summary>
    public void Stand(float speed)
    {
        Halt(Part.sit);
        Run(Part.stand, Hips(speed, info.initpose_hiplevel, 0f));
    }

    IEnumerator Hips(float speed, float level, float position)
    {
        FreeLegs();
        float l0 = hipLevel, p0 = hipPosition;
        return Over(speed, "", f => { hipLevel = Mathf.Lerp(l0, level, f); hipPosition = Mathf.Lerp(p0, position, f); });
    }

    /// <summary>Bends forward at the waist and chest by level degrees over speed seconds and comes
    /// back up as long.</summary>
    public void Bow(float speed, float level, string type)
    {
        Run(Part.bow, BowBody(speed, level, type));
    }

    IEnumerator BowBody(float speed, float level, string type)
    {
        IEnumerator down = Over(speed, type, f => waist = chest = level / 2 * f);
        while (down.MoveNext())
            yield return down.Current;
        IEnumerator up = Over(speed, type, f => waist = chest = level / 2 * (1 - f));
        while (up.MoveNext())
            yield return up.Current;
    }

    // ---------------------------------------------------------------- poses and motion capture

    /// <summary>Records in the named pose the axes of the joint that the script gives (pis 0).</summary>
    public void Definepose(string pose, string jointname, float rx, float ry, float rz, float mx, float my, float mz,
        int rxis, int ryis, int rzis, int mxis, int myis, int mzis, bool relative)
    {
        int n = Array.IndexOf(jointnames, jointname);
        if (n < 0 || jointname == "")
            return;
        int id = poses.GetPoseID(pose);
        if (id == -1)
        {
            poses.posedb.Add(new poseDb
            {
                posename = pose,
                numberofnode = NODES,
                posedata = new ManData { node = new Node[NODES] },
                flag = new int[NODES], frx = new int[NODES], fry = new int[NODES], frz = new int[NODES],
                fmx = new int[NODES], fmy = new int[NODES], fmz = new int[NODES], frelative = new bool[NODES]
            });
            id = poses.posedb.Count - 1;
        }
        poseDb p = poses.posedb[id];
        p.flag[n] = 1;
        if (rxis == 0) { p.posedata.node[n].rx = rx; p.frx[n] = 1; }
        if (ryis == 0) { p.posedata.node[n].ry = ry; p.fry[n] = 1; }
        if (rzis == 0) { p.posedata.node[n].rz = rz; p.frz[n] = 1; }
        if (mxis == 0) { p.posedata.node[n].mx = mx; p.fmx[n] = 1; }
        if (myis == 0) { p.posedata.node[n].my = my; p.fmy[n] = 1; }
        if (mzis == 0) { p.posedata.node[n].mz = mz; p.fmz[n] = 1; }
        p.frelative[n] = relative;
    }

    /// <summary>The joints move to the pose over speed seconds; an unknown pose does nothing.</summary>
    public void Pose(string pose, float speed, string type)
    {
        int id = poses.GetPoseID(pose);
        if (id == -1)
            return;
        Run(Part.pose, PoseBody(poses.posedb[id], speed, type));
    }

    IEnumerator PoseBody(poseDb p, float speed, string type)
    {
        var from = (Vector3[])joint.Clone();
        var to = (Vector3[])joint.Clone();
        Vector3 offFrom = hipOffset, offTo = hipOffset;
        for (int n = 0; n < NODES; n++)
        {
            if (p.flag[n] == 0)
                continue;
            Node v = p.posedata.node[n];
            Vector3 add = p.frelative[n] ? joint[n] : Vector3.zero;
            if (p.frx[n] == 1) to[n].x = v.rx + add.x;
            if (p.fry[n] == 1) to[n].y = v.ry + add.y;
            if (p.frz[n] == 1) to[n].z = v.rz + add.z;
            if (n == 0)
            {
                Vector3 addm = p.frelative[n] ? hipOffset : Vector3.zero;
                if (p.fmx[n] == 1) offTo.x = v.mx + addm.x;
                if (p.fmy[n] == 1) offTo.y = v.my + addm.y;
                if (p.fmz[n] == 1) offTo.z = v.mz + addm.z;
            }
            jointSet[n] = true;
        }
        return Over(speed, type, f =>
        {
            for (int n = 0; n < NODES; n++)
                if (p.flag[n] != 0)
                    joint[n] = new Vector3(Mathf.LerpAngle(from[n].x, to[n].x, f), Mathf.LerpAngle(from[n].y, to[n].y, f), Mathf.LerpAngle(from[n].z, to[n].z, f));
            hipOffset = Vector3.Lerp(offFrom, offTo, f);
        });
    }

    /// <summary>Adds a pose to the end of the named sequence, taken at its speed and type.</summary>
    public void Definesequencepose(string sequencepose, string pose, float speed, string type)
    {
        int poseid = poses.GetPoseID(pose);
        if (poseid == -1)
            return;
        int id = poses.GetSequenceposeID(sequencepose);
        if (id == -1)
        {
            poses.sequenceposedb.Add(new sequenceposeDb { sequenceposename = sequencepose, poseid = new int[0], speed = new float[0], type = new string[0] });
            id = poses.sequenceposedb.Count - 1;
        }
        sequenceposeDb s = poses.sequenceposedb[id];
        int k = s.numberofdata++;
        Array.Resize(ref s.poseid, k + 1);
        Array.Resize(ref s.speed, k + 1);
        Array.Resize(ref s.type, k + 1);
        s.poseid[k] = poseid;
        s.speed[k] = speed;
        s.type[k] = type;
    }

    /// <summary>Takes the poses of the sequence one after another, each over its speed times speed seconds.</summary>
    public void Sequencepose(string sequencepose, float speed)
    {
        int id = poses.GetSequenceposeID(sequencepose);
        if (id == -1)
            return;
        Run(Part.sequencepose, SequenceBody(poses.sequenceposedb[id], speed));
    }

    IEnumerator SequenceBody(sequenceposeDb s, float speed)
    {
        for (int k = 0; k < s.numberofdata; k++)
        {
            IEnumerator e = PoseBody(poses.posedb[s.poseid[k]], s.speed[k] * speed, s.type[k]);
            while (e.MoveNext())
                yield return e.Current;
        }
    }

    /// <summary>
    /// Plays a motion read by ZActorMocap on the bones: blends in from the current pose over
    /// preresettime, plays frames from..to (negative: the ends) repeat times at speed (its rate);
    /// root movement is scaled by xzscale, yscale and the actor's leg length; joints named in
    /// jointignored are left alone; stopmode reset returns to the first pose over resettime, any
    /// other value holds the last frame.
    /// </summary>
    public void Mocap(ZActorMocap mocapdb, string motion, float preresettime, float resettime, string stopmode, float yscale, float xzscale,
        float speed, int repeat, int from, int to, bool ydiff, string jointignored)
    {
        int id = mocapdb.getMocapID(motion);
        if (id == -1 || mocapdb.getFrameCount(id) == 0)
            return;
        Run(Part.mocap, MocapBody(mocapdb, id, preresettime, resettime, stopmode, yscale, xzscale, speed, repeat, from, to, ydiff, jointignored));
    }

    IEnumerator MocapBody(ZActorMocap mocapdb, int id, float preresettime, float resettime, string stopmode, float yscale, float xzscale,
        float speed, int repeat, int from, int to, bool ydiff, string jointignored)
    {
        int last = mocapdb.getFrameCount(id) - 1;
        int first = from < 0 ? 0 : Mathf.Min(from, last);
        int end = to < 0 ? last : Mathf.Min(to, last);
        float total = mocapdb.getTotaltime(id, from, to);
        float leg = info.length_legUpper + info.length_legLower + info.length_foot;
        var ignored = new HashSet<string>((jointignored ?? "").Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries));
        var used = new List<int>();
        for (int n = 0; n < jointnames.Length; n++)
            if (jointnames[n] != "" && !ignored.Contains(jointnames[n]))
                used.Add(n);

        var startJoint = (Vector3[])joint.Clone();
        var startSet = (bool[])jointSet.Clone();
        Vector3 startOffset = hipOffset;
        var m = new ManData { node = new Node[NODES] };
        Action<float> frame = t =>
        {
            mocapdb.getMotiondata(id, ref m, t, first, end + 1, ydiff);
            foreach (int n in used)
            {
                joint[n] = Turns(m.node[n], mocapdb.getChannels(id, n)).eulerAngles;
                jointSet[n] = true;
            }
            if (!ignored.Contains("Hips"))
                hipOffset = new Vector3(-m.node[0].mx * leg * xzscale, m.node[0].my * leg * yscale - (ydiff ? 0f : hipLevel), m.node[0].mz * leg * xzscale);
        };

        frame(0);
        var target = (Vector3[])joint.Clone();
        Vector3 targetOffset = hipOffset;
        IEnumerator blend = Over(preresettime, "", f => Blend(startJoint, startOffset, target, targetOffset, used, f));
        while (blend.MoveNext())
            yield return blend.Current;
        for (int r = 0; r < Mathf.Max(1, repeat); r++)
        {
            for (float t = 0; t < total; t += Time.deltaTime * speed)
            {
                frame(t);
                yield return null;
            }
            frame(total);
        }
        if (stopmode != "reset")
            yield break;
        var held = (Vector3[])joint.Clone();
        Vector3 heldOffset = hipOffset;
        IEnumerator back = Over(resettime, "", f => Blend(held, heldOffset, startJoint, startOffset, used, f));
        while (back.MoveNext())
            yield return back.Current;
        foreach (int n in used)
            jointSet[n] = startSet[n];
    }

    /// <summary>A BVH joint's turns composed in the file's channel order, mirrored into the engine's
    /// left-handed frame as the root's x is.</summary>
    static Quaternion Turns(Node v, int[] channels)
    {
        Quaternion q = Quaternion.identity;
        foreach (int c in channels ?? new int[0])
            q = q * (c == 3 ? Quaternion.Euler(v.rx, 0, 0) : c == 4 ? Quaternion.Euler(0, -v.ry, 0) : c == 5 ? Quaternion.Euler(0, 0, -v.rz) : Quaternion.identity);
        return q;
    }

    void Blend(Vector3[] a, Vector3 aOffset, Vector3[] b, Vector3 bOffset, List<int> used, float f)
    {
        foreach (int n in used)
        {
            joint[n] = new Vector3(Mathf.LerpAngle(a[n].x, b[n].x, f), Mathf.LerpAngle(a[n].y, b[n].y, f), Mathf.LerpAngle(a[n].z, b[n].z, f));
            jointSet[n] = true;
        }
        hipOffset = Vector3.Lerp(aOffset, bOffset, f);
    }

    // ---------------------------------------------------------------- every frame

    void LateUpdate()
    {
        float t = Time.time;
        float level = IsTalk() ? tts.GetLipsync() : 0f;
        float follow = Mathf.Clamp01(Time.deltaTime * 10f * (gestureSpeed > 0 ? gestureSpeed : 1f));
        bool gesturing = gestureOn && manmove.talk.status;
        nod = Mathf.Lerp(nod, gesturing && gestureType.Contains("stress") ? level * 20f * gestureDegree : 0f, follow);
        armGesture = Mathf.Lerp(armGesture, gesturing && gestureType.Contains("arm") ? level * 30f * gestureDegree : 0f, follow);
        shakeAngle = shakeOn ? 10f * shakeDegree * Mathf.Sin(2f * Mathf.PI * 2f * t) : Mathf.Lerp(shakeAngle, 0f, Mathf.Clamp01(Time.deltaTime * 10f));
        sway = swingOn ? 5f * swingDegree * Mathf.Sin(2f * Mathf.PI * 0.5f * swingSpeed * t) : Mathf.Lerp(sway, 0f, Mathf.Clamp01(Time.deltaTime * 10f));
        if (lookTracking && lookTarget != null)
        {
            head = Facing(lookTarget);
            eyes = head * 0.3f;
        }
        Apply(level);
    }

    /// <summary>Lays the bones out from the pose state: joints set by a pose or mocap from the
    /// model's own pose, the others at rest, then the procedural parts (arms swinging about the
    /// actor's side-to-side axis), then the legs to the feet.</summary>
    void Apply(float lipsync = 0f)
    {
        transform.rotation = Quaternion.Euler(0, heading, 0) * Quaternion.Euler(tiltX, 0, tiltZ);
        if (node[0] == null)
            return;
        for (int n = 0; n < node.Length; n++)
            if (node[n] != null)
                node[n].localRotation = jointSet[n] ? bind[node[n]] * Quaternion.Euler(joint[n]) : rest[node[n]];
        node[0].position = transform.TransformPoint(new Vector3(hipRest.x, hipLevel + hipBob, hipPosition) + hipOffset);
        node[0].localRotation = node[0].localRotation * Quaternion.Euler(waist, 0, 0);
        if (node[1] != null)
            node[1].localRotation = node[1].localRotation * Quaternion.Euler(chest, bodyYaw, sway);
        Vector3 h = head + new Vector3(nod, shakeAngle, 0);
        if (jaw != null && info.lipsync_jaw_move)
        {
            float open = Limit(lipsync * info.lipsync_jaw, info.lipsync_jaw_limit) * Mathf.Rad2Deg;
            jaw.localRotation = rest[jaw] * Quaternion.Euler(open - mouth, 0, 0);
        }
        else
        {
            h.x += Limit(lipsync * info.lipsync_head, info.lipsync_head_limit);
            if (jaw != null)
                jaw.localRotation = rest[jaw] * Quaternion.Euler(-mouth, 0, 0);
        }
        if (node[19] != null)
            node[19].localRotation = node[19].localRotation * Quaternion.Euler(h);
        if (leye != null)
            leye.localRotation = rest[leye] * Quaternion.Euler(eyes.x, eyes.y, 0);
        if (reye != null)
            reye.localRotation = rest[reye] * Quaternion.Euler(eyes.x, eyes.y, 0);
        if (node[3] != null && !jointSet[3])
            node[3].rotation = transform.rotation * Quaternion.Euler(armSwing - armGesture, 0, 0) * Quaternion.Inverse(transform.rotation) * node[3].rotation;
        if (node[7] != null && !jointSet[7])
            node[7].rotation = transform.rotation * Quaternion.Euler(-armSwing - armGesture, 0, 0) * Quaternion.Inverse(transform.rotation) * node[7].rotation;
        if (!jointSet[10] && !jointSet[11] && !jointSet[12])
            Leg(node[10], node[11], node[12], foot[0]);
        if (!jointSet[14] && !jointSet[15] && !jointSet[16])
            Leg(node[14], node[15], node[16], foot[1]);
    }

    /// <summary>v kept within the size of limit, either way.</summary>
    static float Limit(float v, float limit)
    {
        return Mathf.Clamp(v, -Mathf.Abs(limit), Mathf.Abs(limit));
    }

    /// <summary>
    /// Two-bone inverse kinematics in the actor's side plane: the thigh and shin (Modelinfo's
    /// lengths) reach the ankle target, the knee bending forward, the foot kept flat.
    /// </summary>
    void Leg(Transform hip, Transform knee, Transform ankle, Vector3 target)
    {
        if (hip == null || knee == null || ankle == null)
            return;
        Vector3 h = transform.InverseTransformPoint(hip.position);
        float dy = target.y - h.y, dz = target.z - h.z;
        float l1 = info.length_legUpper, l2 = info.length_legLower;
        float d = Mathf.Clamp(Mathf.Sqrt(dy * dy + dz * dz), 1e-4f, l1 + l2);
        float line = Mathf.Atan2(dz, -dy) * Mathf.Rad2Deg;
        float atHip = Mathf.Acos(Mathf.Clamp((l1 * l1 + d * d - l2 * l2) / (2 * l1 * d), -1f, 1f)) * Mathf.Rad2Deg;
        float bend = 180f - Mathf.Acos(Mathf.Clamp((l1 * l1 + l2 * l2 - d * d) / (2 * l1 * l2), -1f, 1f)) * Mathf.Rad2Deg;
        float thigh = line + atHip;
        Quaternion root = transform.rotation;
        hip.rotation = root * Quaternion.Euler(-thigh, 0, 0) * restFromRoot[hip];
        knee.rotation = root * Quaternion.Euler(bend - thigh, 0, 0) * restFromRoot[knee];
        ankle.rotation = root * restFromRoot[ankle];
    }
}
