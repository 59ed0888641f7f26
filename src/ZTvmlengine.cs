/*
 * Plays a line-by-line scene script in a Unity scene. On Awake it makes sure its helper components
 * exist on the same GameObject, registers or binds the tagged actors, narrators, cameras, props
 * and lights with them, and resets the scene. Each frame, Update calls sequencer(). While playing
 * and not paused, it pulls script lines through the parser until one yields a command, hands that
 * command to trigger() for dispatch by event and command name, and then polls waiting() to decide
 * whether the next frame may read another line. Blocking is expressed only through per-object wait
 * flags: a flagged motion keeps flagwait true until it ends. Public methods let a host load a
 * script, play, pause, stop, step past a wait, and adjust cameras, captions and speech speed.
 */
using UnityEngine;

public class ZTvmlengine : MonoBehaviour
{
    private ZParser parser;
    /// <summary>
    /// Most recent command returned by the parser. sequencer() and playOnelinetvml() both write it;
    /// trigger() receives it as an argument of the same name.
    /// </summary>
    private Doit doit;
    /// <summary>
    /// True while a script is loaded and running. sequencer() does nothing while it is false, and
    /// sequencer() clears it itself when the script runs out.
    /// </summary>
    private bool flagplay;
    /// <summary>
    /// Result of the last waiting() poll. While it is true, sequencer() reads no new line and only
    /// polls again.
    /// </summary>
    private bool flagwait;
    /// <summary>
    /// While true, sequencer() returns before reading lines or polling, so flagwait stays frozen at
    /// its last polled value until play() clears this flag.
    /// </summary>
    private bool flagpause;
    /// <summary>
    /// Script split into lines by playScript() or playScriptWithoutReset(). It stays in place after
    /// playback ends or stop() runs, until another script is loaded.
    /// </summary>
    private string[] tvmlscript;
    /// <summary>
    /// Index of the next line to read, not of the line being run. sequencer() increments it right
    /// after reading a line and before parsing it.
    /// </summary>
    private int linenumber;
    private ZActorDB actordb;
    private ZNarratorDB narratordb;
    private ZCameraDB cameradb;
    private ZPropDB propdb;
    private ZLightDB lightdb;
    private ZDrawing drawing;
    private ZSoundDB sounddb;
    /// <summary>
    /// Static, so the same reference is shared by every instance. handleComponents() assigns it on
    /// each Awake, so with several engines in a scene the one that wakes last is the one held here.
    /// </summary>
    public static ZMovieDB moviedb;
    private ZDirect direct;
    private ZAutomation automation;
    public static TDrawingDB Tdrawingdb;
    /// <summary>
    /// Static like moviedb, and assigned in handleComponents(). The openmocap and mocap commands
    /// both use this one store, so motions opened once are available to every actor.
    /// </summary>
    public static ZActorMocap mocapdb;
    /// <summary>
    /// Set by stepForwardLine() and consumed by the next waiting() call, which then reports not
    /// busy exactly once.
    /// </summary>
    private bool flagstepforward;
    /// <summary>
    /// Static and shared across instances. reset() puts it back to 1, so a speed set through
    /// adjustTtsSpeed lasts only until the next reset, including the resets done by playScript(),
    /// stop() and the direct reset command.
    /// </summary>
    public static float adjtalkspeed = 1f;
    /// <summary>
    /// When false, talk commands speak without calling drawing.Subtitle. The direct setcaption
    /// command sets it, and reset() turns it back to true. The super subtitle command does not
    /// consult it.
    /// </summary>
    private bool captiononoff;

    /// <summary>
    /// Setup runs in Awake so that the helper components and registries are filled before any Start
    /// method of objects loaded with the scene runs.
    /// </summary>
    void Awake()
    {
        initialize();
    }

    /// <summary>
    /// Adds each helper component this GameObject lacks and keeps any that already exist, so values
    /// set on them in the editor survive. Then it caches the references.
    /// </summary>
    void handleComponents()
    {
        if (GetComponent<ZActorDB>() == null)
            gameObject.AddComponent<ZActorDB>();
        if (GetComponent<ZActorMocap>() == null)
            gameObject.AddComponent<ZActorMocap>();
        if (GetComponent<ZCameraDB>() == null)
            gameObject.AddComponent<ZCameraDB>();
        if (GetComponent<ZPropDB>() == null)
            gameObject.AddComponent<ZPropDB>();
        if (GetComponent<ZLightDB>() == null)
            gameObject.AddComponent<ZLightDB>();
        if (GetComponent<ZDrawing>() == null)
            gameObject.AddComponent<ZDrawing>();
        if (GetComponent<ZDirect>() == null)
            gameObject.AddComponent<ZDirect>();
        if (GetComponent<ZAutomation>() == null)
            gameObject.AddComponent<ZAutomation>();
        if (GetComponent<ZNarratorDB>() == null)
            gameObject.AddComponent<ZNarratorDB>();
        if (GetComponent<ZSoundDB>() == null)
            gameObject.AddComponent<ZSoundDB>();
        if (GetComponent<ZParser>() == null)
            gameObject.AddComponent<ZParser>();
        if (GetComponent<TDrawingDB>() == null)
            gameObject.AddComponent<TDrawingDB>();
        if (GetComponent<TLoadTextures>() == null)
            gameObject.AddComponent<TLoadTextures>();
        if (GetComponent<ZTtsDB>() == null)
            gameObject.AddComponent<ZTtsDB>();
        if (GetComponent<ZMovieDB>() == null)
            gameObject.AddComponent<ZMovieDB>();

        // Caching comes after all the adds, so GetComponent finds every helper and no field is
        // left null. ZTtsDB and TLoadTextures are ensured to exist above but no field holds them.
        parser = GetComponent<ZParser>();
        actordb = GetComponent<ZActorDB>();
        narratordb = GetComponent<ZNarratorDB>();
        cameradb = GetComponent<ZCameraDB>();
        propdb = GetComponent<ZPropDB>();
        lightdb = GetComponent<ZLightDB>();
        drawing = GetComponent<ZDrawing>();
        direct = GetComponent<ZDirect>();
        mocapdb = GetComponent<ZActorMocap>();
        sounddb = GetComponent<ZSoundDB>();
        moviedb = GetComponent<ZMovieDB>();
        automation = GetComponent<ZAutomation>();
        Tdrawingdb = GetComponent<TDrawingDB>();
    }

    /// <summary>
    /// Registers scene objects by tag. For each kind it first adds whatever components that kind
    /// needs, then hands the object to its registry, so each registry receives objects already
    /// equipped.
    /// </summary>
    void scanTVMLObjects()
    {
        foreach (GameObject actorobj in GameObject.FindGameObjectsWithTag("tvmlactor"))
        {
            // Actors are handed to actordb as found, with no components added here; 0 is passed as
            // given.
            actordb.AddActor(actorobj, 0);
        }

        foreach (GameObject narratorobj in GameObject.FindGameObjectsWithTag("tvmlnarrator"))
        {
            // The AudioSource, ZNarrator and ZTts components are added before AddNarrator, so they
            // exist by the time the narrator is registered.
            if (narratorobj.GetComponent<AudioSource>() == null)
                narratorobj.AddComponent<AudioSource>();
            if (narratorobj.GetComponent<ZNarrator>() == null)
                narratorobj.AddComponent<ZNarrator>();
            if (narratorobj.GetComponent<ZTts>() == null)
                narratorobj.AddComponent<ZTts>();
            narratordb.AddNarrator(narratorobj);
        }

        foreach (GameObject cameraobj in GameObject.FindGameObjectsWithTag("tvmlcamera"))
        {
            if (cameraobj.GetComponent<ZCamera>() == null)
                cameraobj.AddComponent<ZCamera>();
            // A tagged object that lacks a Camera gets one, so even an empty GameObject tagged
            // tvmlcamera becomes a working camera with a listener.
            if (cameraobj.GetComponent<Camera>() == null)
                cameraobj.AddComponent<Camera>();
            if (cameraobj.GetComponent<AudioListener>() == null)
                cameraobj.AddComponent<AudioListener>();
            if (cameraobj.GetComponent<GUILayer>() == null)
                cameraobj.AddComponent<GUILayer>();
            cameradb.AddCamera(cameraobj, 0);
        }

        foreach (GameObject propobj in GameObject.FindGameObjectsWithTag("tvmlprop"))
        {
            if (propobj.GetComponent<ZProp>() == null)
                propobj.AddComponent<ZProp>();
            propdb.AddProp(propobj);
        }

        foreach (GameObject lightobj in GameObject.FindGameObjectsWithTag("tvmllight"))
        {
            if (lightobj.GetComponent<ZLight>() == null)
                lightobj.AddComponent<ZLight>();
            // Lights go through BindLight, not an Add method. Script-created lights come later
            // through lightdb.AddLight in trigger().
            lightdb.BindLight(lightobj);
        }

        // Runs after the loop, so the default camera Acam is made only when no object in the scene
        // carries the tvmlcamera tag. It is tagged too, so later lookups by tag see it.
        if (GameObject.FindWithTag("tvmlcamera") == null)
        {
            GameObject defaultcamera = new GameObject("Acam");
            defaultcamera.tag = "tvmlcamera";
            defaultcamera.AddComponent<Camera>();
            defaultcamera.AddComponent<ZCamera>();
            defaultcamera.AddComponent<AudioListener>();
            defaultcamera.AddComponent<GUILayer>();
            cameradb.AddCamera(defaultcamera, 0);
        }

        // Called last, so the default camera, when one was made, is among the cameras it can
        // choose from.
        cameradb.AssignFirstCamera();
    }

