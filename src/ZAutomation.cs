/*
 * Each frame, every actor in the actor database is checked, and while switching is on, an actor
 * that starts talking brings a switch to the enabled camera pointing most nearly at it. Start
 * reads both databases from this same object. The talking map is kept up even while switching is
 * off.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Automatic camera switching: while on, when an actor starts to talk the current camera switches
/// to the registered camera, not disabled, that faces that actor most directly.
/// </summary>
public class ZAutomation : MonoBehaviour
{
    bool autoswitching;
    ZActorDB actordb;
    ZCameraDB cameradb;
    /// <summary>
    /// A missing entry reads as false, so an actor first seen while already talking counts as just
    /// starting.
    /// </summary>
    readonly Dictionary<ZActor, bool> talking = new Dictionary<ZActor, bool>();

    void Start()
    {
        actordb = GetComponent<ZActorDB>();
        cameradb = GetComponent<ZCameraDB>();
    }

    void Update()
    {
        for (int i = 0; i < actordb.num; i++)
        {
            ZActor actor = actordb.getActorById(i);
            if (actor == null)
                continue;
            bool now = actor.IsTalk();
            bool before;
            talking.TryGetValue(actor, out before);
            talking[actor] = now;
            // Only a silent-to-talking edge switches, so turning switching on mid-speech causes no
            // switch.
            if (autoswitching && now && !before)
                SwitchTo(actor);
        }
    }

    void SwitchTo(ZActor actor)
    {
        ZCamera best = null;
        // A camera exactly 180 degrees away is never picked, and strict < keeps the lowest id on
        // ties.
        float bestangle = 180f;
        for (int i = 0; i < cameradb.num; i++)
        {
            ZCamera camera = cameradb.getCameraById(i);
            if (camera == null || camera.flagdisable)
                continue;
            float angle = Vector3.Angle(camera.transform.forward, actor.transform.position - camera.transform.position);
            if (angle < bestangle)
            {
                bestangle = angle;
                best = camera;
            }
        }
        // If no camera qualifies, the current camera stays.
        if (best != null)
            cameradb.switchCamera(best.name);
    }

    public void Autoswitching(bool on)
    {
        autoswitching = on;
    }

    public void ResetAuto()
    {
        autoswitching = false;
    }
}
