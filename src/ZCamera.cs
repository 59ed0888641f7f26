/*
 * Drives a Unity camera's local position, Euler rotation and field of view from a CamData pose,
 * moving that pose toward targets set by Move with one of three profiles stepped once per frame.
 * Update measures the frame as vrate, lets Move_ call the step method for the active profile, then
 * copies camdata onto the transform and Camera unless flagdisable is set. Each init method sets
 * the shared status flag true and each step method clears it on arrival; Move_ copies that flag
 * into cammove.move.status, which IsMove reports. initialize records the starting pose and,
 * through reset, creates the cammove and camdata objects the other methods read. When
 * flagrelativeoffset is set, poses given to Position and Move are first carried through a stored
 * rigid offset.
 */
using UnityEngine;
using System;

public class ZCamera : MonoBehaviour {

	/// <summary>
	/// Holds the pending move: target pose, speed, profile type and the running flag that Move_
	/// checks each frame.
	/// </summary>
	public CamMove cammove;
	/// <summary>
	/// The pose being shown; every step method moves it and setcamdata2unitynode copies it to the
	/// transform each frame.
	/// </summary>
	public CamData camdata;
	public CamData camdataExternal;

	/// <summary>
	/// Frame-length factor, deltaTime*60: 1 at 60 fps, 2 at 30 fps, so per-frame steps keep roughly
	/// the same speed in time.
	/// </summary>
	private float vrate;
	/// <summary>
	/// Set true by each init method and false by a step method on arrival or by Position; Move_
	/// copies it into cammove.move.status after each step.
	/// </summary>
	private bool status;
	public bool flagdisable;
	public bool flagrelativeoffset;

	/// <summary>
	/// Per-axis state for the humanlike profile: acceleration per frame, distance threshold where
	/// easing starts, easing factor, speed cap, current speed and last measured distance.
	/// </summary>
	private float xacc,xthr,xstp,xmax,spx,xdist;
	private float yacc,ythr,ystp,ymax,spy,ydist;
	private float zacc,zthr,zstp,zmax,spz,zdist;
	private float rxacc,rxthr,rxstp,rxmax,sprx,rxdist;
	private float ryacc,rythr,rystp,rymax,spry,rydist;
	private float rzacc,rzthr,rzstp,rzmax,sprz,rzdist;
	private float facc,fthr,fstp,fmax,spf,fdist;

	private Quaternion qhumanlikeinit;

	/// <summary>
	/// Humanlike targets, with rotations possibly shifted by 360 degrees toward the current angle.
	/// </summary>
	private float destx,desty,destz,destrx,destry,destrz,destf;

	/// <summary>
	/// Uniform profile step per 1/60 s for each axis; the FOV step is in log-tan space.
	/// </summary>
	private float udifx,udify,udifz,udifrx,udifry,udifrz,udiff;

	/// <summary>
	/// Uniform bookkeeping: gap left, growth of the gap since last frame, last gap, and a flag set
	/// once an axis has arrived.
	/// </summary>
	private float diffx,diffy,diffz,diffrx,diffry,diffrz,difff;
	private float diff2x,diff2y,diff2z,diff2rx,diff2ry,diff2rz,diff2f;
	private float prediffx,prediffy,prediffz,prediffrx,prediffry,prediffrz,predifff;
	private int flagxx,flagyy,flagzz,flagrxx,flagryy,flagrzz,flagff;

	/// <summary>
	/// Pose captured by initialize; reset returns to it.
	/// </summary>
	private float initx,inity,initz,initrx,initry,initrz,initf;
	private float relativeOffsetCameraParameter_x, relativeOffsetCameraParameter_y, relativeOffsetCameraParameter_z;
	private float relativeOffsetCameraParameter_rx, relativeOffsetCameraParameter_ry, relativeOffsetCameraParameter_rz;

	void Start () {
	}
	
	public void initialize()
	{
		initx = this.transform.localPosition.x;
		inity = this.transform.localPosition.y;
		initz = this.transform.localPosition.z;
		// Angles read from eulerAngles match the Y * X * Z product used in setcamdata2unitynode
		// and Position, so the captured rotation is shown back unchanged.
		initrx = this.transform.localRotation.eulerAngles.x;
		initry = this.transform.localRotation.eulerAngles.y;
		initrz = this.transform.localRotation.eulerAngles.z;
		initf = this.GetComponent<Camera>().fieldOfView;

		reset ();
	}

	public void reset()
	{
		// Replacing both objects discards the previous target and pose; flagrelativeoffset is left
		// as it was, but with the offsets zeroed below the relative branch of Position leaves the
		// position as given.
		cammove = new CamMove();
		camdata = new CamData();
		
		vrate = 1f;
		status = false;
		flagdisable = false;
		relativeOffsetCameraParameter_x = 0.0f; relativeOffsetCameraParameter_y = 0.0f; relativeOffsetCameraParameter_z = 0.0f;
		relativeOffsetCameraParameter_rx = 0.0f; relativeOffsetCameraParameter_ry = 0.0f; relativeOffsetCameraParameter_rz = 0.0f;
		
		// Position also clears status, so the camera starts at rest on the captured pose.
		Position(initx,inity,initz,initrx,initry,initrz,initf);
	}

