/*
 * Drives the in-game screen. It owns the permanent, gameplay-controls, pause, tutorial and
 * level-complete groups, tracks playing versus paused, and passes player requests outward through
 * the ExitToMenu, Undo and UseHint events. ShowPuzzleCompletionScreen sets _completed, which
 * nothing here clears; it keeps the undo button away and lets menu and restart skip their confirm
 * popups. Moving to the next level goes through ProcessNextLevelButtonClick, which may first show
 * a rate-me popup or a between-level ad and re-enters itself when they close. Sharing fades a
 * splash, then turns the UI camera off while a screenshot is taken and shared.
 */
using System;
using System.Collections;
using UnityEngine;
using Tortavel.ToolKit;
using Tortavel.ToolKit.UserInterface;
using Tortavel.Kubiko.API;
using Tortavel.Kubiko.Data;
using Tortavel.Kubiko.Audio;
using Tortavel.Kubiko.Settings;
using Tortavel.Kubiko.Localisation;
using Tortavel.Kubiko.Helpers;
using Tortavel.Kubiko.Data.GameData;
using Tortavel.Kubiko.Data.GameData.Models;
using Tortavel.Kubiko.Data.PlayerData;
using Tortavel.Kubiko.UserInterface.Game.Groups;
using Tortavel.Kubiko.UserInterface.Popups;

namespace Tortavel.Kubiko.UserInterface.Game
{
    public class UIGameScreenController : UIScreenController
    {
        [SerializeField]
        private UIElementsGroup _permanentGroup;

        [SerializeField]
        private UIElementsGroup _gameplayControlsGroup;

        [SerializeField]
        private UIElementsGroup _pauseMenuGroup;

        [SerializeField]
        private UITutorialGroup _tutorialGroup;

        [SerializeField]
        private UIPuzzleCompleteGroup _puzzleCompleteGroup;

        [SerializeField]
        private UISprite _soundButtonIcon;

        [SerializeField]
        private UISprite _musicButtonIcon;

        [SerializeField]
        private UIElement _undoButton;

        [SerializeField]
        private Camera _nguiCamera;

        [SerializeField]
        private UISprite _photoSplash;

        [SerializeField]
        private UILabel _rotationsLabel;

        [SerializeField]
        private UILabel _rotationsLabelHint;

        [SerializeField]
        private AndroidScreenshot _screenshotTaker;

        /// <summary>
        /// Each event is raised only when it has subscribers.
        /// </summary>
        public event Action ExitToMenu;
        public event Action Undo;
        public event Action UseHint;

        /// <summary>
        /// Supplied by ShowPuzzleCompletionScreen and called once no rate popup or ad is pending.
        /// </summary>
        private Action _showNextLevelHandler = null;
        /// <summary>
        /// Read by the Android back button to choose between pausing and leaving.
        /// </summary>
        private State _state = State.Playing;
        /// <summary>
        /// Set while a between-level ad is showing, so repeated next-level clicks are ignored until
        /// it closes.
        /// </summary>
        private bool _blockNextLevelButton = false;

        private bool _completed = false;

        private Popup _processingPopup;

        private bool _shareInProgress = false;

        /// <summary>
        /// Kept as the enumerator so this exact shake loop can be passed to StopCoroutine later.
        /// </summary>
        private IEnumerator _shakeRotationsLabelAnimation = null;
        private IEnumerator _rotationsLeftHintAnimation = null;

        #region Life cycle

        /// <summary>
        /// Group setup runs only on the first Init; base.Init and the analytics screen log run on
        /// every call. Only the permanent and gameplay-controls groups are registered with
        /// AddGroup. The pause, tutorial and completion groups are initialised and shown or hidden
        /// by hand in this class.
        /// </summary>
        protected override void Init()
        {
            if (!Initialized)
            {
                // The undo button starts hidden and appears only through ShowUndoButton.
                _undoButton.Init(false);
                _undoButton.Hide();

                AddGroup(_permanentGroup);
                AddGroup(_gameplayControlsGroup);
                _pauseMenuGroup.Init();

                _tutorialGroup.Init();
                _puzzleCompleteGroup.Init();

                _pauseMenuGroup.Hide();
            }
            base.Init();

            APIManager.Instance.Analytics.LogScreen(LogScreens.Game);
        }

        protected override void Cycle(float deltaTime)
        {
            base.Cycle(deltaTime);

            // The completion group is not registered through AddGroup, so it is advanced here; its
            // counters move only because of this call.
            _puzzleCompleteGroup.Cycle(deltaTime);
        }

