/*
 * Loads a GameObject as a coroutine, either from Resources or from an asset bundle, leaving the
 * result for GetGameobject and a failure flag for getError. Callers have to wait for the coroutine
 * to finish before reading either, because the bundle path yields across several frames.
 */
using UnityEngine;
using System.Collections;

public class ZLoadModel : MonoBehaviour {
    GameObject gobj;
    int loadmodelerror=0;

    void Awake () {
        loadmodelerror = 0;
	}

    public GameObject GetGameobject(){
        return gobj;
    }

    public IEnumerator LoadModel(string datapath, string datatype, string assetname){
        gobj = null;
        loadmodelerror = 0;
        if (datatype == "Resource") {
            gobj = (GameObject)Resources.Load (datapath);
            if (gobj == null)
            {
                Debug.Log ("model not found on Resources");
            }
        } else if (datatype == "Assetbundle") {
            while (!Caching.ready){
                yield return null;
            }
            // LoadFromCacheOrDownload with version 1 caches the bundle, so a later load of the
            // same path with version 1 reads it from the cache.
            WWW www = WWW.LoadFromCacheOrDownload (datapath, 1);
            yield return www;
            if (www.error != null) {
                Debug.Log(www.error);
            } else {
                AssetBundle bundle = www.assetBundle;
                if (bundle == null)
                {
                    Debug.Log ("bundle is null");
                }
                else
                {
                    if (!string.IsNullOrEmpty(assetname))
                    {
                        AssetBundleRequest request = bundle.LoadAssetAsync(assetname, typeof(GameObject));
                        yield return request;
                        gobj = request.asset as GameObject;
                        if (gobj == null)
                        {
                            Debug.Log ("asset not found in the assetbundle");
                        }
                    }
                    else
                    {
                        Debug.Log ("No assetname specified");
                    }
                    // Unload(false) frees the bundle but keeps assets already loaded from it, so
                    // gobj stays usable.
                    bundle.Unload (false);
                }
            }
            www.Dispose ();
        }
        // A datatype other than Resource or Assetbundle also reaches this point with gobj null,
        // which sets the error to 1.
        if (gobj == null)
        {
            loadmodelerror = 1;
        }
        yield return null;
    }

    public int getError(){
        return loadmodelerror;
    }
}
