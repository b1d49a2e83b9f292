using System.Collections.Generic;
using UnityEngine;

namespace SelbeRio.Sound
{
	/// <summary>
	/// Plays the game's sounds; one manager on an object kept across scene loads.
	/// </summary>
	public class SoundManager : MonoBehaviour
	{
		private static SoundManager instance;

		private Dictionary<string, float> typeVolumes = new Dictionary<string, float>
		{
			{ SoundType.BACKGROUND, 1f },
			{ SoundType.SFX, 1f },
			{ SoundType.VOICE, 1f }
		};

		public static SoundManager getInstance()
		{
			if (instance == null)
			{
				GameObject holder = new GameObject("SoundManager");
				DontDestroyOnLoad(holder);
				instance = holder.AddComponent<SoundManager>();
			}
			return instance;
		}

		/// <summary>
		/// Stops and drops the previous game's sounds; the next getInstance makes a new manager.
		/// </summary>
		public static void reset()
		{
			if (instance == null)
			{
				return;
			}
			foreach (AudibleSound sound in instance.GetComponentsInChildren<AudibleSound>())
			{
				sound.Stop();
			}
			Destroy(instance.gameObject);
			instance = null;
		}

		public SoundClip addSound(AudioClip clip, string type)
		{
			return new SoundClip(clip, type);
		}

		/// <summary>
		/// Plays the clip on a new AudioSource at the type's volume times its RelativeVolume.
		/// </summary>
		public AudibleSound Play(SoundClip clip)
		{
			GameObject holder = new GameObject("AudibleSound");
			holder.transform.SetParent(transform);
			AudibleSound sound = holder.AddComponent<AudibleSound>();
			AudioSource source = holder.GetComponent<AudioSource>();
			source.clip = clip.clip;
			source.volume = typeVolumes[clip.type] * clip.RelativeVolume;
			sound.Play();
			return sound;
		}
	}
}
