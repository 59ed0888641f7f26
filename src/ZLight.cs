/*
 * Configures the Light component on the same GameObject as a directional, point or spot light from
 * numbers passed by the caller. Each setter sets the type, color and intensity, places or aims the
 * transform as that type needs, then picks shadows from a string.
 */
using UnityEngine;

public class ZLight : MonoBehaviour {

	float vrate;
	bool status;

	public bool disable;

	float initx;
	float inity;
	float initz;
	float initrx;
	float initry;
	float initrz;
	float initscale;

	void Start () {
	}

	public void initialize(){
		reset ();
	}

	public void reset(){
	}
	

	void Update () {
	}

	public void Visible(bool onoff){
		GetComponent<Light> ().enabled = onoff;
	}

	/// <summary>
	/// A directional light uses only its direction, so position is left as it is. The vector is
	/// where the light points, so (0,-1,0) shines straight down.
	/// </summary>
	public void Flat(float r,float g,float b,float vx,float vy,float vz,float intensity,string shadow) {
		GetComponent<Light> ().type = LightType.Directional;
		transform.rotation = Quaternion.LookRotation (new Vector3 (vx, vy, vz));
		GetComponent<Light> ().color = new Color (r, g, b, 1);
		GetComponent<Light> ().intensity = intensity;
		// Shadows default to soft here, so an unrecognised string keeps soft shadows; only off,
		// on, soft and hard are matched.
		GetComponent<Light> ().shadows = LightShadows.Soft ;
		if (shadow == "off")
			GetComponent<Light> ().shadows = LightShadows.None;
		if (shadow == "on")
			GetComponent<Light> ().shadows = LightShadows.Soft ;
		if (shadow == "soft")
			GetComponent<Light> ().shadows = LightShadows.Soft ;
		if (shadow == "hard")
			GetComponent<Light> ().shadows = LightShadows.Hard ;

	}

	/// <summary>
	/// Point does not set a default shadow mode, so an unrecognised string leaves whatever the
	/// Light already had.
	/// </summary>
	public void Point(float r,float g,float b,float x,float y,float z,float intensity,float range,string shadow) {
		GetComponent<Light> ().type = LightType.Point;
		transform.position = new Vector3 (x, y, z);
		GetComponent<Light> ().color = new Color (r, g, b, 1);
		GetComponent<Light> ().intensity = intensity;
		GetComponent<Light> ().range = range;
		if (shadow == "off")
			GetComponent<Light> ().shadows = LightShadows.None;
		if (shadow == "on")
			GetComponent<Light> ().shadows = LightShadows.Soft ;
		if (shadow == "soft")
			GetComponent<Light> ().shadows = LightShadows.Soft ;
		if (shadow == "hard")
			GetComponent<Light> ().shadows = LightShadows.Hard ;
	}

	/// <summary>
	/// range is in world units and spotangle is the full cone angle in degrees, as Light.spotAngle
	/// uses.
	/// </summary>
	public void Spot(float r,float g,float b, float vx,float vy,float vz, float x,float y,float z,float intensity,float range,float spotangle,string shadow) {
		GetComponent<Light> ().type = LightType.Spot;
		transform.position = new Vector3 (x, y, z);
		transform.rotation = Quaternion.LookRotation (new Vector3 (vx, vy, vz));
		GetComponent<Light> ().color = new Color (r, g, b, 1);
		GetComponent<Light> ().intensity = intensity;
		GetComponent<Light> ().spotAngle = spotangle;
		GetComponent<Light> ().shadows = LightShadows.Soft ;
		GetComponent<Light> ().range = range;
		if (shadow == "off")
			GetComponent<Light> ().shadows = LightShadows.None;
		if (shadow == "on")
			GetComponent<Light> ().shadows = LightShadows.Soft ;
		if (shadow == "soft")
			GetComponent<Light> ().shadows = LightShadows.Soft;
        if (shadow == "hard")
            GetComponent<Light>().shadows = LightShadows.Hard;
	}

}
