/*
 * Holds per-model tuning for a character as public fields: initial-pose joint angles, sitting and
 * standing hip heights, leg segment lengths, walking stride and lift, lip-sync gains and limits,
 * and the bone names a skeleton is expected to use. Unity serializes these fields, so values set
 * on the component in the Inspector or in a prefab replace the defaults written here.
 */
using UnityEngine;
using UnityEngine.UI;

public class Modelinfo : MonoBehaviour
{
	/// <summary>
	/// These angles and the walk value have no initializer, so they start at 0 unless set on the
	/// component.
	/// </summary>
	public float walk_updown;
	public float initpose_l_shoulder_rotx;
	public float initpose_r_shoulder_rotx;
	public float initpose_l_shoulder_roty;
	public float initpose_r_shoulder_roty;
	public float initpose_l_shoulder_rotz;
	public float initpose_r_shoulder_rotz;
	public float initpose_l_wrist_roty;
	public float initpose_r_wrist_roty;

	[SerializeField] public float sit_hiplevel=0.082f;
	public float sit_hipposition=-0.072f;
	public float initpose_hiplevel=0.208f;
	public float walk_waistlevel=0.19f;
	public float length_foot=0.056f;
	public float length_legUpper=0.072f;
	public float length_legLower=0.082f;
	public float walk_stride=0.2f;
	public float walk_raise=0.0405f;
	public float lipsync_jaw=-0.1f;
	public float lipsync_head=-30;
	public float lipsync_jaw_limit=-1.0f;
	public float lipsync_head_limit=90;
	public float openmouth_degree=0.6f;
	/// <summary>
	/// The elbows start at -70 on both sides, while the shoulder and wrist angles above start at 0.
	/// </summary>
	public float initpose_l_elbow_rotx=-70;
	public float initpose_r_elbow_rotx=-70;

	public bool lipsync_jaw_move=true;
	public bool t_pose=true;

	//ボーン名称

	public string bonename_hip="hip";
	/// <summary>
	/// Each string is the name a bone is expected to have; the defaults follow one naming scheme
	/// and must be edited for a model whose bones are named differently.
	/// </summary>
	public string bonename_head="Head";
	public string bonename_jaw="Jaw";
	public string bonename_neck="Neck";
	public string bonename_chest="Spine";
	public string bonename_lcollar="LeftShoulder";
	public string bonename_lshoulder="LeftArm";
	public string bonename_lelbow="LeftForeArm";
	public string bonename_lwrist="LeftHand";
	public string bonename_rcollar="RightShoulder";
	public string bonename_rshoulder="RightArm";
	public string bonename_relbow="RightForeArm";
	public string bonename_rwrist="RightHand";
	public string bonename_lhip="LeftUpLeg";
	public string bonename_lknee="LeftLeg";
	public string bonename_lankle="LeftFoot";
	public string bonename_rhip="RightUpLeg";
	public string bonename_rknee="RightLeg";
	public string bonename_rankle="RightFoot";
	public string bonename_leye="LeftEye";
	public string bonename_reye="RightEye";

	/// <summary>
	/// Facial bones for lips, eyelids and brows are named separately from the body bones above.
	/// </summary>
	public string bonename_LeftLipCorner="LeftLipCorner";
	public string bonename_LeftLipLower="LeftLipLower";
	public string bonename_LeftLipUpper="LeftLipUpper";
	public string bonename_RightLipCorner="RightLipCorner";
	public string bonename_RightLipLower="RightLipLower";
	public string bonename_RightLipUpper="RightLipUpper";
	public string bonename_LeftEyelidLower="LeftEyelidLower";
	public string bonename_LeftEyelidUpper="LeftEyelidUpper";
	public string bonename_RightEyelidLower="RightEyelidLower";
	public string bonename_RightEyelidUpper="RightEyelidUpper";
	public string bonename_LeftInnerBrow="LeftInnerBrow";
	public string bonename_LeftIOuterBrow="LeftIOuterBrow";
	public string bonename_RightInnerBrow="RightInnerBrow";
	public string bonename_RightIOuterBrow="RightIOuterBrow";

}