    /// <summary>
    /// Order matters here. handleComponents() fills the registry fields that scanTVMLObjects()
    /// uses. The registries are initialized only after they hold the scanned objects. reset() comes
    /// last, so every registered object starts cleared.
    /// </summary>
    void initialize()
    {
        handleComponents();
        scanTVMLObjects();
        cameradb.initialize();
        propdb.initialize();
        lightdb.initialize();
        narratordb.initialize();
        Tdrawingdb.initialize();
        drawing.initialize();
        reset();
    }

    void Start()
    {
    }

    /// <summary>
    /// At most one command is triggered per frame, because sequencer() returns after a single
    /// trigger() call.
    /// </summary>
    void Update()
    {
        sequencer();
    }

    /// <summary>
    /// Returns every registered object and registry to its starting state. It does not touch
    /// flagplay, flagwait or linenumber. It is called from initialize(), playScript(), stop() and
    /// the direct reset command.
    /// </summary>
    public void reset()
    {
        // Per-object resets come first, looping by index up to each registry's num. Only after
        // that does each registry reset itself.
        for (int i = 0; i < actordb.num; i++)
        {
            actordb.getActorById(i).reset();
        }
        for (int i = 0; i < narratordb.num; i++)
        {
            narratordb.getNarratorById(i).reset();
        }
        for (int i = 0; i < cameradb.num; i++)
        {
            cameradb.getCameraById(i).reset();
        }
        for (int i = 0; i < propdb.num; i++)
        {
            propdb.GetPropById(i).reset();
        }

        actordb.reset();
        propdb.reset();
        cameradb.reset();
        lightdb.reset();
        sounddb.reset();
        moviedb.reset();
        mocapdb.reset();
        automation.ResetAuto();
        Tdrawingdb.Reset();
        drawing.reset();
        drawing.initSubtitle();
        automation.ResetAuto();
        parser.resetParser();

        // Playback position is left alone, so a reset issued by the script itself lets playback
        // continue with the next line.
        flagpause = false;
        adjtalkspeed = 1f;
        captiononoff = true;

        // Waits are cleared before statuses, so afterwards no object is flagged to block the
        // sequencer.
        clearWaitingAll();
        clearStatusAll();
    }

    /// <summary>
    /// Parses and runs one line at once, outside the sequencer. No wait is polled; flagplay,
    /// flagwait and linenumber are untouched; and the doit field is overwritten. A line the parser
    /// returns null for does nothing, because trigger() ignores null.
    /// </summary>
    public void playOnelinetvml(string text)
    {
        doit = parser.Parser(text);
        trigger(doit);
    }

    /// <summary>
    /// Loads a script and starts it from the first line on the next Update, after a full reset(),
    /// so nothing from an earlier script carries over.
    /// </summary>
    public void playScript(string text)
    {
        // This runs before the empty checks, so it is cleared even when nothing gets loaded.
        drawing.subtitlestatus = false;

        // An empty or null script returns early and leaves any current playback, flags and script
        // array exactly as they were.
        if (text == "")
        {
            return;
        }
        if (text == null)
        {
            return;
        }

        // Splits on '\n' only. With CRLF text, each line keeps its trailing '\r', which reaches
        // the parser as part of the line. Example: "a\nb\n" gives three entries, "a", "b" and an
        // empty last one.
        tvmlscript = text.Split('\n');
        // Hands the lines to TError; sequencer() later points TError at each row through
        // SetPlayRow.
        TError.SetTVMLData(tvmlscript);
        flagplay = true;
        flagwait = false;
        flagpause = false;
        linenumber = 0;
        // reset() runs after the flags are set. It does not change flagplay or linenumber, and it
        // sets flagpause false once more.
        reset();
    }

    /// <summary>
    /// Loads like playScript() but without reset() and without touching drawing.subtitlestatus.
    /// Actors, props, cameras, drawings and any object wait flags carry over into the new script,
    /// so the first poll can still report busy.
    /// </summary>
    public void playScriptWithoutReset(string text)
    {
        if (text == "")
        {
            return;
        }
        if (text == null)
        {
            return;
        }

        tvmlscript = text.Split('\n');
        TError.SetTVMLData(tvmlscript);
        flagplay = true;
        flagwait = false;
        flagpause = false;
        linenumber = 0;
    }

    /// <summary>
    /// Resumes from the current line after pause(). The TTS resume loop covers actordb only.
    /// Because linenumber is not changed, calling play() after stop() restarts the kept script from
    /// its first line without a reset.
    /// </summary>
    public void play()
    {
        flagplay = true;
        flagpause = false;
        for (int i = 0; i < actordb.num; i++)
        {
            actordb.getActorById(i).resumeTTS();
        }
    }

    public void stop()
    {
        flagplay = false;
        flagwait = false;
        linenumber = 0;
        reset();
        parser.resetParser();
    }

    /// <summary>
    /// Freezes the sequencer and pauses actors' TTS. Sounds, movies, camera moves and other running
    /// motions are not paused by this method.
    /// </summary>
    public void pause()
    {
        flagpause = true;
        for (int i = 0; i < actordb.num; i++)
        {
            actordb.getActorById(i).pauseTTS();
        }
    }

    /// <summary>
    /// Reports flagplay. It stays true while paused and turns false when the script runs out or
    /// stop() is called.
    /// </summary>
    public bool getStatusPlay()
    {
        return flagplay;
    }

    /// <summary>
    /// Applies one viewport to every camera and to the drawing layer. Tdrawingdb receives only the
    /// width and height.
    /// </summary>
    public void setPlayerViewPortRect(float x, float y, float width, float height)
    {
        cameradb.setViewPortRect(x, y, width, height);
        drawing.setViewPortRect(x, y, width, height);
        Tdrawingdb.UpdateServer(width, height);
    }

    /// <summary>
    /// Writes the same path to the two static holders, TFilePath and ZUtil, so both kinds of file
    /// lookup search the same place.
    /// </summary>
    public void setDataSearchPath(string path)
    {
        TFilePath.datasearchpath = path;
        ZUtil.datasearchpath = path;
    }

    /// <summary>
    /// sequencer() increments linenumber right after reading, so this is the 1-based number of the
    /// line last read. While the first line runs it returns 1, though SetPlayRow was given 0. After
    /// stop() it returns 0.
    /// </summary>
    public int getLinenumber()
    {
        return linenumber;
    }

    /// <summary>
    /// Makes the next waiting() call report not busy once, so the sequencer moves to the next line
    /// even if objects are still flagged. Stopping TTS ends actors' speech so that it does not keep
    /// going under the next line. Narrator speech is not stopped here.
    /// </summary>
    public void stepForwardLine()
    {
        flagstepforward = true;
        stopTtsSpeaking();
    }

    /// <summary>
    /// Skips null entries while stopping each actor's speech.
    /// </summary>
    public void stopTtsSpeaking()
    {
        for (int i = 0; i < actordb.num; i++)
        {
            ZActor actor = actordb.getActorById(i);
            if (actor != null)
            {
                actor.stopTTS();
            }
        }
    }

    /// <summary>
    /// Every talk, an actor's or a narrator's, speaks at its rate times this value.
    /// </summary>
    public void adjustTtsSpeed(float speed)
    {
        adjtalkspeed = speed;
    }

    public void getCameraData()
    {
        cameradb.getActiveCameraData();
    }

    /// <summary>
    /// CamData is a struct. Its fields can be set on an unassigned local only because it is a value
    /// type, and passing it compiles only once every field is assigned, so these seven are all of
    /// its fields.
    /// </summary>
    public void setCameraData(float x, float y, float z, float rx, float ry, float rz, float vangle)
    {
        CamData camdata;
        camdata.x = x;
        camdata.y = y;
        camdata.z = z;
        camdata.rx = rx;
        camdata.ry = ry;
        camdata.rz = rz;
        camdata.vangle = vangle;
        cameradb.setActiveCameraData(camdata);
    }

    public void disableCamera(string name)
    {
        cameradb.disableCamera(name);
    }