	public void clearStatus()
	{
		cammove.move.status = false;
	}

	public void clearWaiting()
	{
		cammove.move.wait = false;
	}

	void Update () {

		vrate = Time.deltaTime*60;

		// Order matters: setcamdata2unitynode must see the pose after this frame's step, and both
		// use the vrate just taken.
		Move_();
		setcamdata2unitynode();
	}

	void setcamdata2unitynode()
	{
		// When disabled, Move_ still advances camdata; only the copy to the transform is skipped,
		// so re-enabling jumps straight to the current pose.
		if (!flagdisable) {
			this.transform.localPosition = new Vector3 (camdata.x, camdata.y, camdata.z);
			// Product Y * X * Z: the rz roll is applied first, then pitch rx, then yaw ry.
			this.transform.localRotation = Quaternion.AngleAxis (camdata.ry, new Vector3 (0f, 1f, 0f)) * Quaternion.AngleAxis (camdata.rx, new Vector3 (1f, 0f, 0f)) * Quaternion.AngleAxis (camdata.rz, new Vector3 (0f, 0f, 1f));
			this.GetComponent<Camera>().fieldOfView = camdata.vangle;
			// The near clip plane is forced on every enabled frame, overriding any other setting.
			this.GetComponent<Camera>().nearClipPlane = 0.1f;
		}
	}

	public void disable(bool onoff)
	{
		if (onoff) {
			flagdisable = true;
		} else {
			flagdisable = false;
		}
	}

	/// <summary>
	/// Only stores the offset; it takes effect in later Position or Move calls while
	/// flagrelativeoffset is true, never on a pose already set.
	/// </summary>
	public void setRelativeCameraParameters(float x, float y, float z, float rx, float ry, float rz)
	{
		relativeOffsetCameraParameter_x = x; relativeOffsetCameraParameter_y = y; relativeOffsetCameraParameter_z = z;
		relativeOffsetCameraParameter_rx = rx; relativeOffsetCameraParameter_ry = ry; relativeOffsetCameraParameter_rz = rz;
	}

	public void resetRelativeCameraParameters()
	{
		relativeOffsetCameraParameter_x = 0.0f; relativeOffsetCameraParameter_y = 0.0f; relativeOffsetCameraParameter_z = 0.0f;
		relativeOffsetCameraParameter_rx = 0.0f; relativeOffsetCameraParameter_ry = 0.0f; relativeOffsetCameraParameter_rz = 0.0f;
	}

	/// <summary>
	/// Toggling changes how later Position and Move targets are read; the current pose and a
	/// running move keep their values.
	/// </summary>
	public void relativeoffset(bool onoff)
	{
		if (onoff)
		{
			flagrelativeoffset = true;
		}else{
			flagrelativeoffset = false;
		}
	}

	public void relativeoffset(bool onoff, float x, float y, float z, float rx, float ry, float rz)
	{
		// Offset values are stored even when onoff is false, so a later relativeoffset(true) uses
		// them.
		setRelativeCameraParameters(x, y, z, rx, ry, rz);
		if (onoff)
		{
			flagrelativeoffset = true;
		}else{
			flagrelativeoffset = false;
		}
	}

	/// <summary>
	/// Places the camera at once, with no interpolation.
	/// </summary>
	public void Position(float x,  float y,  float z,  float rx, float ry, float rz,  float vangle)
	{
		if (flagrelativeoffset)
		{
			// Relative mode treats the given pose as local to the offset frame: position is
			// rotated by the offset rotation then translated, and the rotation is premultiplied.
			// E.g. offset ry 90 with x=1 gives a position of about (0,0,-1).
			var v3 = new Vector3(x, y, z);
			var q = Quaternion.AngleAxis(ry, new Vector3(0f, 1f, 0f)) * Quaternion.AngleAxis(rx, new Vector3(1f, 0f, 0f)) * Quaternion.AngleAxis(rz, new Vector3(0f, 0f, 1f));
			var v3O = new Vector3(relativeOffsetCameraParameter_x, relativeOffsetCameraParameter_y, relativeOffsetCameraParameter_z);
			var qO = Quaternion.AngleAxis(relativeOffsetCameraParameter_ry, new Vector3(0f, 1f, 0f)) * Quaternion.AngleAxis(relativeOffsetCameraParameter_rx, new Vector3(1f, 0f, 0f)) * Quaternion.AngleAxis(relativeOffsetCameraParameter_rz, new Vector3(0f, 0f, 1f));
			var v3T = qO * v3 + v3O;
			var qT = qO * q;

			camdata.x = v3T.x;
			camdata.y = v3T.y;
			camdata.z = v3T.z;
			// Angles come back from eulerAngles, so they lie in 0 to 360 and can differ from the
			// inputs while giving the same orientation.
			camdata.rx = qT.eulerAngles.x;
			camdata.ry = qT.eulerAngles.y;
			camdata.rz = qT.eulerAngles.z;
			// The field of view is never offset.
			camdata.vangle = vangle;
		}else{
			camdata.x = x;
			camdata.y = y;
			camdata.z = z;
			camdata.rx = rx;
			camdata.ry = ry;
			camdata.rz = rz;
			camdata.vangle = vangle;
		}
		// Clearing status makes Move_ end a running move after its next step, since it copies
		// status into cammove.move.status.
		status = false;
	}

