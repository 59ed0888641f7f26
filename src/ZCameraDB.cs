/*
 * Keeps up to 50 cameras in parallel fixed-size arrays indexed by a running count, and switches
 * which one has its Camera and AudioListener enabled. Cameras arrive two ways: AddCamera registers
 * an existing scene object under any type value, while create builds a new disabled camera and
 * registers it as type 1, which DeleteAll later destroys. AssignFirstCamera has to run after the
 * scene cameras are added and before DeleteAll, because it sets the camera that DeleteAll falls
 * back to. The camera array and the current index are static, so the static getActiveCamera can
 * reach them without a reference.
 */
using UnityEngine;
using UnityEngine.Video;

public class ZCameraDB : MonoBehaviour {
    string[] xname;
    static ZCamera[] xcamera;
    GameObject[] gameobject;
    int[] typeofcamera;

    public int num;
    static int idCurrentcamera;

    float winx;
    float winy;
    float winwidth;
    float winheight;

    GameObject firstcamera;
    int firstcameraid;

    /// <summary>
    /// The arrays never grow, so a 51st AddCamera or create throws IndexOutOfRangeException. The
    /// viewport starts as the full screen, (0,0,1,1) in fractions.
    /// </summary>
    void Awake () {
        num = 0;
        idCurrentcamera = 0;
        xname = new string[50];
        xcamera = new ZCamera[50];
        gameobject = new GameObject[50];
        typeofcamera = new int[50];
        winx=0;
        winy=0 ;
        winwidth=1;
        winheight=1;
	}

    public void initialize() {
        for(int i=0;i<num;i++){
            xcamera[i].initialize ();
        }
    }

    /// <summary>
    /// Turns the current camera off and restores the first camera as active before destroying, so
    /// the scene ends up with exactly one enabled camera and listener.
    /// </summary>
    public void DeleteAll(){
        xcamera [idCurrentcamera].GetComponent<Camera> ().enabled = false;
        xcamera [idCurrentcamera].GetComponent<AudioListener> ().enabled = false;
        firstcamera.GetComponent<Camera> ().enabled = true;
        firstcamera.GetComponent<AudioListener> ().enabled = true;
        idCurrentcamera = firstcameraid;
        // Loop bound is copied because num shrinks inside the loop. Only type 1 (created by
        // script) cameras are destroyed; the bound ones move down over them.
        int n = num;
        for (int i = 0; i < n; i++) {
            if (typeofcamera [i] == 1) {
                Destroy (gameobject [i]);
                num--;
            } else {
                // k is i minus the number destroyed so far. With types [1,0,1,0], index 1 moves to
                // 0 and index 3 moves to 1, leaving num at 2.
                int k = i - (n - num);
                xname [k] = xname [i];
                xcamera [k] = xcamera [i];
                gameobject [k] = gameobject [i];
                typeofcamera [k] = typeofcamera [i];
            }
        }
    }

    public void reset() {
        DeleteAll ();
    }

    /// <summary>
    /// The rect is stored so that cameras added later get it in AddCamera, then applied to each
    /// registered camera. Values are viewport fractions, so (0,0,0.5,1) is the left half of the
    /// screen.
    /// </summary>
    public void setViewPortRect(float x,float y,float width,float height){
        winx = x;
        winy = y;
        winwidth = width;
        winheight = height;
        for(int i=0;i<num;i++){
            gameobject [i].GetComponent<Camera> ().rect = new Rect (winx, winy, winwidth, winheight);
        }
    }

    /// <summary>
    /// Linear search by name; with duplicate names the lowest index wins, and the other lookups
    /// below behave the same way.
    /// </summary>
    public ZCamera getCameraByName(string namein){
        for (int i = 0; i < num; i++) {
            if (xname [i] == namein)
                return xcamera [i];
        }
        return null;
    }

    public int getCameraIdByName(string namein){
        for (int i = 0; i < num; i++) {
            if (xname [i] == namein)
                return i;
        }
        // -1 is the not-found value that switchCamera checks for.
        return -1;
    }

