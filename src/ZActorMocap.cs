/*
 * Loads BVH motion-capture text into named motions and samples them over time for a humanoid.
 * Openmocap finds or creates a motion by name: makeMocapID reads only the Frames count to allocate
 * per-frame storage. Then addData parses the hierarchy into the shared bvhjoint table, maps joint
 * names onto humanoid node numbers and fills each frame's node positions and rotations.
 * getMotiondata reads a motion by its index in mocapdb and interpolates between the two frames
 * around a time offset. Every addData call overwrites bvhjoint.
 */
using System;
using System.Globalization;
using UnityEngine;
using System.Collections;

public class mocapDb {
	public String mocapname;
	public int m_NumberOfNode;
	public int m_FrameCount;
	public float m_FrameTime;
	/// <summary>
	/// One ManData per frame, allocated by makeMocapID from the file's Frames count; each frame's
	/// node array is indexed by humanoid node number.
	/// </summary>
	public ManData[] m_pData;
	/// <summary>Each node's channel codes in the file's order.</summary>
	public int[][] m_Channels = new int[23][];
}

public class ZActorMocap : MonoBehaviour {

	/// <summary>
	/// Holds mocapDb entries; a motion's id is its index here, and numMocap is the count getMocapID
	/// searches.
	/// </summary>
	public ArrayList mocapdb;
	private int numMocap;
	private float timer1;
	/// <summary>
	/// Per-joint parse table in the file's joint order, filled during the hierarchy pass of addData
	/// and read while parsing that same call's frame rows.
	/// </summary>
	private BvhJoint[] bvhjoint;

	// Awakeでは、最も重要なオブジェクトを初期化することが一般的
	void Awake(){

		initialize();
	}

	// Use this for initialization
	void Start () {
	}

	public void reset(){

		deleteAllMocap ();
	}

	// 開始前にセットしておく
	public void initialize(){

		mocapdb = new ArrayList ();
		numMocap = 0;

		// Each of the 50 slots gets room for six channel codes, the six kinds the CHANNELS parser
		// recognizes.
		bvhjoint = new BvhJoint[50];
		for(int j=0;j<bvhjoint.Length;j++){
			bvhjoint [j].channels = new int[6];
		}

	}

	//モーションを全部削除
	public void deleteAllMocap(){
		// Ids handed out earlier refer to nothing after this.
		mocapdb.Clear ();

		numMocap = 0;
	}

	//モーキャブデータのファイルを読み込む
	public int Openmocap(string motion,string filename){

		// An existing name is reused, so the file's frames are parsed again into that motion's
		// storage; a new name gets storage sized from this file.
		int id = getMocapID (motion);
		if (id == -1) {
			id = makeMocapID (motion,filename);
			if (id == -1) {
				return -1;
			}
		}

		// Returns addData's status, 0 or -1, not the id; callers look the id up with getMocapID.
		return addData (id,filename);
	}

	//モーキャブデータの名前から番号を見つける
	public int getMocapID(string tname){
		for (int i = 0; i < numMocap; i++) {

			// Exact, case-sensitive name match; the first match wins.
			if (((mocapDb)mocapdb [i]).mocapname == tname) {
				return i;
			}
		}
		return -1;
	}

	//モーキャブデータのフレーム数を返す
	public int getFrameCount(int id){
		return ((mocapDb)mocapdb[id]).m_FrameCount;
	}

	//ノードのチャンネルをファイルの順で返す
	public int[] getChannels(int id,int node){
		// Null for a humanoid node that no joint in the file was mapped to.
		return ((mocapDb)mocapdb[id]).m_Channels[node];
	}

	//モーキャブデータの時間をフレーム範囲で返す
	// 1フレームしかない場合などを考慮
	public float getTotaltime(int id,int from,int to){

		// Both ends are clamped into 0..FrameCount-1, and a negative to means the last frame.
		int kara;
		if (from < 0) {
			kara = 0;
		} else if (from >= ((mocapDb)mocapdb [id]).m_FrameCount - 1) {
			kara = ((mocapDb)mocapdb [id]).m_FrameCount - 1;
		} else {
			kara= from;
		}

		int made;
		if (to < 0) {
			made = ((mocapDb)mocapdb [id]).m_FrameCount - 1;
		} else if (to >= ((mocapDb)mocapdb [id]).m_FrameCount - 1) {
			made = ((mocapDb)mocapdb [id]).m_FrameCount - 1;
		} else {
			made = to;
		}

		// Frames are counted inclusively, with at least one. With FrameCount 100 and FrameTime
		// 0.04, from -5 and to 200 give frames 0..99, t 100 and 4.0 seconds. from 10 and to 10
		// give one frame and 0.04 seconds.
		int t;
		if (kara < made) {
			t = made - kara + 1;
		} else {
			t = 1;
		}

		return t * ((mocapDb)mocapdb [id]).m_FrameTime;
	}

