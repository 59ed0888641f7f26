/*
 * Forwards voice settings, speech and playback calls to one TtsRTVoice component on the root
 * object. initialize creates that component if it is absent, and Update drives it every frame.
 */
using UnityEngine;

public class ZTts : MonoBehaviour
{
	TtsRTVoice ttsrtvoice;
	// for debug
	bool ttsIsReady;
	int voicetype;		// 0..rtvoice  1..yukkuri

	void Start() {
		voicetype = 0;
	}

	/// <summary>
	/// Must run before any other call, since every other call goes through ttsrtvoice.
	/// </summary>
	public void initialize() {
		if(transform.root.gameObject.GetComponent<TtsRTVoice>() == null) {
			transform.root.gameObject.AddComponent<TtsRTVoice>();
		}
		ttsrtvoice = transform.root.gameObject.GetComponent<TtsRTVoice>();

		ttsrtvoice.initialize();
	}

	public void SetVoice(string name, float rate, float pitch, float volume, float adjlevel, float adjlpf) {
		// The prefix test ignores case; for type 1 voices the calls below do nothing, IsSpeak
		// reports false and GetLipsync returns 0.
		if(name.ToLower().StartsWith("aquestalk:")) {
			voicetype = 1;
		} else {
			voicetype = 0;
		}
		if(voicetype != 1) {
			ttsrtvoice.SetVoice(name, rate, pitch, volume, adjlevel, adjlpf);
		}
	}

	public void Speak(string text, float speed) {
		if(voicetype != 1) {
			ttsrtvoice.Speak(text, speed);
		}
	}
	
	public bool IsSpeak() {
		if(voicetype == 1) {
			return false;
		} else {
			return ttsrtvoice.IsSpeak();
		}
	}
	
	public float GetLipsync() {
		if(voicetype == 1) {
			return 0;
		} else {
			return ttsrtvoice.GetLipsync();
		}
	}

	public void Pause() {
		if(voicetype != 1) {
			ttsrtvoice.Pause();
		}
	}

	public void Resume() {
		if(voicetype != 1) {
			ttsrtvoice.Resume();
		}
	}

	public void Stop() {
		if(voicetype != 1) {
			ttsrtvoice.Stop();
		}
	}

	void Speak_() {
		if(voicetype != 1) {
			ttsrtvoice.Speak_();
		}
	}

	void Update() {
		Speak_();
	}
}