    public void enableCamera(string name)
    {
        cameradb.enableCamera(name);
    }

    /// <summary>
    /// An unknown camera name makes this do nothing.
    /// </summary>
    public void setRelativeCameraParameters(string cameraname, float x, float y, float z, float rx, float ry, float rz)
    {
        ZCamera camera = cameradb.getCameraByName(cameraname);
        if (camera != null)
        {
            camera.setRelativeCameraParameters(x, y, z, rx, ry, rz);
        }
    }

    /// <summary>
    /// Copies position and rotation of the named camera into the ref arguments. vangle is not
    /// returned. For an unknown name the arguments keep whatever values the caller passed in.
    /// </summary>
    public void getCameraData(string cameraname, ref float x, ref float y, ref float z, ref float rx, ref float ry, ref float rz)
    {
        ZCamera camera = cameradb.getCameraByName(cameraname);
        if (camera != null)
        {
            x = camera.camdata.x;
            y = camera.camdata.y;
            z = camera.camdata.z;
            rx = camera.camdata.rx;
            ry = camera.camdata.ry;
            rz = camera.camdata.rz;
        }
    }

    /// <summary>
    /// Clears the status of every object in each registry, then the direct timer and the actor and
    /// prop registries themselves. reset() calls it after clearWaitingAll().
    /// </summary>
    public void clearStatusAll()
    {
        for (int i = 0; i < actordb.num; i++)
        {
            actordb.getActorById(i).clearStatus();
        }
        for (int i = 0; i < narratordb.num; i++)
        {
            narratordb.getNarratorById(i).clearStatus();
        }
        for (int i = 0; i < cameradb.num; i++)
        {
            cameradb.getCameraById(i).clearStatus();
        }
        for (int i = 0; i < propdb.num; i++)
        {
            propdb.GetPropById(i).clearStatus();
        }
        for (int i = 0; i < sounddb.num; i++)
        {
            sounddb.getSoundById(i).clearStatus();
        }
        for (int i = 0; i < moviedb.num; i++)
        {
            moviedb.getMovieById(i).clearStatus();
        }
        // Null entries in DrawingServer are skipped.
        foreach (TDrawing item in Tdrawingdb.DrawingServer)
        {
            if (item != null)
            {
                item.clearStatus();
            }
        }
        direct.clearStatus();
        actordb.clearStatus();
        propdb.clearStatus();
    }

    /// <summary>
    /// Drops every pending wait flag so waiting() reports not busy, for drawings the move and
    /// fade waits.
    /// </summary>
    public void clearWaitingAll()
    {
        for (int i = 0; i < actordb.num; i++)
        {
            actordb.getActorById(i).clearWaiting();
        }
        for (int i = 0; i < narratordb.num; i++)
        {
            narratordb.getNarratorById(i).clearWaiting();
        }
        for (int i = 0; i < cameradb.num; i++)
        {
            cameradb.getCameraById(i).clearWaiting();
        }
        for (int i = 0; i < propdb.num; i++)
        {
            propdb.GetPropById(i).clearWaiting();
        }
        for (int i = 0; i < sounddb.num; i++)
        {
            sounddb.getSoundById(i).clearWaiting();
        }
        for (int i = 0; i < moviedb.num; i++)
        {
            moviedb.getMovieById(i).clearWaiting();
        }
        foreach (TDrawing item in Tdrawingdb.DrawingServer)
        {
            item.setMoveAsync(false);
            item.setFadeAsync(false);
        }
        direct.clearWaiting();
    }

    /// <summary>
    /// Runs once per frame. When not waiting, it reads lines until one parses to a command,
    /// triggers that command, and re-polls waiting(); when waiting, it only re-polls. Example: a
    /// talk line with wait, a line the parser returns null for, then a walk. Frame 1 triggers the
    /// talk and flagwait becomes true. Later frames only poll until the talk ends. On the next
    /// frame, the second and third lines are read in one pass and the walk is triggered.
    /// </summary>
    void sequencer()
    {
        if (!flagplay)
        {
            return;
        }
        // Checked after flagplay, so a paused engine neither reads lines nor polls waits.
        if (flagpause)
        {
            return;
        }

        if (!flagwait)
        {
            // Cleared so the loop runs at least once, even though doit still holds the previous
            // command.
            doit = null;
            while (doit == null)
            {
                // Running off the end, or having no script yet, stops playback and clears the wait
                // flag; the script array is kept, so play() afterwards only sets flags, and
                // sequencer() returns here again on the next frame.
                if (tvmlscript == null || linenumber >= tvmlscript.Length)
                {
                    flagplay = false;
                    flagwait = false;
                    return;
                }
                string line = tvmlscript[linenumber];
                // TError gets the 0-based index of the row being parsed, which is one less than
                // linenumber after the increment below.
                TError.SetPlayRow(linenumber);
                linenumber++;
                doit = parser.Parser(line);
            }
            // The command runs right away. Any wait flag it sets is seen by the waiting() call
            // just below, in the same frame.
            trigger(doit);
        }

        // Polled on every playing, unpaused frame, including the one that just triggered a
        // command. A command with nothing to wait for therefore lets the next line be read on the
        // very next frame.
        flagwait = waiting();
    }

    /// <summary>
    /// Combines with OR the busy state of everything flagged to wait: actor motions, narrator talk,
    /// camera and prop moves, movie and sound playback or fade, drawing moves and fades, and the
    /// direct timer. A motion whose wait flag is off never blocks, however long it runs. Model
    /// loading in the actor and prop registries, and drawing image loading, block with no flag at
    /// all.
    /// </summary>
    bool waiting()
    {
        bool busy = false;

        // A pending step-forward takes priority over everything else. It is cleared here, so it
        // affects only one poll.
        if (flagstepforward)
        {
            flagstepforward = false;
            return false;
        }

        busy |= actordb.IsOpenmodel();
        busy |= propdb.IsOpenmodel();

        // Each motion counts only through its own flag. Example: an actor with walk.wait true and
        // talk.wait false that is walking and talking blocks through the walk; once the walk ends,
        // the still-running talk adds nothing.
        for (int i = 0; i < actordb.num; i++)
        {
            ZActor actor = actordb.getActorById(i);
            if (actor.manmove.talk.wait)
                busy |= actor.IsTalk();
            if (actor.manmove.walk.wait)
                busy |= actor.IsWalk();
            if (actor.manmove.step.wait)
                busy |= actor.IsStep();
            if (actor.manmove.stop.wait)
                busy |= actor.IsStop();
            if (actor.manmove.sit.wait)
                busy |= actor.IsSit();
            if (actor.manmove.stand.wait)
                busy |= actor.IsStand();
            if (actor.manmove.turn.wait)
                busy |= actor.IsTurn();
            if (actor.manmove.bow.wait)
                busy |= actor.IsBow();
            if (actor.manmove.look.wait)
                busy |= actor.IsLook();
            if (actor.manmove.gaze.wait)
                busy |= actor.IsGaze();
            if (actor.manmove.jump.wait)
                busy |= actor.IsJump();
            if (actor.manmove.openmouth.wait)
                busy |= actor.IsOpenmouth();
            if (actor.manmove.pose.wait)
                busy |= actor.IsPose();
            if (actor.manmove.sequencepose.wait)
                busy |= actor.IsSequencepose();
            if (actor.manmove.mocap.wait)
                busy |= actor.IsMocap();
            if (actor.manmove.tumble.wait)
                busy |= actor.IsTumble();
        }

        for (int i = 0; i < narratordb.num; i++)
        {
            ZNarrator narrator = narratordb.getNarratorById(i);
            if (narrator.wait)
                busy |= narrator.IsTalk();
        }

        for (int i = 0; i < cameradb.num; i++)
        {
            ZCamera camera = cameradb.getCameraById(i);
            if (camera.cammove.move.wait)
                busy |= camera.IsMove();
        }

        // The loop stops at the first null prop, so props after it are not polled.
        for (int i = 0; i < propdb.num; i++)
        {
            ZProp prop = propdb.GetPropById(i);
            if (prop == null)
                break;
            if (prop.propmove.move.wait)
                busy |= prop.IsMove();
        }

        for (int i = 0; i < moviedb.num; i++)
        {
            ZMovie movie = moviedb.getMovieById(i);
            if (movie.waitPlay)
                busy |= movie.IsPlay();
        }

        for (int i = 0; i < sounddb.num; i++)
        {
            ZSound sound = sounddb.getSoundById(i);
            if (sound.waitPlay)
                busy |= sound.IsPlay();
            if (sound.waitFade)
                busy |= sound.IsFade();
        }

        foreach (TDrawing item in Tdrawingdb.DrawingServer)
        {
            // A drawing blocks only when its move or fade was flagged to wait and is still running.
            if (item.getMoveAsync() && item.getStatusMove())
                busy = true;
            if (item.getFadeAsync() && item.getStatusFade())
                busy = true;
            // An image drawing blocks until its texture is loaded, whether or not its line asked
            // to wait.
            if (!item.GetStatusTexture() && item.Type == DRAWING_TYPE.SETIMAGE)
                busy = true;
        }

        // The direct wait command blocks only through this check, polled each frame.
        busy |= direct.IsWait();

        return busy;
    }

