/// <summary>A camera's pose and vertical view angle.</summary>
public struct CamData
{
    public float x, y, z, rx, ry, rz, vangle;
}

public enum E_CAMERA_TYPE
{
    ECT_SERVO,
    ECT_UNIFORM,
    ECT_HUMANLIKE
}

/// <summary>A camera's motion state: its target, speed, kind of move and whether it runs or is awaited.</summary>
public struct CamMove
{
    public struct Move
    {
        public float x, y, z, rx, ry, rz, vangle, speed;
        public E_CAMERA_TYPE type;
        public bool status, wait;
    }
    public Move move;
}

/// <summary>A prop's pose and scale.</summary>
public struct PropData
{
    public float x, y, z, rx, ry, rz, scale;
}

/// <summary>A prop's motion state: its target, speed and whether it runs or is awaited.</summary>
public struct PropMove
{
    public struct Move
    {
        public float x, y, z, rx, ry, rz, speed;
        public bool status, wait;
    }
    public Move move;
}

/// <summary>A timed wait: true until Time.fixedTime passes endtime.</summary>
public struct SWait
{
    public bool status;
    public float endtime;
}

/// <summary>How an actor looks at a target.</summary>
public struct SLook
{
    public float speed;
    public string type;
    public bool track;
}

/// <summary>How an actor turns its head to given angles.</summary>
public struct SGaze
{
    public float speed;
    public string type;
    public string mode;
}

/// <summary>One joint's place (m) and rotation (r) in a motion frame.</summary>
public struct Node
{
    public float mx, my, mz, rx, ry, rz;
}

/// <summary>One frame of a body: its nodes in ZActorMocap's map (0 Hips, 1 Chest, ... 19 Head).</summary>
public struct ManData
{
    public Node[] node;
}

/// <summary>A joint read from a BVH hierarchy: name, offset, channel codes (0-2 position x y z,
/// 3-5 rotation x y z) and the node it maps to (-1 for none).</summary>
public struct BvhJoint
{
    public string name;
    public float offx, offy, offz;
    public int numchannels;
    public int[] channels;
    public int inode;
}

/// <summary>Per-node step of a pose's motion towards its last form.</summary>
public struct moveCoeff
{
}

/// <summary>An APE template: the tag it answers and its text.</summary>
public struct tvmltemplate
{
    public string tagname;
    public string template;
}

public enum DRAWING_TYPE
{
    OPENBASE,
    SETTEXT,
    SETIMAGE
}

public enum TFILE_TYPE
{
    URL,
    LOCALFILE,
    RESOURCE,
    ANOTHER
}

/// <summary>Movie file extensions.</summary>
public enum MOVIE_FILE_TYPE
{
    mp4,
    mov,
    ogv
}

/// <summary>Image file extensions.</summary>
public enum IMAGE_FILE_TYPE
{
    png,
    jpg,
    jpeg
}