	/// <summary>
	/// speed is read per profile: gain for servo, duration in seconds for uniform, rate multiplier
	/// for humanlike. Any type other than the three names falls back to servo.
	/// </summary>
	public void Move(float x,  float y,  float z,  float rx, float ry, float rz,  float vangle,  float speed, string type)
	{
		if (type == "servo"){
			cammove.move.type = E_CAMERA_TYPE.ECT_SERVO;
		}else if (type == "uniform"){
			cammove.move.type = E_CAMERA_TYPE.ECT_UNIFORM;
		}else if (type == "humanlike"){
			cammove.move.type = E_CAMERA_TYPE.ECT_HUMANLIKE;
		}else{
			cammove.move.type = E_CAMERA_TYPE.ECT_SERVO;
		}
		// Marked running before the init call; the init method sets status true so the first Move_
		// call does not end the move.
		cammove.move.status = true;
		if (flagrelativeoffset)
		{
			var v3 = new Vector3(x, y, z);
			var q = Quaternion.AngleAxis(ry, new Vector3(0f, 1f, 0f)) * Quaternion.AngleAxis(rx, new Vector3(1f, 0f, 0f)) * Quaternion.AngleAxis(rz, new Vector3(0f, 0f, 1f));
			var v3O = new Vector3(relativeOffsetCameraParameter_x, relativeOffsetCameraParameter_y, relativeOffsetCameraParameter_z);
			var qO = Quaternion.AngleAxis(relativeOffsetCameraParameter_ry, new Vector3(0f, 1f, 0f)) * Quaternion.AngleAxis(relativeOffsetCameraParameter_rx, new Vector3(1f, 0f, 0f)) * Quaternion.AngleAxis(relativeOffsetCameraParameter_rz, new Vector3(0f, 0f, 1f));
			var v3T = qO * v3 + v3O;
			var qT = qO * q;

			cammove.move.x = v3T.x;
			cammove.move.y = v3T.y;
			cammove.move.z = v3T.z;
			cammove.move.rx = qT.eulerAngles.x;
			cammove.move.ry = qT.eulerAngles.y;
			cammove.move.rz = qT.eulerAngles.z;
		}else{
			cammove.move.x = x;
			cammove.move.y = y;
			cammove.move.z = z;
			cammove.move.rx = rx;
			cammove.move.ry = ry;
			cammove.move.rz = rz;
		}
		// The turn takes the short way round from the current angles, as actors' turns do.
		cammove.move.rx = camdata.rx + Mathf.DeltaAngle(camdata.rx, cammove.move.rx);
		cammove.move.ry = camdata.ry + Mathf.DeltaAngle(camdata.ry, cammove.move.ry);
		cammove.move.rz = camdata.rz + Mathf.DeltaAngle(camdata.rz, cammove.move.rz);
		cammove.move.vangle = vangle;
		cammove.move.speed = speed;
		
		
		// Each init reads camdata as the start, so the target must already be in cammove.move when
		// it runs.
		if (cammove.move.type == E_CAMERA_TYPE.ECT_SERVO)
		{
			initServo();
		}else if (cammove.move.type == E_CAMERA_TYPE.ECT_UNIFORM)
		{
			initUniform(cammove.move.x, cammove.move.y, cammove.move.z, cammove.move.rx, cammove.move.ry, cammove.move.rz, cammove.move.vangle, cammove.move.speed); 
		}else if (cammove.move.type == E_CAMERA_TYPE.ECT_HUMANLIKE)
		{
			initHumanlike(cammove.move.x, cammove.move.y, cammove.move.z, cammove.move.rx, cammove.move.ry, cammove.move.rz, cammove.move.vangle);
		}
		
	}

	/// <summary>
	/// True from Move until a step method reports arrival, or until Stop, clearStatus, or a
	/// Position call followed by one frame.
	/// </summary>
	public bool IsMove()
	{
		return cammove.move.status;
	}

	private void Move_()
	{
		// Only the chosen profile steps; afterwards the running flag follows status, which the
		// step clears on arrival.
		if (cammove.move.status){
			if (cammove.move.type == E_CAMERA_TYPE.ECT_SERVO)
			{
				Servo(cammove.move.x, cammove.move.y, cammove.move.z, cammove.move.rx, cammove.move.ry, cammove.move.rz, cammove.move.vangle, cammove.move.speed); 
			}else if (cammove.move.type == E_CAMERA_TYPE.ECT_UNIFORM)
			{
				Uniform(cammove.move.x, cammove.move.y, cammove.move.z, cammove.move.rx, cammove.move.ry, cammove.move.rz, cammove.move.vangle); 
			}else if (cammove.move.type == E_CAMERA_TYPE.ECT_HUMANLIKE)
			{
				Humanlike(cammove.move.speed); 
			}
			cammove.move.status = status;
		}
	}

	/// <summary>
	/// Freezes camdata where it is; nothing snaps to the target.
	/// </summary>
	public void Stop()
	{
		cammove.move.status = false;
	}

	private void initServo()
	{
		status = true;
	}

