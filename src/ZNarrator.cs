/*
 * Speaks text through the ZTts component on the same GameObject and reports whether it is still
 * speaking. initialize should run before speaking, because it initializes ZTts and sets the voice
 * defaults.
 */
using UnityEngine;

public class ZNarrator : MonoBehaviour {

	bool status;
    public bool wait;

	string voicetype;
	float voiceadjlevel;
	float voiceadjlpf;

	void Start () {
	}

	void Update () {
	}

	public void initialize(){
		voicetype = "en";
		voiceadjlevel = 1.0f;
		voiceadjlpf = 0.8f;
		GetComponent<ZTts>().initialize();
	}

	public void reset(){
	}

    public void clearStatus ( ) {
        status = false;
    }

    /// <summary>
    /// Stops any speech in progress as well as clearing wait.
    /// </summary>
    public void clearWaiting ( ) {
        ZTts ttsobj = GetComponent<ZTts> ();
        wait = false;
        ttsobj.Stop ();
    }

    public void Setvoice(string voicetype,float speed,float pitch,float volume,float adjlevel,float adjlpf){
		this.voicetype = voicetype;
		voiceadjlevel = adjlevel;
		voiceadjlpf = adjlpf;
		ZTts ttsobj = GetComponent<ZTts> ();
        ttsobj.SetVoice (voicetype,speed,pitch,volume,voiceadjlevel, voiceadjlpf);
	}

	public void Talk(string text,float speed){
		ZTts ttsobj = GetComponent<ZTts> ();
        ttsobj.Speak (text,speed);
        status = true;
    }

    /// <summary>
    /// Asks ZTts every time and overwrites status, so the result reflects the speech engine rather
    /// than what Talk set.
    /// </summary>
    public bool IsTalk() {
        ZTts ttsobj = GetComponent<ZTts>();
        status = ttsobj.IsSpeak ();
        return status;
    }
}
