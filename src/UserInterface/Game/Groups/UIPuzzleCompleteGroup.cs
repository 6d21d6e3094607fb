/*
 * Runs the level-complete panel. Show fills the labels, picks a header text and sets the stars,
 * then schedules coroutines that later start the score, time and rotation counters, hide the
 * header, pulse the next-level button and slide the results panel down. The counting itself
 * happens in Cycle, which the owner must call every frame; the coroutines only raise the _animate
 * flags and set each counter's duration. Whether the results panel is up or down is kept in _up,
 * and the player can toggle it, which also cancels the pending automatic slide.
 */
using UnityEngine;
using System;
using System.Collections;
using Tortavel.ToolKit.UserInterface;
using Tortavel.Kubiko.Localisation;

namespace Tortavel.Kubiko.UserInterface.Game.Groups
{
    public class UIPuzzleCompleteGroup : UIElementsGroup
    {
        [SerializeField]
        private UIElement _headerElement;

        [SerializeField]
        private UILabel _header;

        [SerializeField]
        private UILabel _levelName;

        [SerializeField]
        private UILabel _score;

        [SerializeField]
        private UILabel _time;

        [SerializeField]
        private UILabel _rotations;

        [SerializeField]
        private UISprite _star1;

        [SerializeField]
        private UISprite _star2;

        [SerializeField]
        private UISprite _star3;

        [SerializeField]
        private UIElement _resultsShift;

        [SerializeField]
        private GameObject _nextLevelButton;

        [SerializeField]
        private UISprite _shareButtonIcon;

        /// <summary>
        /// Show picks the iOS name on iPhone players and the Android name on every other platform.
        /// </summary>
        [SerializeField]
        private string _shareIconIOS = "icon_share_ios";

        [SerializeField]
        private string _shareIconAndroid = "icon_share_android";

        /// <summary>
        /// The score counter starts at maxScore and counts down to the real score. The speed
        /// constants are units per second used to derive each counter's duration, which maxDuration
        /// caps.
        /// </summary>
        private const int maxScore = 500;
        private const float scoreSpeed = 500.0f;
        private const float timerSpeed = 20.0f;
        private const float stepsSpeed = 16.0f;
        private const float maxDuration = 2.0f;

        /// <summary>
        /// Static, so the last header index is shared by every instance and across Shows, and the
        /// next completion can avoid repeating the same header.
        /// </summary>
        private static int _previousHeaderIndex = -1;

        private bool _up;
        /// <summary>
        /// Handle of the pending automatic slide-down, kept so a toggle click can cancel it.
        /// </summary>
        private Coroutine _moveDownCoroutine;
        private int _scoreValue;
        private int _secondsValue;
        private int _rotationsValue;

        private bool _animateScore;
        private bool _animateTime;
        private bool _animateSteps;

        float _scoreTimer;
        float _timeTimer;
        float _stepsTimer;

        float _scoreTimerDuration;
        float _timeTimerDuration;
        float _stepsTimerDuration;

        #region Life cycle