	/// <summary>
	/// Closes a fixed fraction of each gap per frame, an exponential ease-out. With speed 1 at 60
	/// fps mval is 0.1, so a 1-unit gap becomes 0.9, then 0.81. The cap at 1 means a large speed or
	/// long frame lands exactly on the target.
	/// </summary>
	private void Servo(float x,  float y,  float z,  float rx, float ry, float rz,  float f,  float speed){

		float difx,dify,difz,difrx,difry,difrz,dif;
		float mval = 0.1f;
		mval = speed * 0.1f * vrate;
		if (mval > 1) mval = 1f;
		
		difx = x - camdata.x;
		dify = y - camdata.y;
		difz = z - camdata.z;
		// Rotation gaps are raw angle differences; Move has already put the target on the short
		// side of the current angle.
		difrx = rx - camdata.rx;
		difry = ry - camdata.ry;
		difrz = rz - camdata.rz;
		
		camdata.x += difx * mval;
		camdata.y += dify * mval;
		camdata.z += difz * mval;
		camdata.rx += difrx * mval;
		camdata.ry += difry * mval;
		camdata.rz += difrz * mval;

		// FOV is blended in log(tan) space; the forward and back factors multiply to about 1, so
		// an unchanged value maps back to the same angle.
		var sfov = (float)Math.Log(Math.Tan(0.0087266f*f));
		var cfov = (float)Math.Log(Math.Tan(0.0087266f*camdata.vangle));
		dif = sfov - cfov;
		cfov = cfov + dif * mval;
		camdata.vangle = 114.59f*(float)Math.Atan(Math.Exp(cfov));

		// Arrival is judged on gaps measured before this frame's step; the pose is left where it
		// ends rather than snapped.
		if (Math.Abs(difx) < 0.001f  && Math.Abs(dify) < 0.001f  && Math.Abs(difz) < 0.001f &&
		    Math.Abs(difrx) < 0.1f && Math.Abs(difry) < 0.1f && Math.Abs(difrz) < 0.1f &&
		    Math.Abs(dif) < 0.01f)
		{
			status = false;
		}
	}

	/// <summary>
	/// time is seconds turned into 1/60-s frames. E.g. x from 0 to 3 with time 2 gives tm 120 and
	/// udifx 0.025. Zero becomes 0.001 s, so the move completes on its first frame; a negative time
	/// becomes 1 s.
	/// </summary>
	private void initUniform(float x,  float y,  float z,  float rx, float ry, float rz,  float f,  float time){

		var tm = time;
		if (tm == 0.0f) tm = 0.001f;
		if (tm < 0.0f) tm = 1f;
		tm = tm * 60f;
		udifx  = (x - camdata.x)/tm;
		udify  = (y - camdata.y)/tm;
		udifz  = (z - camdata.z)/tm;
		udifrx = (rx - camdata.rx)/tm;
		udifry = (ry - camdata.ry)/tm;
		udifrz = (rz - camdata.rz)/tm;
		var sfov = (float)Math.Log(Math.Tan(0.0087266f*f));
		var cfov = (float)Math.Log(Math.Tan(0.0087266f*camdata.vangle));
		udiff  = (sfov - cfov)/tm;

		flagxx = flagyy = flagzz = 0;
		flagrxx = flagryy = flagrzz = 0;
		flagff = 0;

		// Previous gaps start huge so the first frame can never look like a growing gap.
		prediffx = prediffy = prediffz = 1e+10f;
		prediffrx = prediffry = prediffrz = 1e+10f;
		predifff = 1e+10f;

		status = true;
	}

