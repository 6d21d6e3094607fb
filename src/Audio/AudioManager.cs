/*
 * Keeps the sound and music switches in the player's save and mirrors them onto MasterAudio's mute
 * flags. Each toggle flips the stored value, saves at once, reapplies both mute flags, then tells
 * listeners the new state. The shared instance is created lazily on first use.
 */
using System;
using DarkTonic.MasterAudio;
using Tortavel.Kubiko.Data.PlayerData;

namespace Tortavel.Kubiko.Audio
{
	/// <summary>
	/// Sound and music switches. The state lives in the save and mutes the audio device.
	/// </summary>
	public class AudioManager
	{
		public event Action<bool> soundStateUpdate;
		public event Action<bool> musicStateUpdate;

		private static AudioManager instance;

		public static AudioManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new AudioManager();
				}
				return instance;
			}
		}

		public void ToggleSound()
		{
			bool enabled = !IsSoundEnabled();
			PlayerDataManager.Instance.Data.SetSoundState(enabled);
			PlayerDataManager.Instance.Save();
			ApplyAudioState();
			if (soundStateUpdate != null)
			{
				soundStateUpdate(enabled);
			}
		}

		public void ToggleMusic()
		{
			bool enabled = !IsMusicEnabled();
			PlayerDataManager.Instance.Data.SetMusicState(enabled);
			PlayerDataManager.Instance.Save();
			ApplyAudioState();
			if (musicStateUpdate != null)
			{
				musicStateUpdate(enabled);
			}
		}

		public bool IsSoundEnabled()
		{
			return PlayerDataManager.Instance.Data.GetSoundState();
		}

		public bool IsMusicEnabled()
		{
			return PlayerDataManager.Instance.Data.GetMusicState();
		}

		public void ApplyAudioState()
		{
			// Muted is the inverse of enabled; both flags are set on every call, so either toggle
			// brings the pair back in line with the save.
			MasterAudio.SoundsMuted = !IsSoundEnabled();
			MasterAudio.MusicMuted = !IsMusicEnabled();
		}
	}
}
