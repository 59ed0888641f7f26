/*
 * Keeps a registry of up to 150 scene props in parallel arrays indexed 0..num-1, and builds props
 * from model files, images or movies. Models load through a coroutine that polls the loader each
 * frame while IsOpenmodel reports true. Image and movie plates are primitive planes reshaped by
 * resizemeshplane. Every prop built here is registered with type 1 and destroyed by DeleteAll,
 * while props passed to the one-argument AddProp are type 0 and survive it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Video;

public class ZPropDB : MonoBehaviour {

	string[] cname;
	ZProp[] prop;
	GameObject[] gameobject;
	int[] typeofprop;
	AudioSource[] audiovideo;
	/// <summary>
	/// Count of live entries; slots at or past it may still hold stale references.
	/// </summary>
	public int num;

	bool statOpenmodel;
	ZLoadModel zloadmodel;

	VideoPlayer videoPlayer;

	void Awake() {
		num = 0;
		cname = new string[150];
		prop = new ZProp[150];
		gameobject = new GameObject[150];
		audiovideo = new AudioSource[150];
		typeofprop = new int[150];
		statOpenmodel = false;

		// The loader component is added once per registry object.
		zloadmodel = transform.gameObject.AddComponent<ZLoadModel>();
	}

	public void clearStatus() {
		statOpenmodel = false;
	}

	public void initialize() {
		for(int i=0; i<num; i++) {
			prop[i].initialize ();
		}
	}

	public void DeleteAll() {
		int nn = num;
		for(int i=0; i<nn; i++) {
			// Only type 1 props, those created here, are destroyed; type 0 props added from
			// outside stay, moved down over the destroyed ones.
			if( typeofprop[i] == 1) {
				Destroy( gameobject[i] );
				num --;
			} else {
				// k is i minus the number destroyed so far. Example with types 1,0,1,0: i=0 is
				// destroyed, i=1 moves to slot 0, i=2 is destroyed, i=3 moves to slot 1, leaving
				// num at 2.
				int k = i - (nn - num);
				cname[k] = cname[i];
				prop[k] = prop[i];
				gameobject[k] = gameobject[i];
				typeofprop[k] = typeofprop[i];
			}
		}
	}

	public void reset() {
		DeleteAll();
	}

	/// <summary>
	/// Linear scan; with repeated names the earliest entry wins, and an unknown name gives null.
	/// </summary>
	public ZProp GetPropByName(string namein) {
		for(int i =0; i<num; i++) {
			if(cname[i] == namein) {
				return prop[i];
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

	public ZProp GetPropById(int id) {
		// There is no range check, so id must be in 0..num-1.
		return prop[id];
	}

	public int GetNumberOfProp() {
		return num;
	}

	//=======================================================================
	public void Openmodel(string name, string filename, string assetname) {
		// Set before StartCoroutine, so a load that fails before its first yield clears it; it
		// stays true until the coroutine finishes or fails, which polls IsOpenmodel.
		statOpenmodel = true;
		StartCoroutine(Openmodel_(name, filename, assetname));
	}
	
	public bool IsOpenmodel() {
		return statOpenmodel;
	}
	
	IEnumerator Openmodel_(string name, string filename, string assetname) {
		GameObject prefab = null;
		string filetype = "";
		string datatype = "";
		// FileCheck returns the resolved path and fills datatype, which tells the loader where to
		// read from.
		string datapath = ZUtil.FileCheck(filename, ref filetype, ref datatype);
		StartCoroutine(zloadmodel.LoadModel(datapath, datatype, assetname));
		// Polls once per frame until the loader hands back a prefab or reports a nonzero error,
		// which ends the load with nothing registered.
		while(prefab == null) {
			if(zloadmodel.getError() != 0) {
				statOpenmodel = false;
				yield break;
			}
			prefab = zloadmodel.GetGameobject();
			yield return null;
		}
		GameObject gameobj = Instantiate(prefab);
		gameobj.name = name;
		gameobj.tag = "tvmlprop";
		// Models without a ZProp get one so they can be moved like any other prop.
		if(gameobj.GetComponent<ZProp>() == null) {
			gameobj.AddComponent<ZProp>();
		}
		gameobj.GetComponent<ZProp>().reset();
		AddProp(gameobj, 1);
		statOpenmodel = false;
	}


	public void AddProp(GameObject gobj) {
		AddProp(gobj, 0);
	}
	public void AddProp(GameObject gobj, int type) {
		// Appends without a capacity or name check.
		cname[num] = gobj.name;
		gameobject[num] = gobj;
		prop[num] = gameobject[num].GetComponent<ZProp>();
		typeofprop[num] = type;
		num ++;
	}

	public void OpenImagePlate(string name, string filename, float hsize, float vsize, string aspect) {
		Texture2D tex2d = null;
		Texture2D tex1 = null;
		string filetype = "";
		string datatype = "";
		string datapath = ZUtil.FileCheck(filename, ref filetype, ref datatype);
		if(datatype == "Resource") {
			tex1 = Resources.Load<Texture2D>(datapath);
			if(tex1 == null) return;
		} else {
			// The download is waited on by spinning inside this call, blocking the frame for up to
			// 5 s of real time; a timeout or an error returns with no plate.
			WWW www = new WWW (datapath);

			float elapsedTime = Time.realtimeSinceStartup;
			while (!www.isDone) {
				if( Time.realtimeSinceStartup - elapsedTime > 5.0f ) { www.Dispose(); return; }
			}

			if( !string.IsNullOrEmpty (www.error) ) { www.Dispose(); return; }
			tex1 = www.texture;
			www.Dispose();
		}

		// The source is copied into an RGB24 texture with mipmaps, then compressed.
		tex2d = new Texture2D(tex1.width, tex1.height, TextureFormat.RGB24, true);
		tex2d.SetPixels(tex1.GetPixels());
		tex2d.Apply(true);
		tex2d.Compress(true);

		float srch = 0.0f;
		float srcv = 0.0f;
		// fit...keep aspect original
		if(aspect == "fit") {
			// fit keeps the image's proportions inside hsize by vsize. Example: a 16 by 9 box with
			// a square image gives 16/9 > 1, so the plate is 9 by 9; any other aspect stretches to
			// the box.
			if( (hsize/vsize) > ((float)tex1.width/(float)tex1.height) ) {
				srcv = vsize;
				srch = vsize * (float)tex1.width/(float)tex1.height;
			}else {
				srch = hsize;
				srcv = hsize * (float)tex1.height/(float)tex1.width;
			}
		} else {
			srch = hsize;
			srcv = vsize;
		}

		// An existing plate with this name is reused: only its size and texture change.
		GameObject gameobj = GetGameobjectByName(name);
		if(gameobj == null) {
			gameobj = GameObject.CreatePrimitive(PrimitiveType.Plane);
			gameobj.name = name;
			// Sizes are divided by 10 because the plane primitive spans 10 units; resizemeshplane
			// scales it back up.
			resizemeshplane(gameobj, srch/10.0f, srcv/10.0f);
			gameobj.transform.localRotation    = Quaternion.Euler(new Vector3(0, 0, 0));
			gameobj.transform.localPosition    = new Vector3(-90, 0, 0);
			gameobj.transform.localScale       = new Vector3(1.0f, 1.0f, 1.0f);
			Renderer r = gameobj.GetComponent<Renderer>();
			r.material = new Material(Shader.Find("Unlit/Texture"));
			r.material.mainTexture = tex2d;
			Destroy(gameobj.GetComponent<MeshCollider>());
			gameobj.GetComponent<Renderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			gameobj.gameObject.tag = "tvmlprop";
			// initialize captures the pose set above as the plate's reset pose.
			gameobj.AddComponent<ZProp>().initialize();
			AddProp(gameobj, 1);
		} else {
			resizemeshplane(gameobj, srch/10.0f, srcv/10.0f);
			gameobj.GetComponent<Renderer>().material.mainTexture = tex2d;
		}
		// A downloaded source texture has been copied and is freed; a Resource is left alone.
		if(datatype != "Resource") Destroy(tex1);
	}


	public void OpenMoviePlate(string name, string moviename, float hsize, float vsize, string aspect) {
		GameObject gameobj = GetGameobjectByName(name);
		if(gameobj == null) {
			gameobj = GameObject.CreatePrimitive(PrimitiveType.Plane);
			gameobj.name = name;
			resizemeshplane(gameobj, hsize/10.0f, vsize/10.0f);
			gameobj.transform.localRotation    = Quaternion.Euler(new Vector3(0, 0, 0));
			gameobj.transform.localPosition    = new Vector3(-90, 0, 0);
			gameobj.transform.localScale       = new Vector3(1.0f, 1.0f, 1.0f);
			Destroy(gameobj.GetComponent<MeshCollider>());
			gameobj.GetComponent<Renderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			gameobj.GetComponent<Renderer>().material.shader = Shader.Find ("Unlit/Texture");
			gameobj.gameObject.tag = "tvmlprop";
			gameobj.AddComponent<ZProp>().initialize();
			AddProp(gameobj, 1);
		} else {
			resizemeshplane(gameobj, hsize/10.0f, vsize/10.0f);
		}
		// Playback on the plate is handed to the engine's movie registry.
		ZTvmlengine.moviedb.AssignMovie(gameobj, moviename);
	}
	//beginning points to change...vertex
	int never = 0;
	/// <summary>
	/// Vertices of the first plane mesh seen, kept as the unscaled template for every later resize.
	/// </summary>
	Vector3[] verticesbase;
	void resizemeshplane(GameObject obj, float width, float height) {
		Mesh mesh = obj.GetComponent<MeshFilter>().mesh;
		Vector3[] vertices = new Vector3[mesh.vertices.Length];
		if( never == 0) {
			verticesbase = new Vector3[mesh.vertices.Length];
			Mesh m = obj.GetComponent<MeshFilter>().mesh;
			verticesbase = m.vertices;
			never = 1;
		}
		// Each template vertex is scaled and turned from the XZ plane into the XY plane: x is
		// scaled by width, y becomes -z times height, z takes y. Example: (5, 0, 5) with width 1.6
		// and height 0.9 becomes (8, -4.5, 0), so a size of 16 by 9 yields a 16 by 9 plate.
		for(int i=0; i<mesh.vertices.Length; i++) {
			Vector3 v;
			float x = verticesbase[i].z;
			float y = verticesbase[i].y;
			v.x = verticesbase[i].x*width;
			v.y = -x*height;
			v.z = y;
			vertices[i] = v;
		}
		mesh.vertices = vertices;
		// Bounds are recomputed so culling follows the new size.
		mesh.RecalculateBounds();
	}
}