    /// <summary>
    /// Searches the parsed parameters by name and returns the first match. When no name matches,
    /// the loop ends with i equal to the length and the last parameter is returned: with parameters
    /// x, y, z, asking for w yields z. It expects at least one parameter; with none, the index i -
    /// 1 is -1 and the access throws.
    /// </summary>
    Parameter getParameter(Doit doit, string name)
    {
        int i = 0;
        for (; i < doit.parameter.Length; i++)
        {
            if (doit.parameter[i].name == name)
            {
                return doit.parameter[i];
            }
        }
        return doit.parameter[i - 1];
    }

    /// <summary>
    /// Dispatches one parsed command. eventname picks the object kind, the name parameter picks the
    /// object, and commandname picks the action. Most commands return when the named object is
    /// missing, so an unknown name is skipped without notice; camera position and light flat, point
    /// and spot create the object instead. Motion commands copy doit.wait into the object's wait
    /// flag, and each wait_ command sets that flag to true without starting anything.
    /// </summary>
    void trigger(Doit doit)
    {
        // Only playOnelinetvml() can pass null; sequencer() loops until it has a command.
        if (doit == null)
        {
            return;
        }

        if (doit.eventname == "character")
        {
            // The actor is looked up once for every character command. It is null for a name that
            // has not been opened or found by scanTVMLObjects().
            string name = getParameter(doit, "name").cval;
            ZActor actor = actordb.GetActorByName(name);

            // openmodel is the one actor command that requires the actor to be absent, so a second
            // openmodel for the same name does nothing. No return follows, but no later
            // commandname test can match.
            if (doit.commandname == "openmodel")
            {
                if (actor != null)
                    return;
                string filename = getParameter(doit, "filename").cval;
                string assetname = getParameter(doit, "assetname").cval;
                actordb.Openmodel(name, filename, assetname);
            }

            if (doit.commandname == "talk")
            {
                if (actor == null)
                    return;
                string text = getParameter(doit, "text").cval;
                string caption = getParameter(doit, "caption").cval;
                // A speed the script gives (EPPI_SPECIFIED) is used as given; otherwise -1 is passed, which
                // Talk gets as the marker for no speed given.
                float speed = getParameter(doit, "speed").pis == E_PARSER_PARAMETER_IS.EPPI_SPECIFIED
                    ? getParameter(doit, "speed").fval : -1f;
                // An empty caption falls back to the spoken text, so the subtitle shows what is
                // said unless the script gives other words.
                if (caption == "")
                    caption = text;
                // Talk starts before the wait flag is set. The order does not matter to the
                // sequencer, which polls only after trigger() returns.
                actor.Talk(text, speed);
                actor.manmove.talk.wait = doit.wait;
                if (captiononoff)
                    drawing.Subtitle(caption);
                return;
            }

            // Sets only the flag, so a talk started earlier without wait now blocks the sequencer
            // until IsTalk() turns false.
            if (doit.commandname == "wait_talk")
            {
                if (actor == null)
                    return;
                actor.manmove.talk.wait = true;
                return;
            }

            // Every value is read as fval whether given or not. Unlike walk, no default flags are
            // passed, so Position receives whatever the parser stored for missing parameters.
            if (doit.commandname == "position")
            {
                if (actor == null)
                    return;
                float x = getParameter(doit, "x").fval;
                float y = getParameter(doit, "y").fval;
                float z = getParameter(doit, "z").fval;
                float rx = getParameter(doit, "rx").fval;
                float ry = getParameter(doit, "ry").fval;
                float rz = getParameter(doit, "rz").fval;
                float scale = getParameter(doit, "scale").fval;
                string posture = getParameter(doit, "posture").cval;
                actor.Position(x, y, z, rx, ry, rz, scale, posture);
                return;
            }

            // setvoice sets no wait flag; it only configures how later talks sound.
            if (doit.commandname == "setvoice")
            {
                if (actor == null)
                    return;
                string voicetype = getParameter(doit, "voicetype").cval;
                float speed = getParameter(doit, "speed").fval;
                float pitch = getParameter(doit, "pitch").fval;
                float volume = getParameter(doit, "volume").fval;
                float adjlevel = getParameter(doit, "adjlevel").fval;
                float adjlpf = getParameter(doit, "adjlpf").fval;
                actor.Setvoice(voicetype, speed, pitch, volume, adjlevel, adjlpf);
                return;
            }

            // Any switch value other than exactly on hides the actor, including an empty one.
            if (doit.commandname == "visible")
            {
                if (actor == null)
                    return;
                bool visible = getParameter(doit, "switch").cval == "on";
                actor.Visible(visible);
                return;
            }

            if (doit.commandname == "gesture")
            {
                if (actor == null)
                    return;
                bool on = getParameter(doit, "switch").cval == "on";
                string type = getParameter(doit, "type").cval;
                float speed = getParameter(doit, "speed").fval;
                float degree = getParameter(doit, "degree").fval;
                actor.Gesture(on, type, speed, degree);
                return;
            }

            if (doit.commandname == "walk")
            {
                if (actor == null)
                    return;
                // The step count is truncated toward zero: 2.7 becomes 2 and -1.5 becomes -1.
                int step = (int)getParameter(doit, "step").fval;
                float x = getParameter(doit, "x").fval;
                float z = getParameter(doit, "z").fval;
                float speed = getParameter(doit, "speed").fval;
                float stride = getParameter(doit, "stride").fval;
                float raise = getParameter(doit, "raise").fval;
                float updown = getParameter(doit, "updown").fval;
                float bodyswing = getParameter(doit, "bodyswing").fval;
                float headswing = getParameter(doit, "headswing").fval;
                float armswing = getParameter(doit, "armswing").fval;
                float waistlevel = getParameter(doit, "waistlevel").fval;
                actor.manmove.walk.wait = doit.wait;
                // Here any pis but EPPI_SPECIFIED means the parameter was not given, so each
                // default flag tells Walk to use its own value in place of the parsed number.
                bool defaultstride = getParameter(doit, "stride").pis != E_PARSER_PARAMETER_IS.EPPI_SPECIFIED;
                bool defaultraise = getParameter(doit, "raise").pis != E_PARSER_PARAMETER_IS.EPPI_SPECIFIED;
                bool defaultupdown = getParameter(doit, "updown").pis != E_PARSER_PARAMETER_IS.EPPI_SPECIFIED;
                bool defaultbodyswing = getParameter(doit, "bodyswing").pis != E_PARSER_PARAMETER_IS.EPPI_SPECIFIED;
                bool defaultarmswing = getParameter(doit, "armswing").pis != E_PARSER_PARAMETER_IS.EPPI_SPECIFIED;
                bool defaultheadswing = getParameter(doit, "headswing").pis != E_PARSER_PARAMETER_IS.EPPI_SPECIFIED;
                bool defaultwaistlevel = getParameter(doit, "waistlevel").pis != E_PARSER_PARAMETER_IS.EPPI_SPECIFIED;
                // A given step count selects the step-based Walk overload, and the x and z read
                // above are then unused. Otherwise the walk heads for x and z and the step value
                // is ignored.
                if (getParameter(doit, "step").pis == E_PARSER_PARAMETER_IS.EPPI_SPECIFIED)
                {
                    actor.Walk(step, speed, stride, raise, updown, bodyswing, armswing, headswing, waistlevel,
                        defaultstride, defaultraise, defaultupdown, defaultbodyswing, defaultarmswing, defaultheadswing, defaultwaistlevel);
                    return;
                }
                actor.Walk(x, z, speed, stride, raise, updown, bodyswing, armswing, headswing, waistlevel,
                    defaultstride, defaultraise, defaultupdown, defaultbodyswing, defaultarmswing, defaultheadswing, defaultwaistlevel);
                return;
            }

            if (doit.commandname == "wait_walk")
            {
                if (actor == null)
                    return;
                actor.manmove.walk.wait = true;
                return;
            }

            // No y is read; Step gets 0f in its place. No stride is read either, and raise,
            // updown, the swings and waistlevel get default flags as in walk.
            if (doit.commandname == "step")
            {
                if (actor == null)
                    return;
                float x = getParameter(doit, "x").fval;
                float z = getParameter(doit, "z").fval;
                float speed = getParameter(doit, "speed").fval;
                float raise = getParameter(doit, "raise").fval;
                string type = getParameter(doit, "type").cval;
                float updown = getParameter(doit, "updown").fval;
                float bodyswing = getParameter(doit, "bodyswing").fval;
                float headswing = getParameter(doit, "headswing").fval;
                float armswing = getParameter(doit, "armswing").fval;
                float waistlevel = getParameter(doit, "waistlevel").fval;
                actor.manmove.step.wait = doit.wait;
                bool defaultraise = getParameter(doit, "raise").pis != E_PARSER_PARAMETER_IS.EPPI_SPECIFIED;
                bool defaultupdown = getParameter(doit, "updown").pis != E_PARSER_PARAMETER_IS.EPPI_SPECIFIED;
                bool defaultbodyswing = getParameter(doit, "bodyswing").pis != E_PARSER_PARAMETER_IS.EPPI_SPECIFIED;
                bool defaultarmswing = getParameter(doit, "armswing").pis != E_PARSER_PARAMETER_IS.EPPI_SPECIFIED;
                bool defaultheadswing = getParameter(doit, "headswing").pis != E_PARSER_PARAMETER_IS.EPPI_SPECIFIED;
                bool defaultwaistlevel = getParameter(doit, "waistlevel").pis != E_PARSER_PARAMETER_IS.EPPI_SPECIFIED;
                actor.Step(x, 0f, z, speed, raise, type, updown, bodyswing, armswing, headswing, waistlevel,
                    defaultraise, defaultupdown, defaultbodyswing, defaultarmswing, defaultheadswing, defaultwaistlevel);
                return;
            }

            if (doit.commandname == "wait_step")
            {
                if (actor == null)
                    return;
                actor.manmove.step.wait = true;
                return;
            }

            // stop needs nothing beyond the name; it sets the wait flag first and then halts the
            // actor's motion.
            if (doit.commandname == "stop")
            {
                if (actor == null)
                    return;
                actor.manmove.stop.wait = doit.wait;
                actor.Stop();
                return;
            }

            if (doit.commandname == "wait_stop")
            {
                if (actor == null)
                    return;
                actor.manmove.stop.wait = true;
                return;
            }

            // Only hiplevel and hipposition get default flags; speed is passed exactly as parsed.
            if (doit.commandname == "sit")
            {
                if (actor == null)
                    return;
                float speed = getParameter(doit, "speed").fval;
                float hiplevel = getParameter(doit, "hiplevel").fval;
                float hipposition = getParameter(doit, "hipposition").fval;
                bool defaulthiplevel = getParameter(doit, "hiplevel").pis != E_PARSER_PARAMETER_IS.EPPI_SPECIFIED;
                bool defaulthipposition = getParameter(doit, "hipposition").pis != E_PARSER_PARAMETER_IS.EPPI_SPECIFIED;
                actor.manmove.sit.wait = doit.wait;
                actor.Sit(speed, hiplevel, hipposition, defaulthiplevel, defaulthipposition);
                return;
            }

            if (doit.commandname == "wait_sit")
            {
                if (actor == null)
                    return;
                actor.manmove.sit.wait = true;
                return;
            }

            if (doit.commandname == "stand")
            {
                if (actor == null)
                    return;
                float speed = getParameter(doit, "speed").fval;
                actor.manmove.stand.wait = doit.wait;
                actor.Stand(speed);
                return;
            }

            if (doit.commandname == "wait_stand")
            {
                if (actor == null)
                    return;
                actor.manmove.stand.wait = true;
                return;
            }

            if (doit.commandname == "turn")
            {
                if (actor == null)
                    return;
                float d = getParameter(doit, "d").fval;
                float speed = getParameter(doit, "speed").fval;
                string type = getParameter(doit, "type").cval;
                string mode = getParameter(doit, "mode").cval;
                actor.manmove.turn.wait = doit.wait;
                actor.Turn(d, speed, type, mode);
                return;
            }

            if (doit.commandname == "wait_turn")
            {
                if (actor == null)
                    return;
                actor.manmove.turn.wait = true;
                return;
            }

            if (doit.commandname == "bow")
            {
                if (actor == null)
                    return;
                float speed = getParameter(doit, "speed").fval;
                float level = getParameter(doit, "level").fval;
                string type = getParameter(doit, "type").cval;
                actor.manmove.bow.wait = doit.wait;
                actor.Bow(speed, level, type);
                return;
            }

            if (doit.commandname == "wait_bow")
            {
                if (actor == null)
                    return;
                actor.manmove.bow.wait = true;
                return;
            }

            // The target is resolved to a GameObject. camera means the current camera, lookforward
            // turns the gaze straight ahead instead, and any other name is looked up first among
            // actors and then among cameras.
            if (doit.commandname == "look")
            {
                if (actor == null)
                    return;
                string target = getParameter(doit, "target").cval;
                float speed = getParameter(doit, "speed").fval;
                string type = getParameter(doit, "type").cval;
                string track = getParameter(doit, "track").cval;
                GameObject targetobj = null;
                if (target == "camera")
                {
                    targetobj = cameradb.GetCurrentCameraByName();
                }
                else
                {
                    if (target == "lookforward")
                    {
                        // lookforward goes through Gaze(0, 0, 0) and returns before any wait flag
                        // is set, so it never blocks even when its line asks to wait.
                        actor.Gaze(0f, 0f, 0f);
                        return;
                    }
                    targetobj = actordb.GetGameobjectByName(target);
                    if (targetobj == null)
                    {
                        targetobj = cameradb.getGameobjectByName(target);
                        // A target found neither among actors nor among cameras drops the command
                        // and leaves the look wait flag as it was.
                        if (targetobj == null)
                            return;
                    }
                }
                SLook look = default(SLook);
                // Tracking stays on unless track is exactly off, so an empty track value also
                // tracks.
                bool tracking = true;
                if (track == "off")
                    tracking = false;
                look.speed = speed;
                look.type = type;
                look.track = tracking;
                actor.manmove.look.wait = doit.wait;
                actor.Look(targetobj, look);
                return;
            }

            if (doit.commandname == "wait_look")
            {
                if (actor == null)
                    return;
                actor.manmove.look.wait = true;
                return;
            }

            if (doit.commandname == "gaze")
            {
                if (actor == null)
                    return;
                float rx = getParameter(doit, "rx").fval;
                float ry = getParameter(doit, "ry").fval;
                float rz = getParameter(doit, "rz").fval;
                float speed = getParameter(doit, "speed").fval;
                string type = getParameter(doit, "type").cval;
                string mode = getParameter(doit, "mode").cval;
                // The struct starts from its defaults, and only speed, type and mode are filled
                // in.
                SGaze gaze = default(SGaze);
                gaze.speed = speed;
                gaze.type = type;
                gaze.mode = mode;
                actor.manmove.gaze.wait = doit.wait;
                actor.Gaze(rx, ry, rz, gaze);
                return;
            }

            if (doit.commandname == "wait_gaze")
            {
                if (actor == null)
                    return;
                actor.manmove.gaze.wait = true;
                return;
            }

            if (doit.commandname == "jump")
            {
                if (actor == null)
                    return;
                float x = getParameter(doit, "x").fval;
                float y = getParameter(doit, "y").fval;
                float z = getParameter(doit, "z").fval;
                float d = getParameter(doit, "d").fval;
                float height = getParameter(doit, "height").fval;
                float speed = getParameter(doit, "speed").fval;
                float spin = getParameter(doit, "spin").fval;
                string mode = getParameter(doit, "mode").cval;
                actor.manmove.jump.wait = doit.wait;
                actor.Jump(x, y, z, d, height, speed, spin, mode);
                return;
            }

            if (doit.commandname == "wait_jump")
            {
                if (actor == null)
                    return;
                actor.manmove.jump.wait = true;
                return;
            }

            // shake and swing start nothing that waiting() tracks; they only switch an effect on
            // or off with its settings.
            if (doit.commandname == "shake")
            {
                if (actor == null)
                    return;
                string onoff = getParameter(doit, "switch").cval;
                float degree = getParameter(doit, "degree").fval;
                bool on = onoff == "on";
                actor.Shake(on, degree);
                return;
            }

            if (doit.commandname == "openmouth")
            {
                if (actor == null)
                    return;
                string onoff = getParameter(doit, "switch").cval;
                float degree = getParameter(doit, "degree").fval;
                float speed = getParameter(doit, "speed").fval;
                bool on = onoff == "on";
                actor.manmove.openmouth.wait = doit.wait;
                actor.Openmouth(on, degree, speed);
                return;
            }

            if (doit.commandname == "wait_openmouth")
            {
                if (actor == null)
                    return;
                actor.manmove.openmouth.wait = true;
                return;
            }

            if (doit.commandname == "swing")
            {
                if (actor == null)
                    return;
                string onoff = getParameter(doit, "switch").cval;
                float speed = getParameter(doit, "speed").fval;
                float degree = getParameter(doit, "degree").fval;
                string type = getParameter(doit, "type").cval;
                bool on = onoff == "on";
                actor.Swing(on, speed, degree, type);
                return;
            }

            if (doit.commandname == "tumble")
            {
                if (actor == null)
                    return;
                float rx = getParameter(doit, "rx").fval;
                float rz = getParameter(doit, "rz").fval;
                float speed = getParameter(doit, "speed").fval;
                actor.manmove.tumble.wait = doit.wait;
                actor.Tumble(rx, rz, speed);
                return;
            }

            if (doit.commandname == "wait_tumble")
            {
                if (actor == null)
                    return;
                actor.manmove.tumble.wait = true;
                return;
            }

            if (doit.commandname == "pose")
            {
                if (actor == null)
                    return;
                string pose = getParameter(doit, "pose").cval;
                float speed = getParameter(doit, "speed").fval;
                string type = getParameter(doit, "type").cval;
                actor.manmove.pose.wait = doit.wait;
                actor.Pose(pose, speed, type);
                return;
            }

            if (doit.commandname == "wait_pose")
            {
                if (actor == null)
                    return;
                actor.manmove.pose.wait = true;
                return;
            }

            // Defines or changes one joint of a named pose without moving the actor; no wait flag
            // is involved.
            if (doit.commandname == "definepose")
            {
                if (actor == null)
                    return;
                string pose = getParameter(doit, "pose").cval;
                string joint = getParameter(doit, "joint").cval;
                float rx = getParameter(doit, "rx").fval;
                float ry = getParameter(doit, "ry").fval;
                float rz = getParameter(doit, "rz").fval;
                float mx = getParameter(doit, "mx").fval;
                float my = getParameter(doit, "my").fval;
                float mz = getParameter(doit, "mz").fval;
                string relativeonoff = getParameter(doit, "relative").cval;
                // Each pis is passed as an int so Definepose can tell given values from missing
                // ones, the same distinction other commands draw with EPPI_SPECIFIED.
                int rxis = (int)getParameter(doit, "rx").pis;
                int ryis = (int)getParameter(doit, "ry").pis;
                int rzis = (int)getParameter(doit, "rz").pis;
                int mxis = (int)getParameter(doit, "mx").pis;
                int myis = (int)getParameter(doit, "my").pis;
                int mzis = (int)getParameter(doit, "mz").pis;
                bool relative;
                // Only exactly on makes the values relative; an empty or other value means
                // absolute.
                if (relativeonoff == "on")
                    relative = true;
                else
                    relative = false;
                actor.Definepose(pose, joint, rx, ry, rz, mx, my, mz, rxis, ryis, rzis, mxis, myis, mzis, relative);
                return;
            }

            if (doit.commandname == "sequencepose")
            {
                if (actor == null)
                    return;
                string sequencepose = getParameter(doit, "sequencepose").cval;
                float speed = getParameter(doit, "speed").fval;
                actor.manmove.sequencepose.wait = doit.wait;
                actor.Sequencepose(sequencepose, speed);
                return;
            }

            if (doit.commandname == "wait_sequencepose")
            {
                if (actor == null)
                    return;
                actor.manmove.sequencepose.wait = true;
                return;
            }

            // Adds a pose step to a named sequence, which a later sequencepose command plays; the
            // actor does not move now.
            if (doit.commandname == "definesequencepose")
            {
                if (actor == null)
                    return;
                string sequencepose = getParameter(doit, "sequencepose").cval;
                string pose = getParameter(doit, "pose").cval;
                float speed = getParameter(doit, "speed").fval;
                string type = getParameter(doit, "type").cval;
                actor.Definesequencepose(sequencepose, pose, speed, type);
                return;
            }

            // openmocap needs no actor. The motion is loaded into the shared mocap store under its
            // name, where any actor's mocap command can use it later.
            if (doit.commandname == "openmocap")
            {
                string motion = getParameter(doit, "motion").cval;
                string filename = getParameter(doit, "filename").cval;
                mocapdb.Openmocap(motion, filename);
                return;
            }

            if (doit.commandname == "mocap")
            {
                if (actor == null)
                    return;
                string motion = getParameter(doit, "motion").cval;
                float preresettime = getParameter(doit, "preresettime").fval;
                float resettime = getParameter(doit, "resettime").fval;
                string stopmode = getParameter(doit, "stopmode").cval;
                float yscale = getParameter(doit, "yscale").fval;
                float xzscale = getParameter(doit, "xzscale").fval;
                float speed = getParameter(doit, "speed").fval;
                // repeat, from and to are truncated to int, the same way as the walk step count.
                int repeat = (int)getParameter(doit, "repeat").fval;
                int from = (int)getParameter(doit, "from").fval;
                int to = (int)getParameter(doit, "to").fval;
                string ydiffonoff = getParameter(doit, "ydiff").cval;
                string jointignored = getParameter(doit, "jointignored").cval;
                // ydiff is false unless the switch is exactly on; the off branch only restates the
                // default.
                bool ydiff = false;
                if (ydiffonoff == "on")
                    ydiff = true;
                else if (ydiffonoff == "off")
                    ydiff = false;
                actor.manmove.mocap.wait = doit.wait;
                actor.Mocap(mocapdb, motion, preresettime, resettime, stopmode, yscale, xzscale, speed, repeat, from, to, ydiff, jointignored);
                return;
            }

            if (doit.commandname == "wait_mocap")
            {
                if (actor == null)
                    return;
                actor.manmove.mocap.wait = true;
                return;
            }

            if (doit.commandname == "autogesture")
            {
                if (actor == null)
                    return;
                string onoff = getParameter(doit, "switch").cval;
                string type = getParameter(doit, "type").cval;
                bool on = onoff == "on";
                actor.Autogesture(on, type);
                return;
            }
        }
        else if (doit.eventname == "narration")
        {
            // Narrators accept only talk and setvoice, and their single wait flag covers talk.
            string name = getParameter(doit, "name").cval;
            ZNarrator narrator = narratordb.GetNarratorByName(name);

            if (doit.commandname == "talk")
            {
                if (narrator == null)
                    return;
                string text = getParameter(doit, "text").cval;
                string caption = getParameter(doit, "caption").cval;
                float speed = getParameter(doit, "speed").pis == E_PARSER_PARAMETER_IS.EPPI_SPECIFIED
                    ? getParameter(doit, "speed").fval : -1f;
                if (caption == "")
                    caption = text;
                narrator.Talk(text, speed);
                // This is the one flag waiting() checks for a narrator, through IsTalk().
                narrator.wait = doit.wait;
                if (captiononoff)
                    drawing.Subtitle(caption);
                return;
            }

            if (doit.commandname == "setvoice")
            {
                if (narrator == null)
                    return;
                string voicetype = getParameter(doit, "voicetype").cval;
                float speed = getParameter(doit, "speed").fval;
                float pitch = getParameter(doit, "pitch").fval;
                float volume = getParameter(doit, "volume").fval;
                float adjlevel = getParameter(doit, "adjlevel").fval;
                float adjlpf = getParameter(doit, "adjlpf").fval;
                narrator.Setvoice(voicetype, speed, pitch, volume, adjlevel, adjlpf);
                return;
            }
        }
        else if (doit.eventname == "camera")
        {
            string name = getParameter(doit, "name").cval;
            ZCamera camera = cameradb.getCameraByName(name);

            // switch has no return, but no later test can match. An unknown camera name is
            // ignored.
            if (doit.commandname == "switch")
            {
                if (camera == null)
                    return;
                cameradb.switchCamera(name);
            }

            if (doit.commandname == "position")
            {
                // position is the one camera command that creates a missing camera, so a script
                // can add a camera simply by positioning it under a new name.
                if (camera == null)
                    camera = cameradb.create(name);
                float x = getParameter(doit, "x").fval;
                float y = getParameter(doit, "y").fval;
                float z = getParameter(doit, "z").fval;
                float rx = getParameter(doit, "rx").fval;
                float ry = getParameter(doit, "ry").fval;
                float rz = getParameter(doit, "rz").fval;
                float vangle = getParameter(doit, "vangle").fval;
                camera.Position(x, y, z, rx, ry, rz, vangle);
                return;
            }

            if (doit.commandname == "move")
            {
                if (camera == null)
                    return;
                float x = getParameter(doit, "x").fval;
                float y = getParameter(doit, "y").fval;
                float z = getParameter(doit, "z").fval;
                float rx = getParameter(doit, "rx").fval;
                float ry = getParameter(doit, "ry").fval;
                float rz = getParameter(doit, "rz").fval;
                float vangle = getParameter(doit, "vangle").fval;
                float speed = getParameter(doit, "speed").fval;
                string type = getParameter(doit, "type").cval;
                camera.cammove.move.wait = doit.wait;
                camera.Move(x, y, z, rx, ry, rz, vangle, speed, type);
                return;
            }

            if (doit.commandname == "wait_move")
            {
                if (camera == null)
                    return;
                camera.cammove.move.wait = true;
                return;
            }

            // autoswitching does not use the camera looked up above; it turns automatic switching
            // on or off for the whole engine.
            if (doit.commandname == "autoswitching")
            {
                bool on = getParameter(doit, "switch").cval == "on";
                automation.Autoswitching(on);
                return;
            }

            if (doit.commandname == "disable")
            {
                if (camera == null)
                    return;
                bool on = getParameter(doit, "switch").cval == "on";
                camera.disable(on);
                return;
            }

            if (doit.commandname == "relativeoffset")
            {
                if (camera == null)
                    return;
                bool on = getParameter(doit, "switch").cval == "on";
                float x = getParameter(doit, "x").fval;
                float y = getParameter(doit, "y").fval;
                float z = getParameter(doit, "z").fval;
                float rx = getParameter(doit, "rx").fval;
                float ry = getParameter(doit, "ry").fval;
                float rz = getParameter(doit, "rz").fval;
                // If any of the six offset values is given, the offset values are passed together
                // with the switch. Otherwise the one-argument overload gets the switch alone.
                if (getParameter(doit, "x").pis == E_PARSER_PARAMETER_IS.EPPI_SPECIFIED
                    || getParameter(doit, "y").pis == E_PARSER_PARAMETER_IS.EPPI_SPECIFIED
                    || getParameter(doit, "z").pis == E_PARSER_PARAMETER_IS.EPPI_SPECIFIED
                    || getParameter(doit, "rx").pis == E_PARSER_PARAMETER_IS.EPPI_SPECIFIED
                    || getParameter(doit, "ry").pis == E_PARSER_PARAMETER_IS.EPPI_SPECIFIED
                    || getParameter(doit, "rz").pis == E_PARSER_PARAMETER_IS.EPPI_SPECIFIED)
                {
                    camera.relativeoffset(on, x, y, z, rx, ry, rz);
                    return;
                }
                camera.relativeoffset(on);
                return;
            }
        }
        else if (doit.eventname == "prop")
        {
            string name = getParameter(doit, "name").cval;
            ZProp prop = propdb.GetPropByName(name);

            // As with actors, openmodel proceeds only for a new name. While propdb loads the
            // model, its IsOpenmodel() is polled by waiting() and can hold the sequencer.
            if (doit.commandname == "openmodel")
            {
                if (prop != null)
                    return;
                string filename = getParameter(doit, "filename").cval;
                string assetname = getParameter(doit, "assetname").cval;
                propdb.Openmodel(name, filename, assetname);
            }

            if (doit.commandname == "position")
            {
                if (prop == null)
                    return;
                float x = getParameter(doit, "x").fval;
                float y = getParameter(doit, "y").fval;
                float z = getParameter(doit, "z").fval;
                float rx = getParameter(doit, "rx").fval;
                float ry = getParameter(doit, "ry").fval;
                float rz = getParameter(doit, "rz").fval;
                float scale = getParameter(doit, "scale").fval;
                prop.Position(x, y, z, rx, ry, rz, scale);
                return;
            }

            if (doit.commandname == "move")
            {
                if (prop == null)
                    return;
                float x = getParameter(doit, "x").fval;
                float y = getParameter(doit, "y").fval;
                float z = getParameter(doit, "z").fval;
                float rx = getParameter(doit, "rx").fval;
                float ry = getParameter(doit, "ry").fval;
                float rz = getParameter(doit, "rz").fval;
                float speed = getParameter(doit, "speed").fval;
                prop.propmove.move.wait = doit.wait;
                prop.Move(x, y, z, rx, ry, rz, speed);
                return;
            }

            if (doit.commandname == "wait_move")
            {
                if (prop == null)
                    return;
                prop.propmove.move.wait = true;
                return;
            }

            if (doit.commandname == "visible")
            {
                if (prop == null)
                    return;
                bool visible = getParameter(doit, "switch").cval == "on";
                prop.Visible(visible);
                return;
            }

            // Image and movie plates are created through propdb with no check for an existing prop
            // of that name.
            if (doit.commandname == "openimageplate")
            {
                float hsize = getParameter(doit, "hsize").fval;
                float vsize = getParameter(doit, "vsize").fval;
                string filename = getParameter(doit, "filename").cval;
                string aspect = getParameter(doit, "aspect").cval;
                propdb.OpenImagePlate(name, filename, hsize, vsize, aspect);
                return;
            }

            if (doit.commandname == "openmovieplate")
            {
                float hsize = getParameter(doit, "hsize").fval;
                float vsize = getParameter(doit, "vsize").fval;
                string moviename = getParameter(doit, "moviename").cval;
                string aspect = getParameter(doit, "aspect").cval;
                propdb.OpenMoviePlate(name, moviename, hsize, vsize, aspect);
                return;
            }
        }
        else if (doit.eventname == "light")
        {
            string name = getParameter(doit, "name").cval;
            ZLight light = lightdb.GetLightByName(name);

            // switch only toggles a light that already exists; an unknown name is ignored.
            if (doit.commandname == "switch")
            {
                if (light == null)
                    return;
                bool visible = getParameter(doit, "switch").cval == "on";
                light.Visible(visible);
                return;
            }

            if (doit.commandname == "flat")
            {
                // flat, point and spot create the light under that name if it is missing, then
                // fetch it again, so the new light is configured by the same command.
                if (light == null)
                {
                    lightdb.AddLight(name);
                    light = lightdb.GetLightByName(name);
                }
                float r = getParameter(doit, "r").fval;
                float g = getParameter(doit, "g").fval;
                float b = getParameter(doit, "b").fval;
                float vx = getParameter(doit, "vx").fval;
                float vy = getParameter(doit, "vy").fval;
                float vz = getParameter(doit, "vz").fval;
                float intensity = getParameter(doit, "intensity").fval;
                string shadow = getParameter(doit, "shadow").cval;
                light.Flat(r, g, b, vx, vy, vz, intensity, shadow);
                return;
            }

            if (doit.commandname == "point")
            {
                if (light == null)
                {
                    lightdb.AddLight(name);
                    light = lightdb.GetLightByName(name);
                }
                float r = getParameter(doit, "r").fval;
                float g = getParameter(doit, "g").fval;
                float b = getParameter(doit, "b").fval;
                float x = getParameter(doit, "x").fval;
                float y = getParameter(doit, "y").fval;
                float z = getParameter(doit, "z").fval;
                float intensity = getParameter(doit, "intensity").fval;
                float range = getParameter(doit, "range").fval;
                string shadow = getParameter(doit, "shadow").cval;
                light.Point(r, g, b, x, y, z, intensity, range, shadow);
                return;
            }

            if (doit.commandname == "spot")
            {
                if (light == null)
                {
                    lightdb.AddLight(name);
                    light = lightdb.GetLightByName(name);
                }
                float r = getParameter(doit, "r").fval;
                float g = getParameter(doit, "g").fval;
                float b = getParameter(doit, "b").fval;
                float x = getParameter(doit, "x").fval;
                float y = getParameter(doit, "y").fval;
                float z = getParameter(doit, "z").fval;
                float vx = getParameter(doit, "vx").fval;
                float vy = getParameter(doit, "vy").fval;
                float vz = getParameter(doit, "vz").fval;
                float intensity = getParameter(doit, "intensity").fval;
                float spotangle = getParameter(doit, "spotangle").fval;
                float range = getParameter(doit, "range").fval;
                string shadow = getParameter(doit, "shadow").cval;
                // Note that Spot takes the direction before the position, and range before
                // spotangle, the opposite of the order the values are read in.
                light.Spot(r, g, b, vx, vy, vz, x, y, z, intensity, range, spotangle, shadow);
                return;
            }
        }
        else if (doit.eventname == "movie")
        {
            string name = getParameter(doit, "name").cval;
            ZMovie movie = moviedb.GetMovieByName(name);

            // open registers the file under the name with no check for an existing movie.
            if (doit.commandname == "open")
            {
                string filename = getParameter(doit, "filename").cval;
                moviedb.AddMovie(name, filename);
                return;
            }

            // play is the only movie command that can block, through waitPlay; pause, resume and
            // stop never set it.
            if (doit.commandname == "play")
            {
                if (movie == null)
                    return;
                movie.waitPlay = doit.wait;
                movie.Play();
                return;
            }

            if (doit.commandname == "pause")
            {
                if (movie == null)
                    return;
                movie.Pause();
                return;
            }

            if (doit.commandname == "resume")
            {
                if (movie == null)
                    return;
                movie.Resume();
                return;
            }

            if (doit.commandname == "stop")
            {
                if (movie == null)
                    return;
                movie.Stop();
                return;
            }
        }
        else if (doit.eventname == "super")
        {
            if (doit.commandname == "subtitle")
            {
                string text = getParameter(doit, "text").cval;
                // Shows the text at once, even after setcaption has switched captions off.
                drawing.Subtitle(text);
                return;
            }
        }
        else if (doit.eventname == "drawing")
        {
            // item is shared by the drawing commands below. None of them returns early, but only
            // one commandname can match.
            TDrawing item;

            if (doit.commandname == "openbase")
            {
                string name = getParameter(doit, "name").cval;
                string x = getParameter(doit, "x").cval;
                string y = getParameter(doit, "y").cval;
                string refmode = getParameter(doit, "refmode").cval;
                string height = getParameter(doit, "height").cval;
                string width = getParameter(doit, "width").cval;
                // layer is parsed as a number and turned back into text for OpenBase, so a layer
                // of 2 is sent as "2".
                float layer = getParameter(doit, "layer").fval;
                string color = getParameter(doit, "color").cval;
                Tdrawingdb.OpenBase(name, x, y, refmode, height, width, layer.ToString(), color);
            }

            if (doit.commandname == "settext")
            {
                string name = getParameter(doit, "name").cval;
                string text = getParameter(doit, "text").cval;
                string parent = getParameter(doit, "parent").cval;
                string x = getParameter(doit, "x").cval;
                string y = getParameter(doit, "y").cval;
                string refmode = getParameter(doit, "refmode").cval;
                string height = getParameter(doit, "height").cval;
                string width = getParameter(doit, "width").cval;
                string align = getParameter(doit, "align").cval;
                string overtext = getParameter(doit, "overtext").cval;
                string language = getParameter(doit, "language").cval;
                string basecolor = getParameter(doit, "basecolor").cval;
                string halftone = getParameter(doit, "halftone").cval;
                Tdrawingdb.SetText(name, text, parent, x, y, refmode, height, width, align, overtext, language, basecolor, halftone);
            }

            if (doit.commandname == "setimage")
            {
                string name = getParameter(doit, "name").cval;
                string filename = getParameter(doit, "filename").cval;
                string parent = getParameter(doit, "parent").cval;
                string x = getParameter(doit, "x").cval;
                string y = getParameter(doit, "y").cval;
                string refmode = getParameter(doit, "refmode").cval;
                string height = getParameter(doit, "height").cval;
                string width = getParameter(doit, "width").cval;
                string align = getParameter(doit, "align").cval;
                string aspect = getParameter(doit, "aspect").cval;
                Tdrawingdb.SetImage(name, filename, parent, x, y, refmode, height, width, align, aspect);
            }

            if (doit.commandname == "display")
            {
                string name = getParameter(doit, "name").cval;
                string onoff = getParameter(doit, "switch").cval;
                // display switches the found drawing on or off; it has no wait form.
                item = Tdrawingdb.Search(name);
                if (item != null)
                    item.Display(onoff);
            }

            if (doit.commandname == "move")
            {
                string name = getParameter(doit, "name").cval;
                string x = getParameter(doit, "x").cval;
                string y = getParameter(doit, "y").cval;
                float speed = getParameter(doit, "speed").fval;
                item = Tdrawingdb.Search(name);
                // Move runs only when the found item's Name equals the requested name exactly, a
                // check that display, fade and delete do not make.
                if (item != null && item.Name == name)
                {
                    item.Move(x, y, speed, false);
                    // Move is started with false as its last argument. Whether it blocks is set
                    // separately by setMoveAsync(doit.wait), which waiting() reads through
                    // getMoveAsync().
                    item.setMoveAsync(doit.wait);
                }
            }

            if (doit.commandname == "wait_move")
            {
                string name = getParameter(doit, "name").cval;
                item = Tdrawingdb.Search(name);
                // Flags the drawing's move for waiting, whether or not a move is under way.
                if (item != null)
                    item.setMoveAsync(true);
            }

            if (doit.commandname == "stop")
            {
                string name = getParameter(doit, "name").cval;
                item = Tdrawingdb.Search(name);
                if (item != null && item.Name == name)
                    item.Stop();
            }

            if (doit.commandname == "fade")
            {
                string name = getParameter(doit, "name").cval;
                string transparent = getParameter(doit, "transparent").cval;
                float speed = getParameter(doit, "speed").fval;
                item = Tdrawingdb.Search(name);
                if (item != null)
                {
                    // Same split as move: Fade starts with false, and setFadeAsync decides whether
                    // waiting() holds on it.
                    item.Fade(transparent, speed, false);
                    item.setFadeAsync(doit.wait);
                }
            }

            if (doit.commandname == "wait_fade")
            {
                string name = getParameter(doit, "name").cval;
                item = Tdrawingdb.Search(name);
                if (item != null)
                    item.setFadeAsync(true);
            }

            if (doit.commandname == "delete")
            {
                string name = getParameter(doit, "name").cval;
                // Removal goes through the registry by name, after Search has shown that the
                // drawing exists.
                item = Tdrawingdb.Search(name);
                if (item != null)
                    Tdrawingdb.Delete(name);
            }
        }
        else if (doit.eventname == "sound")
        {
            string name = getParameter(doit, "name").cval;
            ZSound sound = sounddb.GetSoundByName(name);

            // open adds a sound under the name with no check for an existing one.
            if (doit.commandname == "open")
            {
                string filename = getParameter(doit, "filename").cval;
                sounddb.AddSound(name, filename);
                return;
            }

            if (doit.commandname == "play")
            {
                if (sound == null)
                    return;
                sound.waitPlay = doit.wait;
                sound.Play();
                return;
            }

            if (doit.commandname == "stop")
            {
                if (sound == null)
                    return;
                sound.Stop();
                return;
            }

            if (doit.commandname == "pause")
            {
                if (sound == null)
                    return;
                sound.Pause();
                return;
            }

            if (doit.commandname == "resume")
            {
                if (sound == null)
                    return;
                sound.Resume();
                return;
            }

            // The level is passed on as text. level sets no wait flag, while fade sets waitFade
            // from the line.
            if (doit.commandname == "level")
            {
                if (sound == null)
                    return;
                string level = getParameter(doit, "level").cval;
                sound.Level(level);
                return;
            }

            if (doit.commandname == "fade")
            {
                if (sound == null)
                    return;
                string level = getParameter(doit, "level").cval;
                float speed = getParameter(doit, "speed").fval;
                sound.waitFade = doit.wait;
                sound.Fade(level, speed);
                return;
            }
        }
        else if (doit.eventname == "direct")
        {
            // A negative time is replaced with 1, while zero and positive values pass unchanged:
            // wait -3 behaves like wait 1. doit.wait is not read; blocking comes from waiting()
            // polling direct.IsWait() each frame.
            if (doit.commandname == "wait")
            {
                float time = getParameter(doit, "time").fval;
                if (time < 0f)
                    time = 1f;
                direct.Wait(time);
            }

            if (doit.commandname == "reset")
            {
                // Resets the scene in the middle of the script. Playback and the line index are
                // kept, so the script continues with its next line on the following frame, with
                // all waits cleared.
                reset();
            }

            if (doit.commandname == "setcaption")
            {
                string onoff = getParameter(doit, "switch").cval;
                float displaytime = getParameter(doit, "displaytime").fval;
                string color = getParameter(doit, "color").cval;
                string font = getParameter(doit, "font").cval;
                string fontsize = getParameter(doit, "fontsize").cval;
                string x = getParameter(doit, "x").cval;
                string y = getParameter(doit, "y").cval;
                string width = getParameter(doit, "width").cval;
                string height = getParameter(doit, "height").cval;
                string border = getParameter(doit, "border").cval;
                string borderwidth = getParameter(doit, "borderwidth").cval;
                string bordercolor = getParameter(doit, "bordercolor").cval;
                string textboxfill = getParameter(doit, "textboxfill").cval;
                string textboxcolor = getParameter(doit, "textboxcolor").cval;
                string textboxtransparency = getParameter(doit, "textboxtransparency").cval;
                string textboxmargin = getParameter(doit, "textboxmargin").cval;
                bool borderon = border == "on";
                bool textboxfillon = textboxfill == "on";
                // captiononoff depends only on the switch value, so setcaption off stops talk
                // subtitles for the rest of the script or until the next reset.
                captiononoff = onoff == "on";
                // Setcaption receives height before width, the opposite of the order in which they
                // are read above.
                drawing.Setcaption(displaytime, color, font, fontsize, x, y, height, width, borderon, borderwidth, bordercolor,
                    textboxfillon, textboxcolor, textboxtransparency, textboxmargin);
            }

            if (doit.commandname == "captionout")
            {
                // captionout hides the subtitle now but leaves captiononoff unchanged, so the next
                // talk still shows its caption.
                drawing.SwitchSubtitle(false);
            }
        }
    }
}
