/*
 * Records when speech audio generation starts and finishes for each utterance UID, fed by the
 * speech library's Speaker events. Results are exposed through static lists and a static ready
 * flag. Subscriptions are added in OnEnable and removed in OnDisable.
 */
using UnityEngine;
using System.Collections.Generic;
using Crosstales.RTVoice;

public class ZTtsDB : MonoBehaviour
{
	static public bool rtvoiceready;

	//for rtvoice callback
	static List<string> dbUID;
	/// <summary>
	/// Kept in step with dbUID: the same index refers to the same utterance.
	/// </summary>
	static List<bool> dbIsDone;
	void Awake() {
		// Awake replaces the static lists, so entries left from any earlier instance are dropped.
		dbUID = new List<string>();
		dbIsDone = new List<bool>();
	}

	public void OnEnable() {
		Speaker.OnVoicesReady += onVoicesReady;
		Speaker.OnSpeakAudioGenerationStart += onSpeakAudioGenerationStart;
		Speaker.OnSpeakAudioGenerationComplete += onSpeakAudioGenerationComplete;
	}
	public void OnDisable() {
		Speaker.OnVoicesReady -= onVoicesReady;
		Speaker.OnSpeakAudioGenerationStart -= onSpeakAudioGenerationStart;
		Speaker.OnSpeakAudioGenerationComplete -= onSpeakAudioGenerationComplete;
	}

	private void onVoicesReady() {
		rtvoiceready = true;
	}

	private void onSpeakAudioGenerationStart(Crosstales.RTVoice.Model.Wrapper wrapper) {
		dbUID.Add (wrapper.Uid);
		dbIsDone.Add(false);
	}

	private void onSpeakAudioGenerationComplete(Crosstales.RTVoice.Model.Wrapper wrapper) {
		for(int i=0; i<dbUID.Count; i++) {
			if(wrapper.Uid == dbUID[i]) {
				dbIsDone[i] = true;
			}
		}
	}

	/// <summary>
	/// An unknown UID reports false, the same as an unfinished one.
	/// </summary>
	static public bool isTTSFinished(string uid) {
		for(int i=0; i<dbUID.Count; i++) {
			if(dbUID[i] == uid) {
				return dbIsDone[i];
			}
		}
		return false;
	}
	/// <summary>
	/// Removes the entries for uid; nothing else shrinks the lists.
	/// </summary>
	static public void clearUID(string uid) {
		for(int i=0; i<dbUID.Count; i++) {
			if(dbUID[i] == uid) {
				dbUID.RemoveAt(i);
				dbIsDone.RemoveAt(i);
			}
		}
	}

	void Start() {
	}
}
