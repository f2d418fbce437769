/*
 * Plays sound effects through one AudioSource on its object, reached through the static instance
 * that Awake sets. Both PlaySFX overloads do nothing before then or while MuteAudio is set, and a
 * positive delay waits in a coroutine before the sound plays.
 */
using System.Collections;
using UnityEngine;

// The scene's sound player: soundEffects holds the effects by index, MazeMainPanel.SFX_CHIME to SFX_MAZECOMPLETE.
public class AudioManager : MonoBehaviour
{
	public AudioClip[] soundEffects;
	public static bool MuteAudio;

	private static AudioManager instance;
	private AudioSource audioSource;

	void Awake()
	{
		instance = this;
		audioSource = gameObject.AddMissingComponent<AudioSource>();
	}

	public static void PlaySFX(int index, float volume, float delay)
	{
		if (instance != null)
		{
			PlaySFX(instance.soundEffects[index], volume, delay);
		}
	}

	public static void PlaySFX(AudioClip clip, float volume, float delay)
	{
		if (MuteAudio || instance == null)
		{
			return;
		}
		if (delay > 0f)
		{
			instance.StartCoroutine(instance.playAfterDelay(clip, volume, delay));
		}
		else
		{
			instance.audioSource.PlayOneShot(clip, volume);
		}
	}

	IEnumerator playAfterDelay(AudioClip clip, float volume, float delay)
	{
		yield return new WaitForSeconds(delay);
		// After the wait the call goes through PlaySFX again, so a mute set during the delay still
		// silences the sound.
		PlaySFX(clip, volume, 0f);
	}
}
