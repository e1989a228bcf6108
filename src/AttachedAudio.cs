using UnityEngine;

/// <summary>
/// Keeps an AudioSource on the movie frame that cinemaController shows.
/// </summary>
public class AttachedAudio
{
	public AudioSource attachedAudioSource;
	public float fps;
	public float frameIndex;

	public void Sync()
	{
		attachedAudioSource.time = frameIndex / fps;
	}

	public void Play()
	{
		if (!attachedAudioSource.isPlaying)
		{
			attachedAudioSource.Play();
		}
	}
}
