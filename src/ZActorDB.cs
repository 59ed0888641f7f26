/*
 * Keeps a registry of up to 50 actors in parallel arrays of name, ZActor component, GameObject and
 * type code, indexed by registration order. AddActor adds any missing AudioSource, ZActor, ZTts,
 * ZActorPose and Modelinfo components, then registers and initializes the ZActor. Openmodel loads
 * a model in a coroutine through a ZLoadModel component, polling it each frame until it yields a
 * prefab or an error. It then instantiates the prefab and registers it as type 1. DeleteAll
 * destroys and removes only type 1 entries.
 */
using UnityEngine;
using System.Collections;
using System.Diagnostics;

public class ZActorDB : MonoBehaviour {

	/// <summary>
	/// Parallel arrays: index i in all four describes one actor, and only the first num entries are
	/// in use.
	/// </summary>
	private string[] cname;
	private ZActor[]	actor;
	private GameObject[] gameobject;
	private int[] typeofactor;
	public int num;

	private ZLoadModel zloadmodel;
	private Stopwatch sw;

	private bool statOpenmodel;

	// Awakeでは、最も重要なオブジェクトを初期化することが一般的
	void Awake(){

		num = 0;
		cname = new string[50];
		actor = new ZActor[50];
		gameobject = new GameObject[50];
		typeofactor = new int[50];

		// Openmodel drives this loader, so it must exist before any model load starts.
		zloadmodel = this.transform.gameObject.AddComponent<ZLoadModel> ();
		sw = new Stopwatch ();

		statOpenmodel = false;
	}

	public void clearStatus(){
		statOpenmodel = false;
	}

	public void DeleteAll(){
	
		// Walks from the end down; the entries above a destroyed type 1 model move down one place.
		for (int i = num; i > 0; i--) {
			if (typeofactor [i-1] == 1) {
				Destroy (gameobject [i-1]);
				for (int k = i; k < num; k++) {
					cname [k-1] = cname [k];
					actor [k-1] = actor [k];
					gameobject [k-1] = gameobject [k];
					typeofactor [k-1] = typeofactor [k];
				}
				num--;
			}
		}

	}

	public void reset(){
		DeleteAll ();
	}

	//名前よりＺＡｃｔｏｒを取得
	public ZActor GetActorByName(string namein){
		for (int i = 0; i < num; i++) {
			// The first registered match wins; null when no name matches.
			if (cname [i] == namein) {
				return actor[i];
			}
		}
		return null;
	}

	public GameObject GetGameobjectByName(string namein){
		for (int i = 0; i < num; i++) {
			if (cname [i] == namein) {
				return gameobject[i];
			}
		}
		return null;
	}


	//ＩＤよりＺＡｃｔｏｒを取得
	public ZActor getActorById(int id){
		// Not checked against num; ids are registration positions and shift down when DeleteAll
		// removes an earlier type 1 entry.
		return actor [id];
	}


	public int GetNumberOfActor(){
		return num;
	}

	//人型の３Ｄモデルを開いて、ＤＢに登録する
	public void Openmodel(string name,string filename,string assetname){

		// Set before the coroutine starts so IsOpenmodel reports true from this call until the
		// load finishes or fails.
		statOpenmodel = true;

		StartCoroutine (Openmodel_(name,filename,assetname));
	}

	public bool IsOpenmodel(){
		return statOpenmodel;
	}

	IEnumerator Openmodel_(string name,string filename,string assetname){

		GameObject prefab= null;

		string filetype="";
		string datatype="";

		// FileCheck sorts filename into its file type and data type and returns the location
		// handed to the loader.
		string datapath = ZUtil.FileCheck (filename, ref filetype, ref datatype);

		StartCoroutine (zloadmodel.LoadModel (datapath,datatype,assetname));

		while (prefab == null) {
			
			if (zloadmodel.getError () != 0) {
				statOpenmodel = false;
				yield break;
			}
			
			prefab = zloadmodel.GetGameobject ();
			yield return null;
		}

		GameObject ga = Instantiate (prefab);

		// AddActor records gobj.name, so this rename is what makes the model findable by name.
		ga.name = name;
		AddActor (ga, 1);

		ga.GetComponent<ZActor> ().reset ();
		statOpenmodel = false;
	}

	//指定されたオブジェクトを登録する
	public void AddActor(GameObject gobj,int type){

		if (gobj.GetComponent<AudioSource> () == null) {
			gobj.AddComponent<AudioSource> ();
		}

		if( gobj.GetComponent<ZActor>()==null){
			gobj.AddComponent<ZActor> ();
		}

		if( gobj.GetComponent<ZTts>()==null){
			gobj.AddComponent<ZTts> ();
		}

		if( gobj.GetComponent<ZActorPose>()==null){
			gobj.AddComponent<ZActorPose> ();
		}

		if( gobj.GetComponent<Modelinfo>()==null){
			gobj.AddComponent<Modelinfo> ();
		}

		// The new entry goes at index num, so at most 50 actors fit.
		cname [num] = gobj.name;
		gameobject [num] = gobj;
		actor [num] = gameobject [num].GetComponent<ZActor> ();
		typeofactor [num] = type;

		actor [num].initialize ();

		num++;
	}

}
