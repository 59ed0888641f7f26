/*
 * Tracks lights by name in two lists: lights bound from the scene, which reset turns back on, and
 * lights created by AddLight, which reset destroys. GetLightByName searches bound lights first, so
 * a bound name hides a created light with the same name.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZLightDB : MonoBehaviour {
	public struct LightDB {
		public string name;
		public ZLight zlight;
		public GameObject gobj;
	}

    List<LightDB> lightdb;
    List<LightDB> lightdblate;
    public int num;

    void Awake () {
        lightdb = new List<LightDB>();
        lightdblate = new List<LightDB>();
        num = 0;
    }

    public void initialize(){
        num = 0;
    }

    public void reset(){
        for (int i = 0; i < lightdb.Count; i++) {
			lightdb [i].gobj.GetComponent<Light> ().enabled = true;
        }
        for (int i = 0; i < lightdblate.Count; i++) {
            Destroy(lightdblate[i].gobj);
        }
        lightdblate.Clear ();
    }

    public ZLight GetLightByName(string name) {
        for (int i = 0; i < lightdb.Count; i++) {
			if(lightdb[i].name==name)
				return lightdb[i].zlight;
        }
        for (int i = 0; i < lightdblate.Count; i++) {
            if (lightdblate[i].name == name)
                return lightdblate[i].zlight;
        }
        return null;
    }

    /// <summary>
    /// Nothing is returned; callers fetch the ZLight through GetLightByName.
    /// </summary>
    public void AddLight(string name){
        LightDB ldb = new LightDB ();
        ldb.name = name;
        ldb.gobj = new GameObject (name);
        ldb.gobj.AddComponent<Light> ();
        ldb.zlight = ldb.gobj.AddComponent<ZLight> ();
        lightdblate.Add ( ldb );
				
    }

    /// <summary>
    /// gobj should carry a ZLight, otherwise zlight is stored as null.
    /// </summary>
    public void BindLight(GameObject gobj){
        LightDB ldb = new LightDB ();
        ldb.name = gobj.name;
        ldb.gobj = gobj;
        ldb.zlight = gobj.GetComponent<ZLight> ();
        lightdb.Add ( ldb );
    }

}