	/// <summary>
	/// Moves each axis by its constant step scaled by vrate, then decides per axis whether it has
	/// arrived.
	/// </summary>
	private void Uniform(float x,  float y,  float z,  float rx, float ry, float rz,  float f){

		camdata.x += udifx * vrate;
		camdata.y += udify * vrate;
		camdata.z += udifz * vrate;
		camdata.rx += udifrx * vrate;
		camdata.ry += udifry * vrate;
		camdata.rz += udifrz * vrate;

		diffx = x - camdata.x;
		diffy = y - camdata.y;
		diffz = z - camdata.z;
		diffrx = rx - camdata.rx;
		diffry = ry - camdata.ry;
		diffrz = rz - camdata.rz;

		diff2x = Math.Abs(diffx) - prediffx;
		diff2y = Math.Abs(diffy) - prediffy;
		diff2z = Math.Abs(diffz) - prediffz;
		diff2rx = Math.Abs(diffrx) - prediffrx;
		diff2ry = Math.Abs(diffry) - prediffry;
		diff2rz = Math.Abs(diffrz) - prediffrz;
		prediffx = Math.Abs(diffx);
		prediffy = Math.Abs(diffy);
		prediffz = Math.Abs(diffz);
		prediffrx = Math.Abs(diffrx);
		prediffry = Math.Abs(diffry);
		prediffrz = Math.Abs(diffrz);

		// An axis flagged on an earlier frame is pinned to its target here, after this frame's
		// step and gap were taken.
		if (flagxx == 1) camdata.x = x;
		if (flagyy == 1) camdata.y = y;
		if (flagzz == 1) camdata.z = z;
		if (flagrxx == 1) camdata.rx = rx;
		if (flagryy == 1) camdata.ry = ry;
		if (flagrzz == 1) camdata.rz = rz;

		// An axis is flagged once the gap left is within one step; it is pinned on the next frame.
		if (Math.Abs(diffx) <= Math.Abs(udifx)*vrate)	flagxx = 1;
		if (Math.Abs(diffy) <= Math.Abs(udify)*vrate)	flagyy = 1;
		if (Math.Abs(diffz) <= Math.Abs(udifz)*vrate)	flagzz = 1;
		if (Math.Abs(diffrx) <= Math.Abs(udifrx)*vrate)	flagrxx = 1;
		if (Math.Abs(diffry) <= Math.Abs(udifry)*vrate)	flagryy = 1;
		if (Math.Abs(diffrz) <= Math.Abs(udifrz)*vrate)	flagrzz = 1;

		// A gap larger than last frame's means the axis stepped past its target, so it is pinned
		// now. An axis with zero distance has a zero step and is flagged on the first frame by the
		// test above.
		if (diff2x > 0f)	{camdata.x = x;		flagxx = 1;}
		if (diff2y > 0f)	{camdata.y = y;		flagyy = 1;}
		if (diff2z > 0f)	{camdata.z = z;		flagzz = 1;}
		if (diff2rx > 0f)	{camdata.rx = rx;	flagrxx = 1;}
		if (diff2ry > 0f)	{camdata.ry = ry;	flagryy = 1;}
		if (diff2rz > 0f)	{camdata.rz = rz;	flagrzz = 1;}

		var sfov = (float)Math.Log(Math.Tan(0.0087266f*f));
		var cfov = (float)Math.Log(Math.Tan(0.0087266f*camdata.vangle));

		// The FOV is stepped in log-tan space, then given the same pin, within-one-step and
		// overshoot rules as the other axes.
		cfov += udiff * vrate;

		difff  = sfov - cfov;
		diff2f = Math.Abs(difff) - predifff;
		predifff = Math.Abs(difff);

		if (flagff == 1)
		{
			cfov = sfov;
		}
		if (Math.Abs(difff) <= Math.Abs(udiff)*vrate) 
		{
			flagff = 1;
		}
		if (diff2f > 0f) {
			cfov = sfov;
			flagff = 1;
		}

		camdata.vangle = 114.59f * (float)Math.Atan (Math.Exp (cfov));

		// Once all seven have arrived, the whole pose is set to the exact target, including the
		// FOV angle as given, and the move ends.
		if (flagxx == 1 && flagyy == 1 && flagzz == 1 && flagrxx == 1 && flagryy == 1 && flagrzz == 1 && flagff == 1)
		{
			camdata.x = x;
			camdata.y = y;
			camdata.z = z;
			camdata.rx = rx;
			camdata.ry = ry;
			camdata.rz = rz;
			camdata.vangle = f;
			status = false;
		}
	}