    public GameObject getGameobjectByName(string namein){
        for (int i = 0; i < num; i++) {
            if (xname [i] == namein)
                return gameobject[i];
        }
        return null;
    }

    public ZCamera getCameraById(int id){
        return xcamera [id];
    }


    /// <summary>
    /// Camera and listener start disabled so the new camera stays inactive until switchCamera
    /// selects it.
    /// </summary>
    public ZCamera create(string name){
        GameObject gobj;
        gobj = new GameObject (name);
        gobj.tag = "tvmlcamera";
        gobj.AddComponent<Camera> ();
        gobj.AddComponent<ZCamera> ();
        gobj.AddComponent<AudioListener> ();
        gobj.AddComponent<GUILayer> ();
        gobj.GetComponent<Camera> ().enabled = false;
        gobj.GetComponent<AudioListener> ().enabled = false;
        return AddCamera (gobj, 1);
    }

    /// <summary>
    /// type is kept for DeleteAll: 1 marks an object to destroy and any other value keeps it. gobj
    /// must already carry Camera and ZCamera components.
    /// </summary>
    public ZCamera AddCamera(GameObject gobj,int type){
        xname[num] = gobj.name;
        gameobject[num] = gobj;
        gameobject [num].GetComponent<Camera> ().rect = new Rect(winx,winy,winwidth,winheight);
        xcamera[num] = gameobject[num].GetComponent<ZCamera>();
        typeofcamera [num] = type;
        num +=1;
        return xcamera [num-1];
    }

    /// <summary>
    /// Takes the first registered camera that is enabled, or index 0 if none is, then disables
    /// every camera and listener and enables only that one.
    /// </summary>
    public void AssignFirstCamera(){
        for(int i=0;i<num;i++){
            if(gameobject[i].GetComponent<Camera>().enabled == true){
                firstcamera = gameobject [i];
                firstcameraid = i;
                break;
            }
        }
        if (firstcamera == null) {
            firstcamera = gameobject [0];
            firstcameraid = 0;
        }

        for(int i=0;i<num;i++){
            gameobject [i].GetComponent<Camera>().enabled = false;
            gameobject [i].GetComponent<AudioListener>().enabled = false;
        }
        firstcamera.GetComponent<Camera>().enabled = true;
        firstcamera.GetComponent<AudioListener>().enabled = true;
        idCurrentcamera = firstcameraid;
    }

    /// <summary>
    /// Unknown names and the camera that is already current are ignored; otherwise the new camera
    /// is enabled before the old one is disabled.
    /// </summary>
    public void switchCamera(string cam){
        int newcamid = getCameraIdByName (cam);
        if (newcamid == -1)
            return;
        if (newcamid == idCurrentcamera)
            return;
        ZCamera newcam = getCameraById (newcamid);
        Component oldcam = xcamera [idCurrentcamera];
        newcam.GetComponent<Camera> ().enabled = true;
        oldcam.GetComponent<Camera> ().enabled = false;
        newcam.GetComponent<AudioListener> ().enabled = true;
        oldcam.GetComponent<AudioListener> ().enabled = false;
        idCurrentcamera = newcamid;
    }

    public GameObject GetCurrentCameraByName (){
        return gameobject [idCurrentcamera];
    }

    public static ZCamera getActiveCamera() {
        return xcamera [idCurrentcamera];
    }

    public CamData getActiveCameraData() {
        return xcamera [idCurrentcamera].camdata;
    }

    /// <summary>
    /// Writes camdataExternal rather than camdata, so getActiveCameraData does not read back the
    /// value set here.
    /// </summary>
    public void setActiveCameraData(CamData cam) {
        xcamera [idCurrentcamera].camdataExternal = cam;
    }

    /// <summary>
    /// An unknown name makes getCameraByName return null, and this call then throws
    /// NullReferenceException.
    /// </summary>
    public void disableCamera (string name) {
        getCameraByName (name).disable (true);
    }

    public void enableCamera (string name) {
        getCameraByName (name).disable (false);
    }
}