        protected override void Destroy()
        {
            // Drops the next-level callback so it can't be invoked after the screen is destroyed.
            _showNextLevelHandler = null;

            base.Destroy();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Sets _completed first. From then on, ShowUndoButton does nothing, and the menu and
        /// restart buttons act without confirmation. When the tutorial manager asks for it, the
        /// sharing tutorial appears 3 s later.
        /// </summary>
        public void ShowPuzzleCompletionScreen(int seconds, int stars, int score, int rotations, string levelName, Action ShowNextLevelHandler)
        {
            _completed = true;
            _showNextLevelHandler = ShowNextLevelHandler;
            _gameplayControlsGroup.Hide();
            _undoButton.Hide();
            _puzzleCompleteGroup.Show(stars, score, seconds, rotations, levelName);

            _tutorialGroup.HideVisibleTutorial();

            if (TutorialManager.Instance.DisplaySharingSuggestion())
            {
                StartCoroutine(ShowTutorialWithDelay(3.0f, TutorialManager.SharingTutorial));
            }
        }

        public void ShowControlsTutorial(int tutorial)
        {
            _tutorialGroup.Show(tutorial);
        }

        public void ShowUndoButton()
        {
            // The button is not shown once the level is completed, even if the game logic asks for
            // it.
            if (!_undoButton.Visible && !_completed)
            {
                _undoButton.Show();
            }
        }

        public void HideUndoButton()
        {
            if (_undoButton.Visible)
            {
                _undoButton.Hide();
            }
        }

        public void EnableRotationsNumber()
        {
            _rotationsLabel.gameObject.SetActive(true);
            _rotationsLabelHint.alpha = 0.0f;
        }

        /// <summary>
        /// The previous value is read back from the label text; text that can't be parsed counts as
        /// 0, so setting 0 on a blank label changes nothing. A changed value pops the label to 1.6x
        /// for 0.1 s, then back over 0.9 s. Any running shake is stopped, and a new one starts for
        /// values below 3: going from 3 to 2 starts shaking after 1 s.
        /// </summary>
        public void SetRotationsNumber(int rotations, bool showHint)
        {
            int prevValue = 0;
            int.TryParse(_rotationsLabel.text, out prevValue);

            if (prevValue != rotations)
            {
                _rotationsLabel.text = rotations.ToString();
                StartCoroutine(ScaleRotationsLabel(0.1f, 0.9f));

                if (_shakeRotationsLabelAnimation != null)
                {
                    StopCoroutine(_shakeRotationsLabelAnimation);
                    _shakeRotationsLabelAnimation = null;
                }
                if (rotations < 3)
                {
                    _shakeRotationsLabelAnimation = ShakeRotationsLabel(1.0f);
                    StartCoroutine(_shakeRotationsLabelAnimation);
                }
            }
        }

        #endregion

        #region UI callbacks

        public void OnPauseButtonClick()
        {
            // Covers the game with the overlay and refreshes the audio icons before the pause menu
            // appears.
            ShowOverlay();

            UpdateAudioButtons();

            _state = State.Pause;
            _pauseMenuGroup.Show();
        }

        public void OnUndoButtonClick()
        {
            if (Undo != null)
            {
                Undo();
            }
        }

        /// <summary>
        /// The popup gets the price from GlobalSettings and the current coin balance; the actual
        /// charge happens in OnHintPopupConfirm.
        /// </summary>
        public void OnHintButtonClick()
        {
            int hintPrice = GlobalSettings.Instance.HintPrice;
            PopupManager.Instance.ShowPopupHintUseConfirm(
                () => { OnHintPopupConfirm(); },
                null,
                "POPUP_HINT_USE_HEADER",
                hintPrice,
                PlayerDataManager.Instance.Wallet.Coins
            );
        }

        public void OnContinueButtonClick()
        {
            HideOverlay();
            _pauseMenuGroup.Hide();
            _state = State.Playing;
        }

        /// <summary>
        /// Once the level is completed, the exit happens without a popup. Otherwise the popup's
        /// accept runs OnPuzzleExitConfirm and its cancel does nothing.
        /// </summary>
        public void OnMenuButtonClick()
        {
            if (_completed)
            {
                OnPuzzleExitConfirm();
            }
            else
            {
                PopupManager.Instance.ShowLevelQuitConfirmPopup(() =>
                {
                    OnPuzzleExitConfirm();
                }, null);
            }
        }

        /// <summary>
        /// Same rule as the menu button: confirmation is asked only while the level is unfinished.
        /// </summary>
        public void OnRestartButtonClick()
        {
            if (_completed)
            {
                OnRestartConfirm();
            }
            else
            {
                PopupManager.Instance.ShowRestartConfirmPopup(() =>
                {
                    OnRestartConfirm();
                }, null);
            }
        }

        public void OnSoundButtonClick()
        {
            AudioManager.Instance.ToggleSound();
            UpdateAudioButtons();
        }

        public void OnMusicButtonClick()
        {
            AudioManager.Instance.ToggleMusic();
            UpdateAudioButtons();
        }

        /// <summary>
        /// Ignored while a share is already running, so only one screenshot sequence is in flight.
        /// </summary>
        public void OnShareButtonClick()
        {
            if (!_shareInProgress)
            {
                StartCoroutine(ShareImage());
            }
        }

        public void OnNextLevelButtonClick()
        {
            ProcessNextLevelButtonClick(false);
        }

        #endregion

        #region Feature methods

        /// <summary>
        /// Runs when the between-level ad closes. It removes the processing popup, unblocks the
        /// button and runs the next-level flow again, so the rate and ad checks are made again
        /// before the handler runs.
        /// </summary>
        private void OnInterstitialClosed()
        {
            if (_processingPopup != null)
            {
                _processingPopup.Hide();
                _processingPopup = null;
            }
            _blockNextLevelButton = false;
            ProcessNextLevelButtonClick(false);
        }

        /// <summary>
        /// Unsubscribes first so each popup triggers the flow only once. skipAds is true, so no ad
        /// follows straight after the rate popup.
        /// </summary>
        private void OnRatePopupClosed(UIElementsGroup popup)
        {
            popup.Closed -= OnRatePopupClosed;
            ProcessNextLevelButtonClick(true);
        }

        /// <summary>
        /// Sound and music changes both go to OnSoundStateUpdate. Each subscription here is undone
        /// in RemoveEventListeners, and the two lists must stay in step.
        /// </summary>
        protected override void CreateEventListeners()
        {
            base.CreateEventListeners();

            APIManager.Instance.AdsMediation.InterstitialClosed += OnInterstitialClosed;
            AudioManager.Instance.soundStateUpdate += OnSoundStateUpdate;
            AudioManager.Instance.musicStateUpdate += OnSoundStateUpdate;
        }

        protected override void RemoveEventListeners()
        {
            base.RemoveEventListeners();

            APIManager.Instance.AdsMediation.InterstitialClosed -= OnInterstitialClosed;
            AudioManager.Instance.soundStateUpdate -= OnSoundStateUpdate;
            AudioManager.Instance.musicStateUpdate -= OnSoundStateUpdate;
        }

        private void OnPuzzleExitConfirm()
        {
            if (ExitToMenu != null)
            {
                ExitToMenu();
            }
        }

        private void OnRestartConfirm()
        {
            Restart();
        }

        /// <summary>
        /// The charge uses the price of the simple hint from the game data. UseHint is raised only
        /// when UseCoins reports success; otherwise the store's not-enough-coins popup appears.
        /// </summary>
        private void OnHintPopupConfirm()
        {
            var hint = GameDataManager.Instance.GetHintWithType(HintType.Simple);
            int hintPrice = hint.price;

            if (PlayerDataManager.Instance.Wallet.UseCoins(hintPrice))
            {
                if (UseHint != null)
                {
                    UseHint();
                }
            }
            else
            {
                APIManager.Instance.Store.ShowNotEnoughCoinsPopup();
            }
        }

        /// <summary>
        /// The flag is ignored; both icons are re-read from AudioManager.
        /// </summary>
        private void OnSoundStateUpdate(bool status)
        {
            UpdateAudioButtons();
        }

        /// <summary>
        /// Clears the share flag and turns the UI camera back on. It then builds the share text by
        /// formatting the localised message with the short share URL as its first argument.
        /// </summary>
        private void OnScreenshotReady(string path)
        {
            _shareInProgress = false;

            if (_nguiCamera != null)
            {
                _nguiCamera.enabled = true;
                string text = LocalisationManager.Instance.Get("POPUP_SHARE_LEVEL_MESSAGE", LocalisationPages.Popups);
                text = string.Format(text, GlobalSettings.Instance.ShareURLShort);

                Debug.Log("OnScreenshotReady: " + text);

                StartCoroutine(ShareImageWithDelay(path, text, 0.1f));
            }
        }

        private void OnSharingFinishedWithActivityTypeEvent(String media)
        {
            APIManager.Instance.Analytics.LogLevelShare(media);
        }

        /// <summary>
        /// Back while playing opens the pause menu, and back while paused acts like the menu
        /// button. The event is always reported as handled.
        /// </summary>
        protected override bool OnAndroidBackButton()
        {
            bool interceptEvent = true;
            switch (_state)
            {
                case State.Playing:
                    OnPauseButtonClick();
                    break;
                case State.Pause:
                    OnMenuButtonClick();
                    break;
            }

            return interceptEvent;
        }

        private void UpdateAudioButtons()
        {
            // Enabled shows the icon at full opacity, disabled at 0.2.
            _soundButtonIcon.alpha = (AudioManager.Instance.IsSoundEnabled()) ? 1.0f : 0.2f;
            _musicButtonIcon.alpha = (AudioManager.Instance.IsMusicEnabled()) ? 1.0f : 0.2f;
        }

        /// <summary>
        /// Checks in a fixed order and takes at most one step per call: a rate-me popup first, then
        /// a between-level ad unless skipAds is set, and only when neither applies, the stored
        /// next-level handler. Both detours call back into this method when they close. If
        /// DisplayPopup returns null, the click ends with no further step.
        /// </summary>
        private void ProcessNextLevelButtonClick(bool skipAds)
        {
            if (_blockNextLevelButton)
            {
                return;
            }

            if (RateMeController.Instance.ShouldDisplayPopup())
            {
                PopupRateMe popup = RateMeController.Instance.DisplayPopup(LogScreens.Game);
                if (popup != null)
                {
                    popup.Closed += OnRatePopupClosed;
                }
            }
            else if (APIManager.Instance.AdsMediation.ShouldDisplayBetweenLevelAd() && !skipAds)
            {
                // Blocks further clicks, and the processing popup stays up until
                // OnInterstitialClosed hides it.
                _blockNextLevelButton = true;
                _processingPopup = PopupManager.Instance.ShowProcessingPopup();
                APIManager.Instance.AdsMediation.ShowBetweenLevelAd();
            }
            else if (_showNextLevelHandler != null)
            {
                _showNextLevelHandler();
            }
        }

        protected override bool InitOnStart
        {
            get { return false; }
        }

        #endregion

        #region iEnumerators

        IEnumerator ShowTutorialWithDelay(float delay, int tutorial)
        {
            yield return new WaitForSeconds(delay);

            ShowControlsTutorial(tutorial);
        }

        IEnumerator SwitchBackUI(float delay)
        {
            yield return new WaitForSeconds(delay);

            if (_nguiCamera != null)
            {
                _nguiCamera.enabled = true;
            }
        }

        /// <summary>
        /// Sets the splash to 0.8 alpha and fades it to 0 over 1 s; iTween calls
        /// OnSplashAlphaUpdate by name on this GameObject at each step. After the fade, the UI
        /// camera is disabled while the screenshot taker gets the localised share message.
        /// SwitchBackUI turns the camera back on 0.5 s later, and the share flag clears after 0.2
        /// s.
        /// </summary>
        IEnumerator ShareImage()
        {
            _shareInProgress = true;

            float duration = 1.0f;
            if (_photoSplash != null)
            {
                Debug.Log("Play audio effect here");

                _photoSplash.alpha = 0.8f;
                iTween.ValueTo(gameObject, iTween.Hash(
                    "from", 0.8f,
                    "to", 0.0f,
                    "time", duration,
                    "easetype", iTween.EaseType.easeOutQuad,
                    "onupdate", "OnSplashAlphaUpdate"));
            }

            yield return new WaitForSeconds(duration);

            if (_nguiCamera != null)
            {
                _nguiCamera.enabled = false;
                Debug.Log("OnShareButtonClick");

                if (_screenshotTaker != null)
                {
                    string link = LocalisationManager.Instance.Get("POPUP_SHARE_LEVEL_MESSAGE", LocalisationPages.Popups);
                    link = string.Format(link, GlobalSettings.Instance.ShareURLShort);

                    _screenshotTaker.TakeAndShareScreenShot(link);
                }

                StartCoroutine(SwitchBackUI(0.5f));
                yield return new WaitForSeconds(0.2f);

                _shareInProgress = false;
            }
        }

        IEnumerator ShareImageWithDelay(string path, string text, float delay)
        {
            yield return new WaitForSeconds(delay);
        }

        /// <summary>
        /// Target of the iTween onupdate callback in ShareImage; it must keep this name and a
        /// single float parameter.
        /// </summary>
        void OnSplashAlphaUpdate(float alpha)
        {
            _photoSplash.alpha = alpha;
        }

        /// <summary>
        /// Pop effect: a linear scale to 1.6x over the first duration, then back to 1x over the
        /// second with iTween's default ease.
        /// </summary>
        IEnumerator ScaleRotationsLabel(float scaleUpDuration, float scaleDownDuration)
        {
            iTween.ScaleTo(_rotationsLabel.gameObject, iTween.Hash(
                "scale", Vector3.one * 1.6f,
                "time", scaleUpDuration,
                "easetype", iTween.EaseType.linear));

            yield return new WaitForSeconds(scaleUpDuration);

            iTween.ScaleTo(_rotationsLabel.gameObject, iTween.Hash(
                "scale", Vector3.one,
                "time", scaleDownDuration));
        }

        /// <summary>
        /// Repeats forever: a 1 s, 10 degree shake around Z with a quick 1.3x pop, then a 2 s wait,
        /// so one cycle lasts 2.1 s. It ends only through StopCoroutine in SetRotationsNumber or
        /// when the behaviour's coroutines stop.
        /// </summary>
        IEnumerator ShakeRotationsLabel(float delay)
        {
            yield return new WaitForSeconds(delay);

            while (true)
            {
                iTween.ShakeRotation(_rotationsLabel.gameObject, iTween.Hash(
                    "amount", new Vector3(0.0f, 0.0f, 10.0f),
                    "time", 1.0f));
                iTween.ScaleTo(_rotationsLabel.gameObject, iTween.Hash(
                    "scale", Vector3.one * 1.3f,
                    "time", 0.1f,
                    "easetype", iTween.EaseType.linear));

                yield return new WaitForSeconds(0.1f);

                iTween.ScaleTo(_rotationsLabel.gameObject, iTween.Hash(
                    "scale", Vector3.one,
                    "time", 0.5f));

                yield return new WaitForSeconds(2.0f);
            }
        }

        /// <summary>
        /// Slides the hint from local y 0 to -70 over 1 s, holds 1.5 s, then slides back over 0.5
        /// s. Alpha follows the position as y / -70, so at y = -35 the hint is half visible. Each
        /// loop polls once per frame for its duration, and alpha is forced to 0 at the end.
        /// </summary>
        IEnumerator ShowRotationsNumberHint()
        {
            Transform hintTransform = _rotationsLabelHint.transform;
            _rotationsLabelHint.alpha = 0.0f;
            hintTransform.localPosition = Vector3.zero;
            iTween.MoveTo(_rotationsLabelHint.gameObject, iTween.Hash(
                "position", new Vector3(0.0f, -70.0f, 0.0f),
                "islocal", true,
                "time", 1.0f,
                "easetype", iTween.EaseType.easeOutExpo));
            float timer = 1.0f;
            while (timer >= 0.0f)
            {
                float percents = hintTransform.localPosition.y / -70.0f;
                _rotationsLabelHint.alpha = percents;
                timer -= Time.deltaTime;
                yield return null;
            }

            yield return new WaitForSeconds(1.5f);

            iTween.MoveTo(_rotationsLabelHint.gameObject, iTween.Hash(
                "position", new Vector3(0.0f, 0.0f, 0.0f),
                "islocal", true,
                "time", 0.5f,
                "easetype", iTween.EaseType.easeInExpo));

            timer = 0.5f;
            while (timer >= 0.0f)
            {
                float percents = hintTransform.localPosition.y / -70.0f;
                _rotationsLabelHint.alpha = percents;
                timer -= Time.deltaTime;
                yield return null;
            }

            _rotationsLabelHint.alpha = 0;
        }

        /// <summary>
        /// Reloads the current scene only after the duration Hide returns, so the hide animation
        /// finishes first.
        /// </summary>
        private void Restart()
        {
            float duration = Hide();
            StartCoroutine(RestartWithDelay(duration));
        }

        IEnumerator RestartWithDelay(float delay)
        {
            yield return new WaitForSeconds(delay);
            Application.LoadLevel(Application.loadedLevel);
        }

        #endregion

        #region Inner types

        /// <summary>
        /// _state starts as Playing, and only the pause and continue buttons change it.
        /// </summary>
        private enum State
        {
            Playing = 1,
            Pause = 2,
        }

        #endregion
    }
}
