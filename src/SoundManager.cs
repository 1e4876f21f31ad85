using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the scene's sound effects by name.
/// </summary>
public class SoundManager : MonoBehaviour
{
	public AudioSource audioSource;
	public List<AudioClip> clips;

	private static SoundManager instance;

	void Awake()
	{
		instance = this;
	}

	public static void PlaySFX(string name)
	{
		instance.audioSource.PlayOneShot(instance.clips.Find(clip => clip.name == name));
	}
}
