/*
 * Plays sounds through one AudioSource: Awake registers the object as the static Instance and
 * loads the saved on/off flag, and PlaySound and PlayLoopSound do nothing while that flag is
 * false.
 */
using DG.Tweening;
using Messages;
using UnityEngine.UI;

namespace UnityEngine
{
	public class AudioObject : MonoBehaviour
	{
		private static AudioObject instance;

		[SerializeField] private AudioSource source;
		
		public AudioClip BUTTON_CLICK_SMALL;
		public AudioClip BUTTON_CLICK;
		public AudioClip PAWN_MOVE;
		public AudioClip PAWN_KILL;
		
		private bool playSound = true;

		private void Awake()
		{
			instance = this;
			SoundState = CommonLib.LocalStorageUtils.getBooleanValue("sound on/off");
		}

		private void OnDestroy()
		{
			// Instance is null after destruction, so callers should check it.
			instance = null;
		}

		public static AudioObject Instance => instance;

		/// <summary>
		/// Method specifically for playing the small UI button click sound
		/// Other sound clips can always be played using .PlaySound()
		/// </summary>
		public void PlayButtonClick()
		{
			PlaySound(BUTTON_CLICK_SMALL);
		}

		public void PlaySound(AudioClip clip)
		{
			if (playSound)
				source.PlayOneShot(clip);
		}

		public void PlayLoopSound(AudioClip clip)
		{
			if (playSound)
			{
				// A loop replaces the source's current clip; one-shot sounds share this source.
				source.clip = clip;
				source.loop = true;
				source.Play();
			}
		}

		public void StopSound()
		{
			source.Stop();
		}

		/// <summary>
		/// Turning sound off leaves an already playing loop running; StopSound ends it.
		/// </summary>
		public bool SoundState { set => playSound = value; }
	}
}
