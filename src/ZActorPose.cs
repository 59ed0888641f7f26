using System;
using UnityEngine;

public class poseDb{
	public String posename;
	public int numberofnode;
	/// <summary>
	/// Total count of time steps for the motion.
	/// </summary>
	public int numberofframe;		//モーションの時間　Timeの総数
	/// <summary>
	/// Time left, in seconds.
	/// </summary>
	public float frametime;			//のこされた時間　秒

	/// <summary>
	/// This data is used when the count is zero.
	/// </summary>
	public ManData posedatamem;		//ゼロのときは、この情報
	//posedata,movecoeffの最後が、最終形態
	public ManData posedata;
	public moveCoeff[] movecoeff;

	public int[] flag;

	public int[] frx;
	public int[] fry;
	public int[] frz;
	public int[] fmx;
	public int[] fmy;
	public int[] fmz;

	public bool[] frelative;

}


public class sequenceposeDb{
	public string sequenceposename;
	public int numberofdata;

	public int[] poseid;
	public float[] speed;
	public string[] type;
}

/// <summary>
/// The component that holds one actor's poses and sequences of poses, found by name.
/// </summary>
public class ZActorPose : MonoBehaviour {
	public System.Collections.Generic.List<poseDb> posedb = new System.Collections.Generic.List<poseDb>();
	public System.Collections.Generic.List<sequenceposeDb> sequenceposedb = new System.Collections.Generic.List<sequenceposeDb>();

	/// <summary>The pose's index, or -1.</summary>
	public int GetPoseID(string name){
		return posedb.FindIndex(p => p.posename == name);
	}

	/// <summary>The sequence's index, or -1.</summary>
	public int GetSequenceposeID(string name){
		return sequenceposedb.FindIndex(s => s.sequenceposename == name);
	}
}
