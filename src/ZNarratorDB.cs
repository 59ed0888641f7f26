/*
 * Registers up to 50 narrators from existing GameObjects and finds them by name or by index.
 * initialize passes initialize on to each registered narrator.
 */
using System;
using UnityEngine;

public class ZNarratorDB : MonoBehaviour {
    public int num;

    String[] cname;
    ZNarrator[] narrator;
    GameObject[] gameobject;

    void Awake () {
        num = 0;
        cname = new String[50];
        narrator= new ZNarrator[50];
        gameobject = new GameObject[50];
    }
	
	public void initialize(){
		for (int i = 0; i < num; i++) {
			narrator [i].initialize ();
		}
	}

    /// <summary>
    /// Only the count is zeroed; the narrator objects stay in the scene, and later AddNarrator
    /// calls overwrite their slots.
    /// </summary>
    public void reset() {
        num = 0;
    }

    public ZNarrator GetNarratorByName(String namein){
        for (int i = 0; i < num; i++) {
            if (cname [i] == namein)
                return narrator [i];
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

    public ZNarrator getNarratorById(int id){
        return narrator [id];
    }

    /// <summary>
    /// gobj must carry a ZNarrator component; a 51st call throws IndexOutOfRangeException.
    /// </summary>
    public ZNarrator AddNarrator(GameObject gobj){
        cname [num] = gobj.name;
        gameobject [num] = gobj;
        narrator[num] = gameobject[num].GetComponent<ZNarrator> ();
        num +=1;
        return narrator [num - 1];
    }
}