	/// <summary>
	/// Stores the target and builds, for each axis, a speed profile scaled by its distance: small
	/// moves get a low cap and short threshold, large ones up to the full values.
	/// </summary>
	private void initHumanlike(float x,  float y,  float z,  float rx, float ry, float rz,  float f){

		float a,b,dif,vtm;

		destx = x;
		desty = y;
		destz = z;
		destf = f;

		// Of rx, rx+360 and rx-360, the one nearest the current angle becomes the target; ties
		// keep the earlier candidate because the tests use strict >. E.g. current 350 and rx 10:
		// gaps 340, 20, 700, so destrx is 370.
		float diff0,diff1,diff2;
		diff0 = Mathf.Abs(rx - camdata.rx);
		diff1 = Mathf.Abs(rx+360 - camdata.rx);
		diff2 = Mathf.Abs(rx-360 - camdata.rx);
		float diff = 1000000f;
		int num = 0;
		if (diff > diff0){
			num = 1;
			diff = diff0;
		}
		if (diff > diff1){
			num = 2;
			diff = diff1;
		}
		if (diff > diff2){
			num = 3;
			diff = diff2;
		}
		if (num == 1) destrx = rx;
		if (num == 2) destrx = rx+360;
		if (num == 3) destrx = rx-360;
		
		diff0 = Mathf.Abs(ry - camdata.ry);
		diff1 = Mathf.Abs(ry+360 - camdata.ry);
		diff2 = Mathf.Abs(ry-360 - camdata.ry);
		diff = 1000000f;
		num = 0;
		if (diff > diff0){
			num = 1;
			diff = diff0;
		}
		if (diff > diff1){
			num = 2;
			diff = diff1;
		}
		if (diff > diff2){
			num = 3;
			diff = diff2;
		}
		if (num == 1) destry = ry;
		if (num == 2) destry = ry+360;
		if (num == 3) destry = ry-360;

		diff0 = Mathf.Abs(rz - camdata.rz);
		diff1 = Mathf.Abs(rz+360 - camdata.rz);
		diff2 = Mathf.Abs(rz-360 - camdata.rz);
		diff = 1000000f;
		num = 0;
		if (diff > diff0){
			num = 1;
			diff = diff0;
		}
		if (diff > diff1){
			num = 2;
			diff = diff1;
		}
		if (diff > diff2){
			num = 3;
			diff = diff2;
		}
		if (num == 1) destrz = rz;
		if (num == 2) destrz = rz+360;
		if (num == 3) destrz = rz-360;
		
		// Position scale vtm: 0.1 up to a 0.1 gap, 1.0 beyond 0.6, and linear between with b =
		// -0.08 so both ends meet. E.g. a gap of 0.35 gives vtm 0.55, threshold 0.11 and cap
		// 0.00825.
		a = 1.8f;
		b = 0.1f - a*0.1f;
		
		dif = x - camdata.x;
		if (Math.Abs(dif) > 0.6f)	 vtm = 1.0f;
		else if (Math.Abs(dif) > 0.1f) vtm = a*Math.Abs(dif)+b;
		else vtm = 0.1f;
		xacc = 0.00015f / vtm;
		xthr = 0.2f * vtm;
		xmax = 0.015f*vtm;
		// xmax/xthr is 0.075 whatever vtm is; by the same ratios rotations get 0.035 and FOV 0.05.
		xstp = xmax/xthr;
		spx = 0.0f;

		dif = y - camdata.y;
		if (Math.Abs(dif) > 0.6f)	 vtm = 1.0f;
		else if (Math.Abs(dif) > 0.1f) vtm = a*Math.Abs(dif)+b;
		else vtm = 0.1f;
		yacc = 0.00015f / vtm;
		ythr = 0.2f * vtm;
		ymax = 0.015f*vtm;
		ystp = ymax/ythr;
		spy = 0.0f;

		dif = z - camdata.z;
		if (Math.Abs(dif) > 0.6f)	 vtm = 1.0f;
		else if (Math.Abs(dif) > 0.1f) vtm = a*Math.Abs(dif)+b;
		else vtm = 0.1f;
		zacc = 0.00015f / vtm;
		zthr = 0.2f * vtm;
		zmax = 0.015f*vtm;
		zstp = zmax/zthr;
		spz = 0.0f;

		// Rotation uses the same shape in degrees: 0.1 up to 5, 1.0 beyond 30, with a and b chosen
		// so the line meets both ends.
		a = 0.036f;
		b = 0.1f - a*5f;

		dif = rx - camdata.rx;
		if (Math.Abs(dif) > 30f)	 vtm = 1.0f;
		else if (Math.Abs(dif) > 5f) vtm = a*Math.Abs(dif)+b;
		else vtm = 0.1f;
		rxacc = 0.0025f / vtm;
		rxthr = 10f * vtm;
		rxmax = 0.35f*vtm;
		rxstp = rxmax/rxthr;
		sprx = 0.0f;

		dif = ry - camdata.ry;
		if (Math.Abs(dif) > 30f)	 vtm = 1.0f;
		else if (Math.Abs(dif) > 5f) vtm = a*Math.Abs(dif)+b;
		else vtm = 0.1f;
		ryacc = 0.0025f / vtm;
		rythr = 10f * vtm;
		rymax = 0.35f*vtm;
		rystp = rymax/rythr;
		spry = 0.0f;

		dif = rz - camdata.rz;
		if (Math.Abs(dif) > 30f)	 vtm = 1.0f;
		else if (Math.Abs(dif) > 5f) vtm = a*Math.Abs(dif)+b;
		else vtm = 0.1f;
		rzacc = 0.0025f / vtm;
		rzthr = 10f * vtm;
		rzmax = 0.35f*vtm;
		rzstp = rzmax/rzthr;
		sprz = 0.0f;

		var sfov = (float)Math.Log(Math.Tan(0.0087266f*f));
		var cfov = (float)Math.Log(Math.Tan(0.0087266f*camdata.vangle));

		// The FOV scale uses the log-tan gap: 0.1 up to 0.1, 1.0 beyond 1.0, linear between.
		a = 1.0f;
		b = 0.1f - a*0.1f;
		dif = sfov - cfov;
		if (Math.Abs(dif) > 1.0f)	 vtm = 1.0f;
		else if (Math.Abs(dif) > 0.1f) vtm = a*Math.Abs(dif)+b;
		else vtm = 0.1f;
		facc = 0.00015f / vtm;
		fthr = 0.3f * vtm;
		fmax = 0.015f*vtm;
		fstp = fmax/fthr;
		spf = 0.0f;

		status = true;
	}