	//モーキャブデータの空白を作る
	//モーキャブデータのファイル名をリソースで開く
	public int makeMocapID(string tname,string filename){

		mocapDb db;

		string path = Application.dataPath + "/Resources/" + filename;
		string data;

		string line;
		string[] word;

		int f=0;

		// A file under the project's Resources folder on disk is read directly. Otherwise the same
		// name is looked up as a TextAsset through Resources.Load, and a miss returns -1.
		if (System.IO.File.Exists (path)) {
			data = System.IO.File.ReadAllText (path);
		} else {
			TextAsset source = Resources.Load (filename) as TextAsset;
			if (source == null)
				return (-1);
			data = source.text;
		}

		word = data.Split ('\n');
		int NumberOfData=word.Length;

		for (int i = 0; i < NumberOfData; i++) {

			line = word [i];
			int pp;

			// Only the Frames count is read here; Substring(7) drops the seven characters of
			// "Frames:", so the label must start the line.
			if ((pp=line.IndexOf ("Frames:")) != -1) {
				line = line.Substring (7);
				line.Trim ();
				f= int.Parse( line);

				break;
			}
		}

		db = new mocapDb ();

		db.mocapname = tname;
		db.m_NumberOfNode = 0;
		db.m_FrameCount = 0;
		db.m_FrameTime = 0.0f;

		// If no Frames line is found, f stays 0 and the motion gets no frame storage.
		db.m_pData = new ManData[f];
		// One node slot per frame for each entry of the bvhjoint table.
		for (int i = 0; i < f; i++) {
			db.m_pData [i].node = new Node[bvhjoint.Length];
		}

		// The new motion's id is its list index, returned below.
		mocapdb.Add (db);

		int k = numMocap;
		numMocap++;

		return k;

		}

