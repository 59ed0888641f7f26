/*
 * Moves a scene object toward a target pose at a constant per-frame rate and writes the resulting
 * pose to its transform each frame. Move stores the target and calls initUniform, which turns the
 * remaining distance into a per-frame step. Update then runs Move_, which advances propdata
 * through Uniform until every axis has arrived, and finally copies propdata to the local
 * transform. The status field is set by initUniform, cleared by Uniform on arrival or by Position,
 * and copied into the move record after each step. initialize must run first, since it creates the
 * move and pose records.
 */
using UnityEngine;

public class ZProp : MonoBehaviour {
	public PropMove propmove;
	public PropData propdata;
	public PropData propdataExternal;

	float vrate;
	bool status;
	/// <summary>
	/// When true, the pose still advances each frame but is not written to the transform.
	/// </summary>
	public bool disable;

	float initx, inity, initz, initrx, initry, initrz, initscale;
	float udifx, udify, udifz, udifrx, udifry, udifrz;
	float diffx, diffy, diffz, diffrx, diffry, diffrz;
	float diff2x, diff2y, diff2z, diff2rx, diff2ry, diff2rz;
	float prediffx, prediffy, prediffz, prediffrx, prediffry, prediffrz;
	/// <summary>
	/// Per-axis arrival flags: once an axis is at 1, Uniform pins that axis to its target on every
	/// later frame.
	/// </summary>
	int flagxx, flagyy, flagzz, flagrxx, flagryy, flagrzz;

	void Awake() {
		initx = inity = initz = initrx = initry = initrz = 0.0f;
		initscale = 1.0f;
	}

	public void initialize() {
		propmove = new PropMove();
		propdata = new PropData();
		// The current transform becomes the pose that reset returns to; angles are kept in
		// degrees.
		initx = transform.position.x;	inity = transform.position.y;	initz = transform.position.z;
		initrx = transform.rotation.eulerAngles.x;	initry = transform.rotation.eulerAngles.y;	initrz = transform.rotation.eulerAngles.z;
		initscale = transform.localScale.x;

		vrate = 1.0f;
		status = false;
		disable = false;
		reset();
	}
	
	public void reset() {
		Position(initx, inity, initz, initrx, initry, initrz, initscale);
	}

	public void clearStatus() {
		propmove.move.status = false;
	}

	public void clearWaiting() {
		propmove.move.wait = false;
	}


	void Update () {
		// Frame-rate scale: 1 at 60 fps and 2 at 30 fps, so per-frame steps cover the same
		// distance per second.
		vrate = Time.deltaTime*60.0f;
		Move_();
		setpropdata2unitynode();
	}

	void setpropdata2unitynode() {
		if(disable == false) {
			transform.localPosition    = new Vector3(propdata.x, propdata.y, propdata.z);
			// Rotations are applied in Y, X, Z order from the stored Euler degrees.
			transform.localRotation    = Quaternion.AngleAxis(propdata.ry, new Vector3(0,1,0)) * Quaternion.AngleAxis(propdata.rx, new Vector3(1,0,0)) * Quaternion.AngleAxis(propdata.rz, new Vector3(0,0,1));
			transform.localScale       = new Vector3( propdata.scale,  propdata.scale,  propdata.scale);
		}
	}

	public void Position(float x, float y, float z, float rx, float ry, float rz, float scale) {
		propdata.x = x; propdata.y = y; propdata.z = z;
		propdata.rx = rx; propdata.ry = ry; propdata.rz = rz;
		propdata.scale = scale;
		// Clearing status here makes an active move apply one more Uniform step and then end,
		// because Move_ copies status after stepping.
		status = false;
	}

	public void Move(float x, float y, float z, float rx, float ry, float rz, float speed) {
		propmove.move.status = true;
		propmove.move.x  = x;
		propmove.move.y  = y;
		propmove.move.z  = z;
		propmove.move.rx = rx;
		propmove.move.ry = ry;
		propmove.move.rz = rz;
		propmove.move.speed = speed;
		initUniform(propmove.move.x, propmove.move.y, propmove.move.z, propmove.move.rx, propmove.move.ry, propmove.move.rz,  propmove.move.speed);
	}
	public bool IsMove() {
		return propmove.move.status;
	}
	void Move_() {
		if(propmove.move.status == true) {
			Uniform(propmove.move.x, propmove.move.y, propmove.move.z, propmove.move.rx, propmove.move.ry, propmove.move.rz);
			propmove.move.status = status;
		}
	}
	public void Stop() {
		propmove.move.status = false;
	}

	public void Visible(bool onoff) {
		Renderer[] r = GetComponentsInChildren<Renderer>();
		if( r.Length > 0) {
			foreach(Renderer ren in r) {
				ren.enabled = onoff;
			}
		}
	}

