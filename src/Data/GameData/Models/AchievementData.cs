/*
 * Describes one achievement: its icon, the localisation keys for its title and descriptions, its
 * unlock condition, its identifiers on each platform's game service, and the numeric parameters
 * that conditions can use. The constructor converts the unlock condition from its text name to an
 * AchievementUnlockCondition once. The localised properties look up their keys through
 * LocalisationManager on the Achievements page each time they are read.
 */
using System;
using Tortavel.Kubiko.Localisation;

namespace Tortavel.Kubiko.Data.GameData.Models
{
    public class AchievementData : OrderedModelData
    {

        private string _icon;
        /// <summary>
        /// Title and both descriptions hold localisation keys, not display text; use the Localised
        /// properties to get text for display.
        /// </summary>
        private string _title;
        private string _description;
        private string _descriptionUnlocked;
        private AchievementUnlockCondition _unlockCondition;
        private string _iosGamecenterID;
        private string _macGamecenterID;
        private string _googleplayGameserviceID;
        private int _levelpackID;
        private int _findFirstNumbersAmount;
        private float _findFirstNumbersTime;
        private float _completeLevelInTime;

        public AchievementData(int id, bool enabled, int position, string icon, string title, string description, string descriptionUnlocked, string unlockCondition, string iosGamecenterID, string macGamecenterID, string googleplayGameserviceID,
            int levelpackID, int findFirstNumbersAmount, float findFirstNumbersTime, float completeLevelInTime) : base(id, enabled, position)
        {
            _icon = icon;
            _title = title;
            _description = description;
            _descriptionUnlocked = descriptionUnlocked;
            _iosGamecenterID = iosGamecenterID;
            _macGamecenterID = macGamecenterID;
            _googleplayGameserviceID = googleplayGameserviceID;
            // A name that matches no enum member becomes None instead of throwing.
            _unlockCondition = ConvertUnlockConditionStringToEnum(unlockCondition);
            _levelpackID = levelpackID;
            _findFirstNumbersAmount = findFirstNumbersAmount;
            _findFirstNumbersTime = findFirstNumbersTime;
            _completeLevelInTime = completeLevelInTime;
        }

        /// <summary>
        /// Compares each enum member's name with the string using string.Equals, which is an exact,
        /// case-sensitive comparison, so a member name spelled with different letter case does not
        /// match. Null or unmatched text returns None.
        /// </summary>
        private AchievementUnlockCondition ConvertUnlockConditionStringToEnum(string condition)
        {
            foreach (AchievementUnlockCondition type in Enum.GetValues(typeof(AchievementUnlockCondition)))
            {
                if (type.ToString().Equals(condition))
                {
                    return type;
                }
            }
            return AchievementUnlockCondition.None;
        }

        // GETTER

        public AchievementUnlockCondition UnlockCondition
        {
            get
            {
                return _unlockCondition;
            }
        }

        public int LevelpackID
        {
            get
            {
                return _levelpackID;
            }
        }

        public string TitleLocalised
        {
            get
            {
                // The lookup runs on every read, so the result reflects LocalisationManager's
                // state at the time of the call.
                return LocalisationManager.Instance.Get(_title, LocalisationPages.Achievements);
            }
        }

        public string DescriptionLocalised
        {
            get
            {
                return LocalisationManager.Instance.Get(_description, LocalisationPages.Achievements);
            }
        }

        public string DescriptionUnlockedLocalised
        {
            get
            {
                return LocalisationManager.Instance.Get(_descriptionUnlocked, LocalisationPages.Achievements);
            }
        }

        public string Icon
        {
            get
            {
                return _icon;
            }
        }

        public float CompleteLevelInTime
        {
            get
            {
                return _completeLevelInTime;
            }
        }

        public int FindFirstNumbersAmount
        {
            get
            {
                return _findFirstNumbersAmount;
            }
        }

        public float FindFirstNumbersTime
        {
            get
            {
                return _findFirstNumbersTime;
            }
        }

        public string GameCenterIosID
        {
            get { return _iosGamecenterID; }
        }

        public string GameCenterMacID
        {
            get { return _macGamecenterID; }
        }

        public string GooglePlayGameServiceID
        {
            get { return _googleplayGameserviceID; }
        }
    }

}
