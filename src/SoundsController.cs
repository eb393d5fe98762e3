/*
 * Plays sound effects on one AudioSource in response to fill, clear and color-button events. Each
 * event handler records lastEvent and, for timed transitions, a soundStopTime. Update waits until
 * that time and then either switches from a one-shot clip to a looping bubble sound or stops
 * playback. Start loads all clips once into a name-keyed dictionary that the handlers look up.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundsController : MonoBehaviour {

	private Dictionary<string, AudioClip> soundsDic;
	private string lastEvent;
	/// <summary>
	/// -1 means no transition is pending. The field starts at 0, so the first Update only resets
	/// it.
	/// </summary>
	private float soundStopTime;
	private int splashStartNum = 1;
	private int splashEndNum = 34;
	
	public SoundsController() {
	}
	
	void Start() {
		soundsDic = new Dictionary<string, AudioClip>();
		AudioClip audioClip  = Resources.Load<AudioClip>("Sounds/bubble");
		soundsDic.Add("bubble", audioClip);
		audioClip  = Resources.Load<AudioClip>("Sounds/bubble2");
		soundsDic.Add("bubble2", audioClip);
		audioClip  = Resources.Load<AudioClip>("Sounds/clear");
		soundsDic.Add("clear", audioClip);
		audioClip  = Resources.Load<AudioClip>("Sounds/pop");
		soundsDic.Add("pop", audioClip);
		
		for(int i = splashStartNum; i <= splashEndNum; i ++) {
			string audioClipName = string.Empty;
			if(i < 10) {
				audioClipName += "0";
			}
			// Padding keeps two digits: i = 7 gives splash07, and i = 12 gives splash12.
			audioClipName = "splash" + audioClipName + i;
			audioClip  = Resources.Load<AudioClip>("Sounds/" + audioClipName);
			soundsDic.Add(audioClipName, audioClip);
		}
	}
	
	void Update() {
		if(soundStopTime != -1 && Time.realtimeSinceStartup >= soundStopTime) {
			soundStopTime = -1;
			AudioClip audioClip;
			if(lastEvent == "onFloodFillStarted") {
				audio.Stop();
				soundsDic.TryGetValue("bubble", out audioClip);
				audio.clip = audioClip;
				audio.loop = true;
				audio.Play();
			}
			else if(lastEvent == "onFloodFillEnded") {
				audio.Stop();
			}
			else if(lastEvent == "onClearStarted") {
				audio.Stop();
				soundsDic.TryGetValue("bubble2", out audioClip);
				audio.clip = audioClip;
				audio.loop = true;
				audio.Play();
			}
			else if(lastEvent == "onClearEnded") {
				audio.Stop();
			}
		}
	}
	
	public void onFloodFillStarted() {
		lastEvent = "onFloodFillStarted";
		audio.Stop();
		string audioClipName = "splash";
		// Random.value in [0, 1] times 33, rounded, plus 1 gives a number from 1 to 34 that
		// matches a loaded splash clip.
		int audioClipNum = (int)(Mathf.Round(Random.value * (splashEndNum - splashStartNum)) + splashStartNum);
		if(audioClipNum < 10) {
			audioClipName += "0";
		}
		audioClipName +=  audioClipNum;
		AudioClip audioClip;
		soundsDic.TryGetValue(audioClipName, out audioClip);
		audio.clip = audioClip;
		soundStopTime = Time.realtimeSinceStartup + audio.clip.length;
		audio.loop = false;
		audio.Play();
	}
	
	public void onFloodFillEnded() {
		lastEvent = "onFloodFillEnded";
		audio.loop = false;
		// Lets the current clip finish instead of cutting it off. The stop is scheduled for the
		// time left in the clip, and Update then stops playback for the Ended event.
		soundStopTime = Time.realtimeSinceStartup + audio.clip.length - audio.time;
	}
	
	public void onClearStarted() {
		lastEvent = "onClearStarted";
		audio.Stop();
		AudioClip audioClip;
		soundsDic.TryGetValue("clear", out audioClip);
		audio.clip = audioClip;
		soundStopTime = Time.realtimeSinceStartup + audio.clip.length;
		audio.loop = false;
		audio.Play();
	}
	
	public void onClearEnded() {
		lastEvent = "onClearEnded";
		audio.loop = false;
		soundStopTime = Time.realtimeSinceStartup + audio.clip.length - audio.time;
	}
	
	public void onColorButtonSelected() {
		// Sets no new stop time. A pending one still expires in Update but matches no branch, so
		// it does nothing.
		lastEvent = "onColorButtonSelected";
		audio.Stop();
		AudioClip audioClip;
		soundsDic.TryGetValue("pop", out audioClip);
		audio.clip = audioClip;
		audio.loop = false;
		audio.Play();
	}
}
