using System.Globalization;
using UnityEngine;

/// <summary>
/// Plays one audio clip and fades its volume along a decibel curve.
/// </summary>
public class ZSound : MonoBehaviour {

	bool statusPlay;
	bool statusFade;
	public bool waitPlay;
	public bool waitFade;

	//fade out
	float fadestart;			// fade start
	float fadeend;				// fade end
	float fadedstart;			// fade start...db value
	float fadedend;				// fade end...db value
	float fadet;				// current t
	float fadestep;				// t's step
	float fadedlevel;			// db value by t
	/// <summary>
	/// Fade-outs below -30 dB run in dB down to -30 dB for the first 60% of the time and then
	/// linearly to the target.
	/// </summary>
	bool  fadeoutmode;			// fade out mode...linear after level come to -30db
	float fadeTHRELEVEL;		// threshold level -30dB to 0 for fade out
	float fadeTHRE = 0.6f;		// threshold
	float fadeTHREDB = -30.0f;
	float fadetranslevel;		// db to linear

	public void reset() {

	}
	
	public void clearWaiting() {
		waitPlay = false;
		waitFade = false;
		GetComponentInParent<AudioSource>().Stop();
	}
	
	public void clearStatus() {
		statusPlay = false;
		statusFade = false;
	}


	void Start () {
		statusFade = false;
	}
	
	void Update () {
		fade_();
	}

	public void Play() {
		statusPlay = true;
		GetComponentInParent<AudioSource>().Play();
	}
	
	public bool IsPlay() {
		return GetComponentInParent<AudioSource>().isPlaying;
	}

	public void Stop() {
		GetComponentInParent<AudioSource>().Stop();
	}

	public void Pause() {
		GetComponentInParent<AudioSource>().Pause();
	}
	
	public void Resume() {
		GetComponentInParent<AudioSource>().UnPause ();
	}
	
	//level 0.0-1.0  ex. on=1.0  off=0.0
	public void Level(string level) {
		Level (convertSoundparameterToFloat(level));
	}
	public void Level(float level) {
		statusFade = false;
		GetComponentInParent<AudioSource>().volume = level;
	}

	//level 0.0-1.0
	public void Fade(string level, float timer) {
		Fade(convertSoundparameterToFloat(level), timer);
	}
	public void Fade(float level, float timer) {
		statusFade = true;
		fadestart = GetComponentInParent<AudioSource>().volume;
		fadeend = level;
		// Silence would give negative infinity in dB, so both ends are clamped at -80 dB.
		fadedstart = 20.0f * Mathf.Log10(fadestart);
		if( fadedstart < -80.0f ) fadedstart = -80.0f;	// 0.0f or small value
		fadedend = 20.0f * Mathf.Log10(fadeend);
		if( fadedend < -80.0f ) fadedend = -80.0f;		// 0.0f or small value
		fadet = 0.0f;
		// Progress advances by 1/timer per second; a zero timer makes the step infinite and ends
		// the fade on the next frame, at the target level.
		fadestep = 1.0f/timer;
		fadeoutmode = false;
		fadeTHRELEVEL = Mathf.Pow(10.0f, fadeTHREDB/20.0f);	// -30dB linear value
	}
	
	public bool IsFade() {
		return statusFade;
	}
	
	void fade_() {
		if(statusFade) {
			if( (fadestart>fadeend) && fadeend <= fadeTHRELEVEL && fadestart > fadeTHRELEVEL ) {	// fade out less than -30db
				fadeoutmode = true;
			}
			// Linear level where the dB segment ends, the start of the linear tail.
			fadedlevel = Mathf.Lerp(fadedstart, fadeTHREDB, fadeTHRE);
			fadetranslevel = Mathf.Pow(10.0f, fadedlevel/20.0f);
			if( fadet <= 1.0 ) {
				if(fadeoutmode) {
					if( fadet < fadeTHRE) {
						fadedlevel = Mathf.Lerp(fadedstart, fadeTHREDB, fadet);
						GetComponentInParent<AudioSource>().volume = Mathf.Pow(10.0f, fadedlevel/20.0f);
					}else {
						// Remaps t from 0.6..1 onto 0..1 for the linear tail, so its start matches
						// the dB curve's end.
						GetComponentInParent<AudioSource>().volume = Mathf.Lerp(fadetranslevel, fadeend, (fadet-fadeTHRE)/(1.0f-fadeTHRE));
					}
				}else {
					fadedlevel = Mathf.Lerp(fadedstart, fadedend, fadet);
					GetComponentInParent<AudioSource>().volume = Mathf.Pow(10.0f, fadedlevel/20.0f);
				}
				fadet += fadestep*Time.deltaTime;
			}else {
				// The fade ends on its target level.
				GetComponentInParent<AudioSource>().volume = fadeend;
				statusFade = false;
			}
		}
	}

	float convertSoundparameterToFloat(string soundparameter) {
		//		level = on..1.0, off..0.0, bg...-10db, other...-80..0db but 0-1.0
		float levelf = 0.0f;
		int db;
		if(soundparameter == "on") {
			levelf = 1.0f;
		} else if(soundparameter == "off") {
			levelf = 0.0f;
		} else if(soundparameter == "bg") {
			levelf = Mathf.Pow(10.0f, -10.0f/20.0f);
		} else if((db = soundparameter.IndexOf("dB")) != -1) {
			levelf = float.Parse(soundparameter.Substring(0, db), CultureInfo.InvariantCulture);
			levelf = Mathf.Pow(10.0f, levelf/20.0f);
		} else {
			// Anything unparsable is treated as silence.
			if(float.TryParse(soundparameter, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out levelf) == false){
				levelf = 0.0f;
			}
		}
		return levelf;
	}
}
