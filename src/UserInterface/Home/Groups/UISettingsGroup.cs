/*
 * Settings panel that toggles sound, music and graphics quality through global managers and
 * refreshes its button visuals from their current state. Show with two callbacks stores them and
 * subscribes to audio state events. Hide unsubscribes and clears them, so the two calls must stay
 * paired. Reset asks for confirmation through a popup before clearing player data.
 */
using System;
using UnityEngine;
using Tortavel.ToolKit;
using Tortavel.ToolKit.UserInterface;
using Tortavel.Kubiko.UserInterface.Popups;
using Tortavel.Kubiko.Localisation;
using Tortavel.Kubiko.Audio;
using Tortavel.Kubiko.Settings;
using Tortavel.Kubiko.Data.PlayerData;
using Tortavel.Kubiko.Data.GameData;

namespace Tortavel.Kubiko.UserInterface.Home.Groups {
	public class UISettingsGroup : UIElementsGroup {

		[SerializeField] private UISprite _soundButtonIcon;
		[SerializeField] private UISprite _musicButtonIcon;
		[SerializeField] private UILabel _graphicsQualityButtonLabel;




		// Handlers
		private Action _closeHandler;
		private Action _showLanguageSelectionHandler;




		#region OnButtonClick handlers

		public void OnLocalisationButtonClick () {
			if (_showLanguageSelectionHandler != null) _showLanguageSelectionHandler();
		}

		public void OnResetButtonClick () {
			PopupManager.Instance.ShowResetGameConfirmPopup(OnResetGameConfirmation, null);
		}

		public void OnSoundButtonClick () {
			AudioManager.Instance.ToggleSound();
			UpdateAudioButtons();
		}

		public void OnMusicButtonClick () {
			AudioManager.Instance.ToggleMusic();
			UpdateAudioButtons();
		}

		/// <summary>
		/// The close handler is called before Hide because Hide sets it to null.
		/// </summary>
		public void OnBackButtonClick () {
			if (_closeHandler != null) _closeHandler();
			Hide();
		}

		public void OnGraphicsQualityButtonClick () {
			GlobalSettings.Instance.SetGraphicsQuality(!GlobalSettings.Instance.GraphicsQualityHigh);
			UpdateGraphicsQualityButtonLabel();
		}

		#endregion








		public float Show (Action CloseHandler, Action ShowLanguageSelectionHandler) {
			_closeHandler = CloseHandler;
			_showLanguageSelectionHandler = ShowLanguageSelectionHandler;
			return Show();
		}

		/// <summary>
		/// The buttons are refreshed each time the panel appears, since audio or quality settings
		/// may have changed while it was hidden.
		/// </summary>
		public override float Show () {
			CreateEventListeners();
			float delay = base.Show();
			UpdateAudioButtons();
			UpdateGraphicsQualityButtonLabel();

			return delay;
		}

		public override float Hide () {
			RemoveEventListeners();
			_closeHandler = null;
			_showLanguageSelectionHandler = null;
			return base.Hide();
		}




		private void UpdateAudioButtons () {
			// A disabled channel is dimmed to alpha 0.2 rather than hidden, so its button stays
			// clickable to re-enable it.
			_soundButtonIcon.alpha = (!AudioManager.Instance.IsSoundEnabled()) ? 0.2f : 1;
			_musicButtonIcon.alpha = (!AudioManager.Instance.IsMusicEnabled()) ? 0.2f : 1;
		}

		private void UpdateGraphicsQualityButtonLabel () {
			string labelID = (GlobalSettings.Instance.GraphicsQualityHigh) ? "LABEL_GRAPHICS_QUALITY_HIGH" : "LABEL_GRAPHICS_QUALITY_LOW";
			// The label is optional; without it, only the setting itself changes.
			if (_graphicsQualityButtonLabel != null) {
				_graphicsQualityButtonLabel.text = LocalisationManager.Instance.Get(labelID, LocalisationPages.Options);
			}
		}




		#region Event Listeners

		/// <summary>
		/// Sound and music events both route to the same refresh, so a change made outside this
		/// panel updates both icons.
		/// </summary>
		private void CreateEventListeners () {
			AudioManager.Instance.soundStateUpdate += OnSoundStateUpdate;
			AudioManager.Instance.musicStateUpdate += OnSoundStateUpdate;
		}

		private void RemoveEventListeners () {
			AudioManager.Instance.soundStateUpdate -= OnSoundStateUpdate;
			AudioManager.Instance.musicStateUpdate -= OnSoundStateUpdate;
		}

		private void OnResetGameConfirmation () {
			PlayerDataManager.Instance.Reset();
		}

		/// <summary>
		/// The status argument is ignored; both icons re-read their state from AudioManager.
		/// </summary>
		private void OnSoundStateUpdate (bool status) {
			UpdateAudioButtons();
		}

		#endregion
	}
}