	/// <summary>
	/// For each axis, outside its threshold the camera moves at a speed that ramps by acc per frame
	/// up to the cap; inside, it closes a fraction of the remaining gap each frame. vsup scales
	/// both by speed and frame length.
	/// </summary>
	private void Humanlike(float speed){

		float vtm;
		float vsup,vtxx,vtyy,vtzz,vtrxx,vtryy,vtrzz,vtff;
		vtm = vsup = speed*1.5f*vrate;
		
		// Easing fraction per frame, capped at 1 so it cannot pass the target. With speed 1 at 60
		// fps, vsup is 1.5 and vtxx is 0.1125.
		vtxx = xstp * vtm;
		vtyy = ystp * vtm;
		vtzz = zstp * vtm;
		vtrxx = rxstp * vtm;
		vtryy = rystp * vtm;
		vtrzz = rzstp * vtm;
		vtff = fstp * vtm;
		
		if (vtxx > 1.0f) vtxx = 1.0f;
		if (vtyy > 1.0f) vtyy = 1.0f;
		if (vtzz > 1.0f) vtzz = 1.0f;
		if (vtrxx > 1.0f) vtrxx = 1.0f;
		if (vtryy > 1.0f) vtryy = 1.0f;
		if (vtrzz > 1.0f) vtrzz = 1.0f;
		if (vtff > 1.0f) vtff = 1.0f;

		xdist = destx - camdata.x;
		if (Math.Abs(xdist) > xthr){
			if (xdist > 0)
				camdata.x += spx * vsup;
			else camdata.x -= spx * vsup;
			// Speed grows after it is used, so the first frame outside the threshold does not
			// move; the ramp itself is not scaled by vrate.
			spx += xacc;
			if (spx > xmax) spx = xmax;
		}else camdata.x += xdist * vtxx;

		ydist = desty - camdata.y;
		if (Math.Abs(ydist) > ythr){
			if (ydist > 0)
				camdata.y += spy * vsup;
			else camdata.y -= spy * vsup;
			spy += yacc;
			if (spy > ymax) spy = ymax;
		}else camdata.y += ydist * vtyy;

		zdist = destz - camdata.z;
		if (Math.Abs(zdist) > zthr){
			if (zdist > 0)
				camdata.z += spz * vsup;
			else camdata.z -= spz * vsup;
			spz += zacc;
			if (spz > zmax) spz = zmax;
		}else camdata.z += zdist * vtzz;

		rxdist = destrx - camdata.rx;
		if (Math.Abs(rxdist) > rxthr){
			if (rxdist > 0)
				camdata.rx += sprx * vsup;
			else camdata.rx -= sprx * vsup;
			sprx += rxacc;
			if (sprx > rxmax) sprx = rxmax;
		}else camdata.rx += rxdist * vtrxx;

		rydist = destry - camdata.ry;
		if (Math.Abs(rydist) > rythr){
			if (rydist > 0)
				camdata.ry += spry * vsup;
			else camdata.ry -= spry * vsup;
			spry += ryacc;
			if (spry > rymax) spry = rymax;
		}else camdata.ry += rydist * vtryy;

		rzdist = destrz - camdata.rz;
		if (Math.Abs(rzdist) > rzthr){
			if (rzdist > 0)
				camdata.rz += sprz * vsup;
			else camdata.rz -= sprz * vsup;
			sprz += rzacc;
			if (sprz > rzmax) sprz = rzmax;
		}else camdata.rz += rzdist * vtrzz;
		
		var sfov = (float)Math.Log(Math.Tan(0.0087266f*destf));
		var cfov = (float)Math.Log(Math.Tan(0.0087266f*camdata.vangle));
		fdist = sfov - cfov;
		if (Math.Abs(fdist) > fthr){
			if (fdist > 0)
				cfov += spf * vsup;
			else cfov -= spf * vsup;
			spf += facc;
			if (spf > fmax) spf = fmax;
		}else cfov += fdist * vtff;
		
		camdata.vangle = 114.59f*(float)Math.Atan(Math.Exp(cfov));
		
		// As in Servo, arrival is tested on the gaps before this frame's step and the pose is not
		// snapped.
		if (Math.Abs(xdist) < 0.001f && Math.Abs(ydist) < 0.001f && Math.Abs(zdist) < 0.001f && 
		    Math.Abs(rxdist) < 0.1f && Math.Abs(rydist) < 0.1f && Math.Abs(rzdist) < 0.1f &&
		    Math.Abs(fdist) < 0.01f)
		{
			status = false;
		}
	}

	/// <summary>
	/// Same position and FOV profile as initHumanlike, but rotation is prepared as a slerp from the
	/// current orientation: the start is kept in qhumanlikeinit and rxacc is reset to serve as the
	/// slerp fraction.
	/// </summary>
	private void initHumanlikeQuaternion(float x,  float y,  float z,  float rx, float ry, float rz,  float f){
		
		float a,b,dif,vtm;
		
		a = 1.8f;
		b = 0.1f - a*0.1f;
		
		dif = x - camdata.x;
		if (Math.Abs(dif) > 0.6f)	 vtm = 1.0f;
		else if (Math.Abs(dif) > 0.1f) vtm = a*Math.Abs(dif)+b;
		else vtm = 0.1f;
		xacc = 0.00015f / vtm;
		xthr = 0.2f * vtm;
		xmax = 0.015f*vtm;
		xstp = xmax/xthr;
		spx = 0.0f;
		
		dif = y - camdata.y;
		if (Math.Abs(dif) > 0.6f)	 vtm = 1.0f;
		else if (Math.Abs(dif) > 0.1f) vtm = a*Math.Abs(dif)+b;
		else vtm = 0.1f;
		yacc = 0.00015f / vtm;
		ythr = 0.2f * vtm;
		ymax = 0.015f*vtm;
		ystp = ymax/ythr;
		spy = 0.0f;
		
		dif = z - camdata.z;
		if (Math.Abs(dif) > 0.6f)	 vtm = 1.0f;
		else if (Math.Abs(dif) > 0.1f) vtm = a*Math.Abs(dif)+b;
		else vtm = 0.1f;
		zacc = 0.00015f / vtm;
		zthr = 0.2f * vtm;
		zmax = 0.015f*vtm;
		zstp = zmax/zthr;
		spz = 0.0f;
		
		qhumanlikeinit = Quaternion.AngleAxis (camdata.rz, new Vector3 (0f, 0f, 1f)) * Quaternion.AngleAxis (camdata.rx, new Vector3 (1f, 0f, 0f)) * Quaternion.AngleAxis (camdata.ry, new Vector3 (0f, 1f, 0f));
		
		rxacc = 0f;
		
		var sfov = (float)Math.Log(Math.Tan(0.0087266f*f));
		var cfov = (float)Math.Log(Math.Tan(0.0087266f*camdata.vangle));
		
		a = 1.0f;
		b = 0.1f - a*0.1f;
		dif = sfov - cfov;
		if (Math.Abs(dif) > 1.0f)	 vtm = 1.0f;
		else if (Math.Abs(dif) > 0.1f) vtm = a*Math.Abs(dif)+b;
		else vtm = 0.1f;
		facc = 0.00015f / vtm;
		fthr = 0.3f * vtm;
		fmax = 0.015f*vtm;
		fstp = fmax/fthr;
		spf = 0.0f;
		
		status = true;
	}

