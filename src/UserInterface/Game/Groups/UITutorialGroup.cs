/*
 * Shows one tutorial element at a time inside this group and hides it again after a delay. Show
 * maps a numeric tutorial id to one of five optional elements and hides whatever was showing
 * first. It then schedules the automatic hide. Both hide paths call StopAllCoroutines, which also
 * cancels any pending automatic hide.
 */
using UnityEngine;
using System.Collections;
using Tortavel.ToolKit.UserInterface;

namespace Tortavel.Kubiko.UserInterface.Game.Groups
{
    public class UITutorialGroup : UIElementsGroup
    {
        [SerializeField]
        private UIElement _controlsTutorial01;

        [SerializeField]
        private UIElement _controlsTutorial02;

        [SerializeField]
        private UIElement _hintTutorial;

        [SerializeField]
        private UIElement _undoTutorial;

        [SerializeField]
        private UIElement _shareTutorial;

        private UIElement _currentElement;

        #region Life cycle

        /// <summary>
        /// Every tutorial element is optional; only the assigned ones are started through
        /// Init(true).
        /// </summary>
        public override void Init()
        {
            base.Init();
            if (_controlsTutorial01 != null)
            {
                _controlsTutorial01.Init(true);
            }
            if (_controlsTutorial02 != null)
            {
                _controlsTutorial02.Init(true);
            }
            if (_hintTutorial != null)
            {
                _hintTutorial.Init(true);
            }
            if (_undoTutorial != null)
            {
                _undoTutorial.Init(true);
            }
            if (_shareTutorial != null)
            {
                _shareTutorial.Init(true);
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns the group's show time plus the element's show time; the on-screen duration is
        /// not included. An id outside 1 to 5 leaves no element selected, because
        /// HideVisibleTutorial cleared it, so only the group shows and it still hides later.
        /// Example: group 0.3 s, element 0.4 s and the default 3 s return 0.7, and the hide comes
        /// at 3.7 s.
        /// </summary>
        public float Show(int tutorial, float duration = 3.0f)
        {
            float changeOverTime = Show();

            HideVisibleTutorial();

            const int controlsTutorial01 = 1;
            const int shareTutorial = 3;
            const int hintTutorial = 2;
            const int undoTutorial = 4;
            const int controlsTutorial02 = 5;

            switch (tutorial)
            {
                case controlsTutorial02:
                    {
                        _currentElement = _controlsTutorial02;
                    }
                    break;
                case controlsTutorial01:
                    {
                        _currentElement = _controlsTutorial01;
                    }
                    break;
                case hintTutorial:
                    {
                        _currentElement = _hintTutorial;
                    }
                    break;
                case undoTutorial:
                    {
                        _currentElement = _undoTutorial;
                    }
                    break;
                case shareTutorial:
                    {
                        _currentElement = _shareTutorial;
                    }
                    break;
            }

            if (_currentElement != null)
            {
                changeOverTime += _currentElement.Show();
            }

            StartCoroutine(HideTutorial(changeOverTime + duration));

            return changeOverTime;
        }

        public void HideVisibleTutorial()
        {
            StopAllCoroutines();
            if (_currentElement != null)
            {
                _currentElement.Hide();
                _currentElement = null;
            }
        }

        /// <summary>
        /// Unlike HideVisibleTutorial, this keeps the _currentElement reference; the next Show
        /// hides that element again before replacing it.
        /// </summary>
        public override float Hide()
        {
            StopAllCoroutines();
            if (_currentElement != null)
            {
                _currentElement.Hide();
            }

            return base.Hide();
        }

        #endregion

        #region Feature methods

        private IEnumerator HideTutorial(float delay)
        {
            yield return new WaitForSeconds(delay);

            Hide();
        }

        #endregion
    }
}
