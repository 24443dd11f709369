/*
 * Plays effects through one shared source and runs one looping nitro sound whose volume Update
 * eases toward a target set by StartNitroSound and StopNitroSound; once faded to silence the
 * source stops. PlaySoundFxStatic reaches it without a reference.
 */
using UnityEngine;

/// <summary>
/// The game's sound effects, one clip a SoundType (clips[(int)type]), played once on fxSource,
/// and the looping nitro sound on nitroSource, faded in and out.
/// </summary>
public class SoundsCollection : MonoBehaviour
{
	public enum SoundType
	{
		Landing,
		LooseBag,
		JamBrake,
		JamHonk,
		NitroOn,
		NitroOff,
		Stunt,
		Screaming,
		Applaus,
		Liftoff,
		NewRecord,
		FinalJingle,
		LevelStart,
		OutOfFuel
	}

	public AudioClip[] clips;
	public AudioSource fxSource;
	public AudioClip nitroClip;
	public AudioSource nitroSource;
	public float nitroVolume = 1.0f;

	private float nitroTargetVolume = 0.0f;
	private float nitroFadeSpeed = 0.0f;

	public static void PlaySoundFxStatic(SoundType type)
	{
		SoundsCollection soundsCollection = FindObjectOfType(typeof(SoundsCollection)) as SoundsCollection;

		if (soundsCollection != null)
		{
			soundsCollection.PlaySoundFx(type);
		}
	}

	public void PlaySoundFx(SoundType type)
	{
		// clips must hold one clip per SoundType in enum order, or the index goes out of range.
		fxSource.PlayOneShot(clips[(int)type]);
	}

	public void StartNitroSound(float fadeTime)
	{
		if (nitroSource.isPlaying == false)
		{
			nitroSource.clip = nitroClip;
			nitroSource.loop = true;
			nitroSource.volume = 0.0f;
			nitroSource.Play();
		}

		FadeNitroTo(nitroVolume, fadeTime);
	}

	public void StopNitroSound(float fadeTime)
	{
		FadeNitroTo(0.0f, fadeTime);
	}

	private void FadeNitroTo(float volume, float fadeTime)
	{
		nitroTargetVolume = volume;
		// The speed always uses the full nitroVolume, so a fade over the whole range takes
		// fadeTime: volume 1 and fadeTime 0.5 move 2 a second, and fading down from 0.4 takes 0.2
		// s.
		nitroFadeSpeed = nitroVolume / fadeTime;
	}

	void Update()
	{
		if (nitroSource.volume == nitroTargetVolume) return;

		nitroSource.volume = Mathf.MoveTowards(nitroSource.volume, nitroTargetVolume, nitroFadeSpeed * Time.deltaTime);

		// Reaching 0 stops the source, so the next StartNitroSound plays the loop from its start.
		if (nitroSource.volume <= 0.0f)
		{
			nitroSource.Stop();
		}
	}
}
