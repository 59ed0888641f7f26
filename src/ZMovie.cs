/*
 * Wraps the VideoPlayer found on this object or a parent to play, pause, resume and stop it.
 * IsPlay reads the player's isPlaying flag, not the statusPlay flag that Play sets.
 */
using UnityEngine;
using UnityEngine.Video;

public class ZMovie : MonoBehaviour {

    bool statusPlay;
    public bool waitPlay;

    public void reset() {
    }

    public void clearWaiting ( ) {
        waitPlay = false;
    }

    public void clearStatus ( ) {
        statusPlay = false;
    }

	void Start () {
	}
	

	void Update () {
	}

    public void Play() {
        statusPlay = true;
        GetComponentInParent<VideoPlayer> ().Play ();
    }

    public bool IsPlay() {
        return GetComponentInParent<VideoPlayer>().isPlaying;
    }

    public void Stop( ) {
        GetComponentInParent<VideoPlayer> ().Stop ();
    }

    public void Pause( ) {
        GetComponentInParent<VideoPlayer> ().Pause ();
    }

    /// <summary>
    /// Play after Pause continues from the paused position.
    /// </summary>
    public void Resume( ) {
        GetComponentInParent<VideoPlayer> ().Play ();
    }
}