	/// <summary>
	/// Position and FOV follow the humanlike ramp and ease; rotation slerps from the stored start
	/// toward the target with the fraction rising 0.001 per call, so it reaches the target after
	/// 1000 calls whatever speed or vrate is.
	/// </summary>
	private void HumanlikeQuaternion(float x,  float y,  float z,  float rx, float ry, float rz,  float f,  float speed){
		
		float vtm;
		float vsup,vtxx,vtyy,vtzz,vtrxx,vtryy,vtrzz,vtff;
		vtm = vsup = speed*1.5f*vrate;
		
		vtxx = xstp * vtm;
		vtyy = ystp * vtm;
		vtzz = zstp * vtm;
		vtrxx = rxstp * vtm;
		vtryy = rystp * vtm;
		vtrzz = rzstp * vtm;
		vtff = fstp * vtm;
		
		if (vtxx > 1.0f) vtxx = 1.0f;
		if (vtyy > 1.0f) vtyy = 1.0f;
		if (vtzz > 1.0f) vtzz = 1.0f;
		if (vtryy > 1.0f) vtryy = 1.0f;
		if (vtrzz > 1.0f) vtrzz = 1.0f;
		if (vtff > 1.0f) vtff = 1.0f;
		
		xdist = x - camdata.x;
		if (Math.Abs(xdist) > xthr){
			if (xdist > 0)
				camdata.x += spx * vsup;
			else camdata.x -= spx * vsup;
			spx += xacc;
			if (spx > xmax) spx = xmax;
		}else camdata.x += xdist * vtxx;
		
		ydist = y - camdata.y;
		if (Math.Abs(ydist) > ythr){
			if (ydist > 0)
				camdata.y += spy * vsup;
			else camdata.y -= spy * vsup;
			spy += yacc;
			if (spy > ymax) spy = ymax;
		}else camdata.y += ydist * vtyy;
		
		zdist = z - camdata.z;
		if (Math.Abs(zdist) > zthr){
			if (zdist > 0)
				camdata.z += spz * vsup;
			else camdata.z -= spz * vsup;
			spz += zacc;
			if (spz > zmax) spz = zmax;
		}else camdata.z += zdist * vtzz;
		
		rxacc += 0.001f;
		if (rxacc >= 1.0f) rxacc = 1.0f;
		
		var q = Quaternion.AngleAxis (rz, new Vector3 (0f, 0f, 1f)) * Quaternion.AngleAxis (rx, new Vector3 (1f, 0f, 0f)) * Quaternion.AngleAxis (ry, new Vector3 (0f, 1f, 0f));
		var qq = Quaternion.Slerp (qhumanlikeinit, q, rxacc);
		
		// Angles are re-read from the slerped quaternion each frame, so they stay in the 0 to 360
		// range of eulerAngles.
		camdata.rx = qq.eulerAngles.x;
		camdata.ry = qq.eulerAngles.y;
		camdata.rz = qq.eulerAngles.z;
		
		var sfov = (float)Math.Log(Math.Tan(0.0087266f*f));
		var cfov = (float)Math.Log(Math.Tan(0.0087266f*camdata.vangle));
		fdist = sfov - cfov;
		if (Math.Abs(fdist) > fthr){
			if (fdist > 0)
				cfov += spf * vsup;
			else cfov -= spf * vsup;
			spf += facc;
			if (spf > fmax) spf = fmax;
		}else cfov += fdist * vtff;
		
		camdata.vangle = 114.59f*(float)Math.Atan(Math.Exp(cfov));
		
		if (Math.Abs(xdist) < 0.001f && Math.Abs(ydist) < 0.001f && Math.Abs(zdist) < 0.001f && 
		    Math.Abs(rxdist) < 0.1f && Math.Abs(rydist) < 0.1f && Math.Abs(rzdist) < 0.1f &&
		    Math.Abs(fdist) < 0.01f)
		{
			// On arrival the pose is snapped to the exact target and the move ends.
			camdata.x = x;
			camdata.y = y;
			camdata.z = z;
			camdata.rx = rx;
			camdata.ry = ry;
			camdata.rz = rz;
			camdata.vangle = f;
			status = false;
		}
	}
}