	//モーキャブデータのデータの追加
	//モーキャブデータのデータを追加する モーキャブデータのファイル名をリソースで開く
	//骨盤が5cmのところから開始する　１９６センチで３９．５
	public int addData(int id,string filename){

		string path = Application.dataPath + "/Resources/" + filename;

		string data;
		string line;
		string[] word;
		string[] token;

		int type = 0;

		float leglength = 39.54f;

		if (System.IO.File.Exists (path)) {
			data = System.IO.File.ReadAllText (path);
		} else {
			TextAsset source = Resources.Load (filename) as TextAsset;
			if (source == null)
				return (-1);
			data = source.text;
		}

		// Splitting on both \n and \r and dropping empties gives one entry per non-blank line for
		// either line-ending style.
		word = data.Split (new char[]{ '\n', '\r' }, System.StringSplitOptions.RemoveEmptyEntries);

		int NumberOfData=word.Length;

		int j = 0;
		int jj;

		int frame = 0;

		int numjoints=0;
		int inframedata=0;

		int regist_footSupporterL=0;

		float mx;
		float my;
		float mz;

		leglength = 0;

		// type tracks the section: 0 before HIERARCHY and 1 inside it. 2 is the MOTION line
		// itself, which runs the joint mapping once, and 3 is the motion data after it.
		for (int i = 0; i < NumberOfData; i++) {

			line = word [i];
			int pp;

			if ((pp = line.IndexOf ("HIERARCHY")) != -1) {
				type = 1;
			}

			if ((pp = line.IndexOf ("MOTION")) != -1) {
				type = 2;
			}

			if (type == 1) {
				//ＲＯＯＴ
				if ((pp = line.IndexOf ("ROOT")) != -1) {
					line = line.Substring (pp);
					line.Trim ();
					token = line.Split (new char[]{' ', '\t'}, System.StringSplitOptions.RemoveEmptyEntries);
					// j is the joint slot being filled; it advances only on a CHANNELS line, so a
					// joint's name, offset and channels land in one slot.
					bvhjoint [j].name = token [1].Trim ();
				} else if ((pp = line.IndexOf ("JOINT")) != -1) {
					line = line.Substring (pp);
					line.Trim ();
					token = line.Split (new char[]{' ', '\t'}, System.StringSplitOptions.RemoveEmptyEntries);
					bvhjoint [j].name = token [1].Trim ();
				} else if ((pp = line.IndexOf ("OFFSET")) != -1) {
					line = line.Substring (pp);
					line.Trim ();
					token = line.Split (new char[]{ ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
					// leglength sums the negated Y offsets of LeftHip, LeftKnee, LeftAnkle and the
					// next OFFSET line after LeftAnkle's. Offsets -3, -18, -17 and -1.5 give 39.5,
					// and every position value read later is divided by it.
					bvhjoint [j].offx = float.Parse (token [1], CultureInfo.InvariantCulture);
					bvhjoint [j].offy = float.Parse (token [2], CultureInfo.InvariantCulture);
					bvhjoint [j].offz = float.Parse (token [3], CultureInfo.InvariantCulture);

					//補正
					if (bvhjoint [j].name == "LeftHip") {
						leglength -= bvhjoint [j].offy;
					} else if (bvhjoint [j].name == "LeftKnee") {
						leglength -= bvhjoint [j].offy;
					} else if (bvhjoint [j].name == "LeftAnkle") {
						// The flag makes the following OFFSET line count toward the leg length
						// once, whichever joint or end it belongs to.
						regist_footSupporterL = 1;
						leglength -= bvhjoint [j].offy;
					} else if (regist_footSupporterL == 1) {
						regist_footSupporterL = 0;
						leglength -= bvhjoint [j].offy;
					}


				} else if ((pp = line.IndexOf ("CHANNELS")) != -1) {
					line = line.Substring (pp);
					line.Trim ();
					token = line.Split(new char[]{' ','\t'},StringSplitOptions.RemoveEmptyEntries);
					bvhjoint [j].numchannels = int.Parse (token [1]);
					// Codes 0-2 are X/Y/Z position and 3-5 are X/Y/Z rotation. They are stored in
					// the order the file lists them, which is also the column order of each frame
					// row.
					for (jj = 0; jj < bvhjoint [j].numchannels; jj++) {
						if (token [2 + jj] == "Xposition") {
							bvhjoint [j].channels [jj] = 0;
						} else if (token [2 + jj] == "Yposition") {
							bvhjoint [j].channels [jj] = 1;
						} else if (token [2 + jj] == "Zposition") {
							bvhjoint [j].channels [jj] = 2;
						} else if (token [2 + jj] == "Xrotation") {
							bvhjoint [j].channels [jj] = 3;
						} else if (token [2 + jj] == "Yrotation") {
							bvhjoint [j].channels [jj] = 4;
						} else if (token [2 + jj] == "Zrotation") {
							bvhjoint [j].channels [jj] = 5;
						}
					}
					j++;
				}
			} else if (type == 2) {

				// numjoints is the number of CHANNELS lines seen, that is, the joints that own
				// columns in the frame rows.
				numjoints = j;

				//人型のノード番号に合わせていく DB番号	
				for (j = 0; j < numjoints; j++) {
					// Joints not in the name list keep -1: their columns are still stepped over
					// while reading frames but not stored.
					bvhjoint [j].inode = -1;
					if (bvhjoint [j].name == "Hips") {
						bvhjoint [j].inode = 0;
					} else if (bvhjoint [j].name == "LeftHip") {
						bvhjoint [j].inode = 10;
					} else if (bvhjoint [j].name == "LeftKnee") {
						bvhjoint [j].inode = 11;
					} else if (bvhjoint [j].name == "LeftAnkle") {
						bvhjoint [j].inode = 12;
					} else if (bvhjoint [j].name == "RightHip") {
						bvhjoint [j].inode = 14;
					} else if (bvhjoint [j].name == "RightKnee") {
						bvhjoint [j].inode = 15;
					} else if (bvhjoint [j].name == "RightAnkle") {
						bvhjoint [j].inode = 16;
					} else if (bvhjoint [j].name == "Chest") {
						bvhjoint [j].inode = 1;
					} else if (bvhjoint [j].name == "LeftCollar") {
						bvhjoint [j].inode = 2;
					} else if (bvhjoint [j].name == "LeftShoulder") {
						bvhjoint [j].inode = 3;
					} else if (bvhjoint [j].name == "LeftElbow") {
						bvhjoint [j].inode = 4;
					} else if (bvhjoint [j].name == "LeftWrist") {
						bvhjoint [j].inode = 5;
					} else if (bvhjoint [j].name == "RightCollar") {
						bvhjoint [j].inode = 6;
					} else if (bvhjoint [j].name == "RightShoulder") {
						bvhjoint [j].inode = 7;
					} else if (bvhjoint [j].name == "RightElbow") {
						bvhjoint [j].inode = 8;
					} else if (bvhjoint [j].name == "RightWrist") {
						bvhjoint [j].inode = 9;
					} else if (bvhjoint [j].name == "Neck") {
						bvhjoint [j].inode = 18;
					} else if (bvhjoint [j].name == "Head") {
						bvhjoint [j].inode = 19;
					}
					// Each mapped node gets a copy of its joint's channel codes in m_Channels,
					// which getChannels returns.
					if (bvhjoint [j].inode != -1) {
						((mocapDb)mocapdb [id]).m_Channels [bvhjoint [j].inode] = new int[bvhjoint [j].numchannels];
						Array.Copy (bvhjoint [j].channels, ((mocapDb)mocapdb [id]).m_Channels [bvhjoint [j].inode], bvhjoint [j].numchannels);
					}
				}
				//キーフレーム位置変化　
				type = 3;

			} else if (type == 3) {

				// The m_FrameCount set here is what stops the row loop below, so the Frames line
				// must precede the Frame Time line.
				if (line.IndexOf ("Frames:") != -1) {
					line = line.Substring (7);
					line.Trim ();
					((mocapDb)mocapdb [id]).m_FrameCount = int.Parse (line);
				} else if (line.IndexOf ("Frame Time:") != -1) {
					line = line.Substring (11);
					line.Trim ();
					((mocapDb)mocapdb [id]).m_FrameTime = float.Parse (line, CultureInfo.InvariantCulture);

					// Each line after this one is one frame's row of numbers.
					inframedata = 1;
					frame = 0;

				} else if (inframedata == 1) {

					token = line.Split (new char[]{' ', '\t'}, System.StringSplitOptions.RemoveEmptyEntries);
					// j now indexes the row's tokens and advances once per channel of every joint,
					// mapped or not, so the columns stay aligned with the hierarchy order.
					j = 0;
					mx=0;
					my=0;
					mz=0;

					//モーション・ファイルの数字を取得
					for (int bvhNode = 0; bvhNode < numjoints; bvhNode++) {

						int mNode = bvhjoint [bvhNode].inode;

						//人型の関節
						//Ｍｏｔｉｏｎが持ってる関節数
						//Ｍｏｔｉｏｎが言う、１情報につき、何個の情報が１つの関節として書かれているか
						for (jj = 0; jj < bvhjoint [bvhNode].numchannels; jj++) {
							
							if (mNode != -1) {
								if (bvhjoint [bvhNode].channels [jj] == 0) {
									// Positions are divided by leglength, giving distances in leg
									// lengths; rotations are stored as read.
									mx = float.Parse (token [j], CultureInfo.InvariantCulture)/leglength;
									((mocapDb)mocapdb [id]).m_pData [frame].node [mNode].mx = mx;
								} else if (bvhjoint [bvhNode].channels [jj] == 1) {
									my = float.Parse (token [j], CultureInfo.InvariantCulture)/leglength;
									((mocapDb)mocapdb [id]).m_pData [frame].node [mNode].my = my;
								} else if (bvhjoint [bvhNode].channels [jj] == 2) {
									mz = float.Parse (token [j], CultureInfo.InvariantCulture)/leglength;
									((mocapDb)mocapdb [id]).m_pData [frame].node [mNode].mz = mz;
								} else if (bvhjoint [bvhNode].channels [jj] == 3) {
									((mocapDb)mocapdb [id]).m_pData [frame].node [mNode].rx = float.Parse (token [j], CultureInfo.InvariantCulture);
								} else if (bvhjoint [bvhNode].channels [jj] == 4) {
									((mocapDb)mocapdb [id]).m_pData [frame].node [mNode].ry = float.Parse (token [j], CultureInfo.InvariantCulture);
								} else if (bvhjoint [bvhNode].channels [jj] == 5) {
									((mocapDb)mocapdb [id]).m_pData [frame].node [mNode].rz = float.Parse (token [j], CultureInfo.InvariantCulture);
								}
							}
							j++;
						}
					}
					frame++;
					//キーフレーム位置終了
					if (frame == ((mocapDb)mocapdb [id]).m_FrameCount) {
						// Rows past the declared frame count are ignored.
						break;
					}
				}
			}
		}

		// Returns 0 once the text is consumed, also when fewer rows than declared were present.
		return 0;

	}

	//モーション・データの取得　補間
	//ＩＤ番号
	//戻り　1=途中
	//		0=終了
	//mdatはコピーする
	//fromはモーション開始位置　toはモーション終了位置
	//ydiff はy軸の差を残すか　らったんトレース
	public int getMotiondata(int id,ref ManData mdat,float t,int from,int to,bool ydiff){

		int k,kk,kkk;
		float ff,f0,f1;
		ManData d0;
		ManData d1;
		mocapDb db;

		db = (mocapDb)mocapdb [id];

		// t is the time since the motion started, ff is that time in frames, and k is the earlier
		// of the two source frames. With FrameTime 0.04, t 0.1 and from 10, ff is 2.5 and k is 12.
		ff = t / db.m_FrameTime;

		k = (int)ff + from;
		kkk = to;

		//スタート位置
		float ox=db.m_pData [from].node[0].mx;
		float oy=db.m_pData [from].node[0].my;
		float oz=db.m_pData [from].node[0].mz;
		
		//キーフレームの終わり
		if (k < (kkk - 1)) {
			kk = k + 1;
		} else {

			k = kkk - 1;

			mdat.node [0].mx = db.m_pData [k].node[0].mx - ox;
			mdat.node [0].my = db.m_pData [k].node[0].my - (ydiff ? oy : 0);
			mdat.node [0].mz = db.m_pData [k].node[0].mz - oz;
			mdat.node [0].rx = db.m_pData [k].node[0].rx;
			mdat.node [0].ry = db.m_pData [k].node[0].ry;
			mdat.node [0].rz = db.m_pData [k].node[0].rz;
			
			// Nodes 1-22 take rotation only; the root's position and rotation were set above.
			for (int i = 1; i < 23; i++) {
				mdat.node [i].rx = db.m_pData [k].node[i].rx;
				mdat.node [i].ry = db.m_pData [k].node[i].ry;
				mdat.node [i].rz = db.m_pData [k].node[i].rz;
			}
			
			return 0;
		}

		//キーフレームの途中（広い領域で補間している）

		f0 = ff + from - k;
		// f0 is the fraction past frame k and weights frame kk. In the example, f0 is 0.5 and
		// frames 12 and 13 are blended equally.
		f1 = 1.0f - f0;

		mdat.node [0].mx = f1 * db.m_pData [k].node[0].mx + f0 * db.m_pData [kk].node[0].mx - ox;
		//yの高さを残す場合
		if (!ydiff) {
			mdat.node [0].my = f1 * db.m_pData [k].node[0].my + f0 * db.m_pData [kk].node[0].my;
		} else {
			mdat.node [0].my = f1 * db.m_pData [k].node[0].my + f0 * db.m_pData [kk].node[0].my - oy;
		}
		//z補正
		mdat.node [0].mz = f1 * db.m_pData [k].node[0].mz + f0 * db.m_pData [kk].node[0].mz - oz;

		// All 23 nodes, root included, get their rotation here.
		for (int i = 0; i < 23; i++) {

			d0 = db.m_pData [k];
			d1 = db.m_pData [kk];

			float dif_x = d0.node[i].rx - d1.node[i].rx;
			float dif_y = d0.node[i].ry - d1.node[i].ry;
			float dif_z= d0.node[i].rz - d1.node[i].rz;

			// When any axis differs by more than 179 degrees, frame k is held unchanged, since
			// blending 170 and -170 would give 0 instead of a value near 180.
			if (Mathf.Abs (dif_x) > 179.0f || Mathf.Abs (dif_y) > 179.0f || Mathf.Abs (dif_z) > 179.0f) {
				mdat.node [i].rx = d0.node[i].rx;
				mdat.node [i].ry = d0.node[i].ry;
				mdat.node [i].rz = d0.node[i].rz;
			} else {
				mdat.node [i].rx = f1 * d0.node[i].rx	+ f0 * d1.node[i].rx;
				mdat.node [i].ry = f1 * d0.node[i].ry	+ f0 * d1.node[i].ry;
				mdat.node [i].rz = f1 * d0.node[i].rz	+ f0 * d1.node[i].rz;
			}
		}
		
		// 1 means the motion is still in progress.
		return 1;
	}

	// Update is called once per frame
	void Update () {
	}

}
