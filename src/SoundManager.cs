using UnityEngine;

/// <summary>
/// Plays the short interface sounds ("click", "beep", "pistol") by name. Made once and kept across
/// scenes; the scripts reach it through instance.
/// </summary>
public class SoundManager : MonoBehaviour {

	public static SoundManager instance;

	public AudioSource audioSource;
	public AudioClip[] clips;

	void Awake() {
		instance = this;
	}

	/// <summary>
	/// Plays the clip of that name over any sound already playing; an unknown name plays nothing.
	/// </summary>
	public void Play(string name) {
		for (int i = 0; i < clips.Length; i++) {
			if (clips[i] != null && clips[i].name == name) {
				audioSource.PlayOneShot(clips[i]);
				return;
			}
		}
	}
}
