/*
 * Keeps up to 50 named video objects, each a GameObject with a VideoPlayer, an AudioSource and a
 * ZMovie, created by AddMovie and found by name. AssignMovie points a movie's player at another
 * object's Renderer, so the video replaces that renderer's main texture. reset destroys every
 * object and clears the count.
 */
using System;
using UnityEngine;
using UnityEngine.Video;

public class ZMovieDB : MonoBehaviour {
    String[] cname;
    ZMovie[] xmovie;
    GameObject[] gameobject;
    public int num;

    void Awake () {
        cname = new String[50];
        xmovie= new ZMovie[50];
        gameobject = new GameObject[50];
    }

    void Start () {
        num = 0;
    }

    /// <summary>
    /// num is left unchanged here; reset clears it afterwards so lookups no longer see the
    /// destroyed objects.
    /// </summary>
    public void DeleteAll(){
        for (int i = 0; i < num; i++) {
            Destroy (gameobject [i]);
        }
    }

    public void reset() {
        DeleteAll ();
        num = 0;
    }

    public ZMovie GetMovieByName(String namein){
        for (int i = 0; i < num; i++) {
            if (cname [i] == namein)
                return xmovie [i];
        }
        return null;
    }

    public GameObject GetGameobjectByName(String namein){
        for (int i = 0; i < num; i++) {
            if (cname [i] == namein)
                return gameobject[i];
        }
        return null;
    }

    int GetIdByName(String namein){
        for (int i = 0; i < num; i++) {
            if (cname [i] == namein)
                return i;
        }
        return -1;
    }

    public ZMovie getMovieById(int id){
        return xmovie [id];
    }

    /// <summary>
    /// Re-adding an existing name reuses its GameObject with its VideoPlayer, AudioSource and
    /// ZMovie.
    /// </summary>
    public void AddMovie(string namein, string filename) {
        int movieid = GetIdByName (namein);
        if (movieid == -1) {    // not found
            gameobject [num] = new GameObject (namein);
            gameobject [num].AddComponent<VideoPlayer>();
            gameobject [num].AddComponent<AudioSource>();
            xmovie [num] = gameobject [num].AddComponent<ZMovie>();
            movieid = num;
            num += 1;
        }
        cname [movieid] = namein;
        VideoPlayer movieplayer = gameobject[movieid].GetComponent<VideoPlayer>();
        AudioSource moviesource = gameobject[movieid].GetComponent<AudioSource>();

        String filetype = "";
        String datatype = "";
        String fileurl = "";
        // ZUtil.FileCheck returns the url given to the player and fills filetype and datatype by
        // reference.
        fileurl = ZUtil.FileCheck (filename, ref filetype, ref datatype);

        movieplayer.playOnAwake = false;
        movieplayer.url = fileurl;
        // Audio goes through this object's AudioSource: track 0 is enabled, one track is
        // controlled, and it is sent to that source.
        movieplayer.audioOutputMode = VideoAudioOutputMode.AudioSource;
        movieplayer.EnableAudioTrack (0, true);
        movieplayer.controlledAudioTrackCount = 1;
        movieplayer.SetTargetAudioSource (0, moviesource);
        // MaterialOverride draws into a Renderer's material, which AssignMovie sets.
        movieplayer.renderMode = VideoRenderMode.MaterialOverride;
    }


    /// <summary>
    /// An unknown moviename returns null and throws here; targetobject needs a Renderer whose
    /// material has a _MainTex property.
    /// </summary>
    public void AssignMovie(GameObject targetobject,string moviename){
        GameObject movieobject = GetGameobjectByName (moviename);
        movieobject.GetComponent<VideoPlayer>().targetMaterialRenderer = targetobject.GetComponent<Renderer>();
        movieobject.GetComponent<VideoPlayer>().targetMaterialProperty = "_MainTex";
    }
}
