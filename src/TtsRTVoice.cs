/*
 * Speaks text through the RTVoice Speaker and derives a lip-sync level from the audio it produces.
 * initialize starts a coroutine that waits for ZTtsDB to report the voice engine ready and copies
 * its voice list; until then SetVoice, Speak, Speak_ and Stop return at once. SetVoice picks a
 * voice by scoring comma-separated hints. Speak plays an utterance into a fresh AudioSource and,
 * once ZTtsDB marks it finished, decodes the clip into samples. Speak_ must then be called every
 * frame, since it updates the level returned by GetLipsync and tears the utterance down when
 * playback stops.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Crosstales.RTVoice.Util;

public class TtsRTVoice : MonoBehaviour
{
	/// <summary>
	/// Latest mouth-opening level, 0 to 1, computed by calcLipsync and read through GetLipsync.
	/// </summary>
	float lipsynclevel;
	AudioSource Source01;

	float coeffLPF;
	float levelAdj;

	bool statusSpeak;
	/// <summary>
	/// Whether the source was playing at the previous Speak_ call; cleanup waits for a
	/// playing-to-stopped change, so a clip that has not started yet is not destroyed.
	/// </summary>
	bool preisTalking;
	bool paused;

	List<Crosstales.RTVoice.Model.Voice> ttsvoice;
	int numvoice;
	Crosstales.RTVoice.Model.Voice voice;
	GameObject speechobject;

	float currrate, currpitch, currvolume;
	bool ttsIsReady = false;

	/// <summary>
	/// Decoded samples of the current clip; while this is null, calcLipsync reports 0.
	/// </summary>
	WWUtils.Audio.WAV wav;
	int Sampling_Rate;
	/// <summary>
	/// Frame counter that lets calcLipsync measure only one frame in every tb at high frame rates.
	/// </summary>
	int tobi;

	public float wc;
	float currAdjustVoiceLPF;
	float currAdjustVoiceLevel;

	public float audioLevel;
	float PreaudioLevel;
	float adjustLipsyncLevel;

	void OnDestroy()
	{
		if (Source01 != null)
		{
			UnityEngine.Object.DestroyImmediate(Source01.clip, false);
		}
		if (speechobject != null)
		{
			Destroy(speechobject);
		}
	}

	/// <summary>
	/// Must run before any other call: it sets the filter defaults that calcLipsync relies on even
	/// if SetVoice is never called, and it starts the wait for the voice list.
	/// </summary>
	public void initialize()
	{
		coeffLPF = 0.85f;
		levelAdj = 15f;

		currrate = currpitch = currvolume = 1.0f;
		statusSpeak = false;
		tobi = 0;
		PreaudioLevel = 0;
		audioLevel = 0;
		adjustLipsyncLevel = 1.0f;

		currAdjustVoiceLPF = coeffLPF;
		currAdjustVoiceLevel = levelAdj;

		StartCoroutine(waitforvoiceisready());
	}

	/// <summary>
	/// Polls once per frame; if the engine offers no voices, voice stays null but ttsIsReady still
	/// becomes true.
	/// </summary>
	IEnumerator waitforvoiceisready()
	{
		while (!ZTtsDB.rtvoiceready)
		{
			yield return null;
		}
		numvoice = Crosstales.RTVoice.Speaker.Voices.Count;
		ttsvoice = new List<Crosstales.RTVoice.Model.Voice>(numvoice);
		for (int i = 0; i < numvoice; i++)
		{
			ttsvoice.Add(Crosstales.RTVoice.Speaker.Voices[i]);
		}
		if (numvoice > 0)
		{
			voice = ttsvoice[0];
		}
		ttsIsReady = true;
		yield return null;
	}

	/// <summary>
	/// Classifies one hint and writes its canonical form to ret. For example "Japanese" gives type
	/// 0 and "ja-JP", "girl" gives 1 and "Female", and an unmatched "Voice7" gives 2 with the text
	/// as typed, case kept, for comparison against voice names.
	/// </summary>
	int calcTtstype(string arg, ref string ret)  //0:language 1:gender 2:ID 3:Age 
	{
		int type = 0;
		string tr = arg.ToLower();

		if (tr == "en-us")
		{
			type = 0;
			ret = "en-US";
		}
		else if (tr == "english" | tr == "en" | tr == "eng")
		{
			type = 0;
			ret = "en-US";
		}
		else if (tr == "ja-jp" | tr == "jp" | tr == "japanese" | tr == "ja")
		{
			type = 0;
			ret = "ja-JP";
		}
		else if (tr == "zh-cn" | tr == "zh" | tr == "chinese" | tr == "cn")
		{
			type = 0;
			ret = "zh-CN";
		}
		else if (tr == "sv-se" | tr == "sv" | tr == "swedish" | tr == "sw")
		{
			type = 0;
			ret = "sv-SE";
		}
		else if (tr == "fr-fr" | tr == "fr" | tr == "french" | tr == "fr")
		{
			type = 0;
			ret = "fr-FR";
		}
		else if (tr == "male" | tr == "man" | tr == "boy")
		{
			type = 1;
			ret = "Male";
		}
		else if (tr == "female" | tr == "woman" | tr == "lady" | tr == "girl" )
		{
			type = 1;
			ret = "Female";
		}
		else if (tr== "adult" | tr == "old" | tr == "elderly")
		{
			type = 3;
			ret = "Adult";
		}
		else if (tr == "young" | tr=="kid")
		{
			type = 3;
			ret = "Young";
		}
		else
		{
			type = 2;
			ret = arg;
		}
		return type;
	}

	public void SetVoice(string voicetype, float rate, float pitch, float volume, float adjlevel, float adjlpf)
	{
		if (!ttsIsReady) return;
		// With adjlevel 2 the gain becomes 2 × 15 = 30.
		currAdjustVoiceLevel = adjlevel * levelAdj;
		// Maps adjlpf to a smoothing factor: 1 keeps the base 0.85, 2 gives 1 − 0.15 / 1.85 ≈ 0.92
		// (smoother), and 0 gives 0 (no smoothing). The clamps keep the result within 0 to 1.
		currAdjustVoiceLPF = 1 - (1 - coeffLPF) / (coeffLPF * adjlpf + 1 - coeffLPF);
		if (currAdjustVoiceLPF < 0) currAdjustVoiceLPF = 0.0f;
		if (currAdjustVoiceLPF >= 1) currAdjustVoiceLPF = 1.0f;

		currrate = rate;
		currpitch = pitch;
		currvolume = volume;

		// Each hint fills one category, and a later hint of the same category replaces an earlier
		// one, so "female, en, ja" ends with Female and ja-JP.
		string[] voicetypes = voicetype.Split(new Char[] { ',' });

		int typeln = voicetypes.Length;
		int ttstype;
		string vcl = "";
		string langnm = "";
		string gendernm = "";
		string idnm = "";
		string agennm = "";
		for (int i = 0; i < typeln; i++)
		{
			ttstype = calcTtstype(voicetypes[i].Trim(), ref vcl);
			if (ttstype == 0)
			{
				langnm = vcl;
			}
			else if(ttstype == 1)
			{
				gendernm = vcl;
			}
			else if(ttstype == 2)
			{
				idnm = vcl;
			}
			else if(ttstype==3)
			{
				agennm = vcl;
			}
		}
		int bestscore=0;
		int best=0;
		int ln = ttsvoice.Count;
		// Scores each voice: exact name 100, culture 10, gender, age and a name substring of more
		// than three characters 1 each. Scanning from the end with a non-strict comparison means
		// ties go to the lowest index, and if nothing scores, voice 0 is used.
		for (int i = ln - 1; i >= 0; i--)
		{
			int score = 0;
			if (ttsvoice[i].Culture == langnm) score += 10;
			if ((gendernm == "Male") & (ttsvoice[i].Gender == Crosstales.RTVoice.Model.Enum.Gender.MALE)) score += 1;
			if ((gendernm == "Female") & (ttsvoice[i].Gender == Crosstales.RTVoice.Model.Enum.Gender.FEMALE)) score += 1;
		
			if (ttsvoice[i].Age == agennm) score += 1;
			if (ttsvoice[i].Name == idnm) score += 100;
			if (idnm.Length > 3)
			{
				if (ttsvoice[i].Name.IndexOf(idnm) != -1) score += 1;
			}
			if (bestscore <= score)
			{
				bestscore = score;
				best = i;
			}
		}
		// With no voices the voice is left as it was.
		if (ln > 0) voice = ttsvoice[best];
		adjustLipsyncLevel = 1.0f;
	}

	public void Speak(string text, float speed)
	{
		if (!ttsIsReady) return;
		float prate = 1.0f;
		// Empty text does nothing and leaves any current utterance playing.
		if (text == "") return;

		// Each utterance gets its own AudioSource object; Speak_ destroys it when playback ends,
		// and a new utterance ends the one still playing.
		if (speechobject != null)
		{
			UnityEngine.Object.DestroyImmediate(Source01.clip, false);
			Destroy(speechobject);
		}
		speechobject = new GameObject();
		speechobject.name = "TTSRtvoice";
		Source01 = speechobject.AddComponent<AudioSource>();

		// A speed of -1 uses the rate from SetVoice; either way ZTvmlengine.adjtalkspeed scales
		// it, so rate 1.2 with a factor of 1.5 speaks at 1.8.
		if (speed==-1)
		{
			prate = currrate;
		}else{
			prate = speed;
		}
		prate *= ZTvmlengine.adjtalkspeed;
		Source01.pitch = 1.0f;
		// getWavData polls ZTtsDB with the returned id. The voice's pitch goes to the Speaker as
		// currpitch, while the AudioSource itself plays at pitch 1.
		string ruid = Crosstales.RTVoice.Speaker.Speak(text, Source01, voice, true, prate, currpitch, currvolume, "", true);

		statusSpeak = true;
		paused = false;
		StartCoroutine(getWavData(ruid));
	}

	IEnumerator getWavData(string uid)
	{
		while (!ZTtsDB.isTTSFinished(uid))
		{
			yield return null;
		}
		ZTtsDB.clearUID(uid);
		// The finished clip is encoded to WAV bytes and parsed back, giving calcLipsync a
		// left-channel sample array to read at the playback position.
		byte[] wavdata = WavMaster.FromAudioClip(Source01.clip);
		wav = new WWUtils.Audio.WAV(wavdata);
	}

	public bool IsSpeak()
	{
		return statusSpeak;
	}

	public float GetLipsync()
	{
		return lipsynclevel;
	}

	/// <summary>
	/// Per-frame driver: updates the lip-sync level, then, on the first call that finds the source
	/// stopped after playing, frees the clip and object and clears IsSpeak. A paused voice is
	/// skipped entirely.
	/// </summary>
	public void Speak_()
	{
		if (!ttsIsReady) return;
		if (Source01 == null || paused) return;
		calcLipsync();
		if (!Source01.isPlaying && preisTalking)
		{
			UnityEngine.Object.DestroyImmediate(Source01.clip, false);
			Destroy(speechobject);
			statusSpeak = false;
		}
		preisTalking = Source01.isPlaying;
	}

	/// <summary>
	/// Holds the voice where it is; Speak_ leaves a paused voice alone until Resume.
	/// </summary>
	public void Pause()
	{
		if (Source01 == null || !Source01.isPlaying) return;
		Source01.Pause();
		paused = true;
	}

	public void Resume()
	{
		if (!paused) return;
		paused = false;
		Source01.UnPause();
	}

	/// <summary>
	/// Stops playback but keeps the speech object; the next Speak_ sees the stop and frees it.
	/// </summary>
	public void Stop()
	{
		if (!ttsIsReady) return;
		Crosstales.RTVoice.Speaker.Silence();
		paused = false;
		if (Source01 != null)
		{
			Source01.Stop();
		}
		statusSpeak = false;
	}

	/// <summary>
	/// Length of the analysis window in samples, scaled by Sampling_Rate / 44100 when that rate is
	/// set; for example 400 × 22050 / 44100 = 200.
	/// </summary>
	private int qSamples = 400;
    /// <summary>
    /// Takes the mean square of the window that starts at the current playback sample, clamps it to
    /// 1 and applies the gain, then runs a one-pole low-pass. The stored state is the input plus
    /// factor × the previous state, and the output is state × (1 − factor). With input 0.15 and
    /// factor 0.85 the output goes 0.0225, 0.0416, … toward 0.15.
    /// </summary>
    public void calcLipsync()
    {
		if (wav == null)
		{
			lipsynclevel = 0;
			return;

		}

		if (!Source01.isPlaying)
		{
			lipsynclevel = 0;
			return;
		}

		// At 144 fps, tb = 144 / 60 = 2, so a new level is measured every second frame and held in
		// between; below 120 fps every frame measures.
		int fps = 1;
		if (Time.deltaTime != 0)
		{
			fps = (int)(1.0f / Time.deltaTime);
		}
		int tb = 1;
        if (fps >= 120)
        {
            tb = fps / 60;
            if (tobi == 0)
            {
                int qsamp;
                if (Sampling_Rate != 0)
                {
                    qsamp = (qSamples * Sampling_Rate) / 44100;
                }
                else
                {
                    qsamp = qSamples;
                }
                // Seconds times sample rate gives the start sample; for example 1.5 s at 22050 Hz
                // is sample 33075.
                int offset = (int)(Source01.time * wav.Frequency);

                float audioLev = 0;
                int wavln = wav.LeftChannel.Length;
                for (int i = offset; i < (offset + qsamp); i++)
                {
                    if (i < wavln)
                        audioLev += wav.LeftChannel[i] * wav.LeftChannel[i];
                    else
                        break;
                }
                // Near the end of the clip fewer samples are summed, but the division is still by
                // qsamp, so the level tapers toward 0.
                audioLev = audioLev / qsamp;
                audioLevel = audioLev;
                var an_coeff = currAdjustVoiceLPF;
                if (audioLevel > 1.0f) audioLevel = 1.0f;
                audioLevel *= currAdjustVoiceLevel;
                audioLevel += an_coeff * PreaudioLevel;
                PreaudioLevel = audioLevel;
                audioLevel *= (1.0f - an_coeff);
                audioLevel *= adjustLipsyncLevel;
                if (audioLevel > 1.0f) audioLevel = 1.0f;
                lipsynclevel = audioLevel;
            }
        }
        else
        {
            int qsamp;
            if (Sampling_Rate != 0)
            {
                qsamp = (qSamples * Sampling_Rate) / 44100;
            }
            else
            {
                qsamp = qSamples;
            }
            int offset = (int)(Source01.time * wav.Frequency);

            float audioLev = 0;
            int wavln = wav.LeftChannel.Length;
            for (int i = offset; i < (offset + qsamp); i++)
            {
                if (i < wavln)
                    audioLev += wav.LeftChannel[i] * wav.LeftChannel[i];
                else
                    break;
            }
            audioLev = audioLev / qsamp;
            audioLevel = audioLev;

            var an_coeff = currAdjustVoiceLPF;
            if (audioLevel > 1.0f) audioLevel = 1.0f;
            audioLevel *= currAdjustVoiceLevel;

            audioLevel += an_coeff * PreaudioLevel;
            PreaudioLevel = audioLevel;
            audioLevel *= (1.0f - an_coeff);
            audioLevel *= adjustLipsyncLevel;
            if (audioLevel > 1.0f) audioLevel = 1.0f;
            lipsynclevel = audioLevel;
        }
        // tobi cycles through 0 … tb − 1, and only 0 measures.
        tobi++;
        if (tobi >= tb) tobi = 0;
    }
}