        public override void Cycle(float deltaTime)
        {
            // With a score of 300 and half the duration gone, this shows 500 - 200 * 0.5 = 400.
            // Once the ratio passes 1 it is clamped and the flag cleared, so the last update
            // prints the exact final value.
            if (_animateScore)
            {
                _scoreTimer += deltaTime;
                float percents = _scoreTimer / _scoreTimerDuration;
                if (percents > 1.0f)
                {
                    _animateScore = false;
                    percents = 1.0f;
                }
                _score.text = String.Format("{0:n0}", Mathf.FloorToInt(maxScore - (maxScore - _scoreValue) * percents));
            }
            // Counts up from zero; TimeSpan splits the seconds, so 75 seconds shows as 01:15.
            if (_animateTime)
            {
                _timeTimer += deltaTime;
                float percents = _timeTimer / _timeTimerDuration;
                if (percents > 1.0f)
                {
                    _animateTime = false;
                    percents = 1.0f;
                }
                TimeSpan t = new TimeSpan(0, 0, Mathf.FloorToInt(_secondsValue * percents));
                _time.text = String.Format("{0:00}:{1:00}", t.Minutes, t.Seconds);
            }
            // Floored, so the label reaches the final number only when the ratio hits 1.
            if (_animateSteps)
            {
                _stepsTimer += deltaTime;
                float percents = _stepsTimer / _stepsTimerDuration;
                if (percents > 1.0f)
                {
                    _animateSteps = false;
                    percents = 1.0f;
                }
                _rotations.text = Mathf.FloorToInt(_rotationsValue * percents).ToString();
            }

            base.Cycle(deltaTime);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// The arguments are only stored here; nothing counts until StartAnimation raises its flags
        /// 1.25 s later.
        /// </summary>
        public void Show(int stars, int score, int seconds, int rotations, string levelName)
        {
            if (_shareButtonIcon != null)
            {
                _shareButtonIcon.spriteName = (Application.platform == RuntimePlatform.IPhonePlayer) ? _shareIconIOS : _shareIconAndroid;
            }

            // Picks header variant 0 to 3 that differs from the previous one, giving up after ten
            // tries. If every try repeats the previous index, the header keeps its old text.
            int tries = 0;
            int headerIndex = 0;
            bool done = false;
            while (!done && tries < 10)
            {
                tries++;
                headerIndex = UnityEngine.Random.Range(0, 4);
                if (headerIndex != _previousHeaderIndex)
                {
                    string key = "LABEL_LEVEL_COMPLETED_" + headerIndex;
                    _header.text = LocalisationManager.Instance.Get(key, LocalisationPages.Game);
                    _previousHeaderIndex = headerIndex;
                    done = true;
                }
            }

            // Only the second and third stars are toggled: fewer than 3 stars hides the third, and
            // fewer than 2 hides the second.
            _star3.alpha = ((stars < 3) ? 0 : 1);
            _star2.alpha = ((stars < 2) ? 0 : 1);
            _scoreValue = score;
            _secondsValue = seconds;
            _rotationsValue = rotations;
            Debug.Log("Score: " + _scoreValue + ", seconds: " + _secondsValue + ", rotations: " + _rotationsValue);
            _levelName.text = levelName;
            // Start values, so the labels don't flash the final numbers before Cycle animates
            // them.
            _score.text = maxScore.ToString();
            TimeSpan t = new TimeSpan(0, 0, 0);
            _time.text = String.Format("{0:00}:{1:00}", t.Minutes, t.Seconds);
            _rotations.text = "0";

            float duration = base.Show();

            _up = true;
            _resultsShift.Init(false);

            // All delays count from this call: counters start at 1.25 s, the header hides at
            // duration + 0.5 s, and the results slide down at duration + 1.5 s unless the player
            // toggles first.
            StartCoroutine(StartAnimation(1.25f));
            StartCoroutine(HideHeader(duration + 0.5f));
            StartCoroutine(AnimateNextLevelButton(1.25f));

            _moveDownCoroutine = StartCoroutine(MoveDownWithDelay(duration + 1.5f));
        }

        private void MoveDown()
        {
            _up = false;
            _resultsShift.Hide();
        }

        private void MoveUp()
        {
            _up = true;
            _resultsShift.Show();
        }

        public void OnToggleButtonClick()
        {
            // Stops the automatic slide-down so it can't override the player's choice later.
            if (_moveDownCoroutine != null)
            {
                StopCoroutine(_moveDownCoroutine);
                _moveDownCoroutine = null;
            }
            if (_up)
            {
                MoveDown();
            }
            else
            {
                MoveUp();
            }
        }

        #endregion

        #region Feature methods

        /// <summary>
        /// Runs the three counters one after another, each starting 0.3 s after the previous one
        /// ends. Each duration is value / speed, capped at maxDuration: a score of 300 takes 0.6 s,
        /// 45 seconds take 2.25 s capped to 2 s, and 8 rotations take 0.5 s. A value of 0 gives a
        /// zero duration, so Cycle's ratio exceeds 1 on the first frame with positive deltaTime and
        /// shows the final value at once.
        /// </summary>
        private IEnumerator StartAnimation(float delay)
        {
            yield return new WaitForSeconds(delay);

            _animateScore = true;
            _scoreTimer = 0.0f;
            _scoreTimerDuration = _scoreValue / scoreSpeed;
            if (_scoreTimerDuration > maxDuration)
            {
                _scoreTimerDuration = maxDuration;
            }

            yield return new WaitForSeconds(_scoreTimerDuration + 0.3f);

            _animateTime = true;
            _timeTimer = 0.0f;
            _timeTimerDuration = _secondsValue / timerSpeed;
            if (_timeTimerDuration > maxDuration)
            {
                _timeTimerDuration = maxDuration;
            }

            yield return new WaitForSeconds(_timeTimerDuration + 0.3f);

            _animateSteps = true;
            _stepsTimer = 0.0f;
            _stepsTimerDuration = _rotationsValue / stepsSpeed;
            if (_stepsTimerDuration > maxDuration)
            {
                _stepsTimerDuration = maxDuration;
            }
        }

        private IEnumerator MoveDownWithDelay(float delay)
        {
            yield return new WaitForSeconds(delay);

            MoveDown();
        }

        private IEnumerator HideHeader(float delay)
        {
            yield return new WaitForSeconds(delay);

            _headerElement.Hide();
        }

        /// <summary>
        /// Every 4 s the button snaps to a random tilt between -30 and +30 degrees at 1.5x scale,
        /// then eases elastically back to rest over 1.5 s. The loop has no exit and runs until the
        /// behaviour's coroutines stop.
        /// </summary>
        IEnumerator AnimateNextLevelButton(float delay)
        {
            yield return new WaitForSeconds(delay);

            while (true)
            {
                _nextLevelButton.transform.localEulerAngles = new Vector3(0.0f, 0.0f, -30.0f + UnityEngine.Random.value * 60.0f);
                _nextLevelButton.transform.localScale = Vector3.one * 1.5f;
                iTween.RotateTo(_nextLevelButton, iTween.Hash("rotation", Vector3.zero, "time", 1.5f, "islocal", true, "easetype", iTween.EaseType.easeOutElastic));
                iTween.ScaleTo(_nextLevelButton, iTween.Hash("scale", Vector3.one, "time", 1.5f, "easetype", iTween.EaseType.easeOutElastic));

                yield return new WaitForSeconds(4.0f);
            }
        }

        #endregion
    }
}
