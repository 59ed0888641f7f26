/*
 * Keeps a registry of up to 50 named sound objects, each a new GameObject carrying an AudioSource
 * and a ZSound. Each clip is loaded from Resources or downloaded. Entries are indexed 0..num-1 and
 * looked up by name, with the first match winning.
 */
using UnityEngine;

public class ZSoundDB : MonoBehaviour {

	string[] cname;
	ZSound[] xsound;
	GameObject[] gameobject;
	public int num;

	void Awake() {
		cname = new string[50];
		xsound = new ZSound[50];
		gameobject = new GameObject[50];
	}

	void Start () {
		num = 0;
	}

	/// <summary>
	/// Objects are destroyed but num is left as is; reset also sets it back to zero.
	/// </summary>
	public void DeleteAll() {
		for(int i=0; i<num; i++) {
			Destroy(gameobject[i]);
		}
	}

	public void reset() {
		DeleteAll();
		num = 0;
	}
	
	public ZSound GetSoundByName(string namein) {
		for(int i =0; i<num; i++) {
			if(cname[i] == namein) {
				return xsound[i];
			}
		}
		return null;
	}
	public GameObject GetGameobjectByName(string namein) {
		for(int i =0; i<num; i++) {
			if(cname[i] == namein) {
				return gameobject[i];
			}
		}
		return null;
	}

	int GetIdByName(string namein) {
		for(int i =0; i<num; i++) {
			if(cname[i] == namein) {
				return i;
			}
		}
		return -1;
	}

	public ZSound getSoundById(int id) {
		return xsound[id];
	}


	// name is object name, using find use that when needed.
	public void AddSound(string namein, string filename) {
		// A known name reuses its slot and object; a new name takes slot num.
		int soundid = GetIdByName(namein);
		if(soundid == -1) {
			gameobject[num] = new GameObject(namein);
			soundid = num++;
		}
		cname[soundid] = namein;
		gameobject[soundid].AddComponent<AudioSource>();
		xsound[soundid] = gameobject[soundid].AddComponent<ZSound>();

		string filetype = "";
		string datatype = "";
		string datapath = ZUtil.FileCheck(filename, ref filetype, ref datatype);
		if(datatype == "Resource") {
			AudioClip audioclip = Resources.Load<AudioClip>(datapath);
			// A missing resource leaves the entry registered with no clip.
			if(audioclip == null) {
				return;
			} else {
				gameobject[soundid].GetComponent<AudioSource>().clip = audioclip;
			}
		} else {
		 	WWW www = new WWW (datapath);

			float elapsedTime = Time.realtimeSinceStartup;
			// Blocks the frame while downloading, for up to 5 s of real time; a timeout or an
			// error leaves the entry without a clip.
			while (!www.isDone) {
				if( Time.realtimeSinceStartup - elapsedTime > 5.0f ) { www.Dispose(); return; }
			}

			if( !string.IsNullOrEmpty (www.error) ) { www.Dispose(); return; }
			gameobject[soundid].GetComponent<AudioSource>().clip = www.GetAudioClip();
			www.Dispose();
		}
	}
}
