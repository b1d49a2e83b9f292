using UnityEngine;

namespace SelbeRio.Sound
{
	/// <summary>
	/// A clip registered with the SoundManager under a SoundType.
	/// </summary>
	public class SoundClip
	{
		public AudioClip clip;
		public string type;
		public float RelativeVolume = 1f;

		public SoundClip(AudioClip clip, string type)
		{
			this.clip = clip;
			this.type = type;
		}

		public AudibleSound Play()
		{
			return SoundManager.getInstance().Play(this);
		}
	}
}