	//======================================================================
	void initUniform(float x, float y, float z, float rx, float ry, float rz, float time) {
		// Example: moving x from 0 to 10 with time 2 gives 120 frames at 60 fps, so udifx is about
		// 0.083 per frame.
		float timem = time;
		// A zero time becomes 0.001 s so the division holds and the move ends almost at once; a
		// negative time becomes 1 s.
		if( timem == 0.0f ) {
			timem = 0.001f;
		}
		if( timem < 0.0f ) {
			timem = 1.0f;
		}
		timem *= 60.0f;
		udifx = (x-propdata.x)/timem;
		udify = (y-propdata.y)/timem;
		udifz = (z-propdata.z)/timem;
		udifrx = (rx-propdata.rx)/timem;
		udifry = (ry-propdata.ry)/timem;
		udifrz = (rz-propdata.rz)/timem;

		flagxx = flagyy = flagzz = 0;
		flagrxx = flagryy = flagrzz = 0;
		// A huge previous distance keeps the overshoot test from firing on the first frame.
		prediffx = prediffy = prediffz = 1e10f;
		prediffrx = prediffry = prediffrz = 1e10f;

		status = true;
	}

	void Uniform(float x, float y, float z, float rx, float ry, float rz) {
		propdata.x += udifx*vrate;
		propdata.y += udify*vrate;
		propdata.z += udifz*vrate;
		propdata.rx += udifrx*vrate;
		propdata.ry += udifry*vrate;
		propdata.rz += udifrz*vrate;

		diffx = x-propdata.x;
		diffy = y-propdata.y;
		diffz = z-propdata.z;
		diffrx = rx-propdata.rx;
		diffry = ry-propdata.ry;
		diffrz = rz-propdata.rz;
		// A positive value means the distance to the target grew since the last frame, so the axis
		// has passed its target and is snapped below.
		diff2x = System.Math.Abs(diffx)-prediffx;
		diff2y = System.Math.Abs(diffy)-prediffy;
		diff2z = System.Math.Abs(diffz)-prediffz;
		diff2rx = System.Math.Abs(diffrx)-prediffrx;
		diff2ry = System.Math.Abs(diffry)-prediffry;
		diff2rz = System.Math.Abs(diffrz)-prediffrz;
		prediffx = System.Math.Abs(diffx);
		prediffy = System.Math.Abs(diffy);
		prediffz = System.Math.Abs(diffz);
		prediffrx = System.Math.Abs(diffrx);
		prediffry = System.Math.Abs(diffry);
		prediffrz = System.Math.Abs(diffrz);

		// Axes flagged on an earlier frame are pinned to their target, undoing this frame's step.
		if( flagxx == 1) {
			propdata.x = x;
		}
		if( flagyy == 1) {
			propdata.y = y;
		}
		if( flagzz == 1) {
			propdata.z = z;
		}
		if( flagrxx == 1) {
			propdata.rx = rx;
		}
		if( flagryy == 1) {
			propdata.ry = ry;
		}
		if( flagrzz == 1) {
			propdata.rz = rz;
		}

		// An axis within one step of its target is flagged; an axis with no change has a zero step
		// and is flagged on the first frame.
		if(System.Math.Abs(diffx) <= System.Math.Abs(udifx*vrate)) {
			flagxx = 1;
		}
		if(System.Math.Abs(diffy) <= System.Math.Abs(udify*vrate)) {
			flagyy = 1;
		}
		if(System.Math.Abs(diffz) <= System.Math.Abs(udifz*vrate)) {
			flagzz = 1;
		}
		if(System.Math.Abs(diffrx) <= System.Math.Abs(udifrx*vrate)) {
			flagrxx = 1;
		}
		if(System.Math.Abs(diffry) <= System.Math.Abs(udifry*vrate)) {
			flagryy = 1;
		}
		if(System.Math.Abs(diffrz) <= System.Math.Abs(udifrz*vrate)) {
			flagrzz = 1;
		}
		if(diff2x > 0.0f) {
			propdata.x = x;
			flagxx = 1;
		}
		if(diff2y > 0.0f) {
			propdata.y = y;
			flagyy = 1;
		}
		if(diff2z > 0.0f) {
			propdata.z = z;
			flagzz = 1;
		}
		if(diff2rx > 0.0f) {
			propdata.rx = rx;
			flagrxx = 1;
		}
		if(diff2ry > 0.0f) {
			propdata.ry = ry;
			flagryy = 1;
		}
		if(diff2rz > 0.0f) {
			propdata.rz = rz;
			flagrzz = 1;
		}
		// Only when all six axes are done is the pose set exactly and the move ended through
		// status.
		if(flagxx == 1 && flagyy == 1 && flagzz==1 && flagrxx == 1 && flagryy == 1 && flagrzz==1) {
			propdata.x  = x;
			propdata.y  = y;
			propdata.z  = z;
			propdata.rx = rx;
			propdata.ry = ry;
			propdata.rz = rz;
			status = false;
		}
	}
}
