/*
 * Holds the game's static content in memory: level packs with their levels, game modes, hints,
 * achievements, leaderboards and languages, each kept in a list in the order it was created.
 * Callers fill it through the Create methods, which build model objects and append them. Level
 * packs, game modes and hints refuse a duplicate ID and return false, and levels are added only to
 * a pack that already exists. Readers then query by ID or walk the lists, and each lookup is a
 * linear scan that returns the first match. Level queries go through LevelPackData, so the order
 * of packs sets the global order of levels.
 */
using System.Collections.Generic;
using Tortavel.Kubiko.API;
using Tortavel.Kubiko.Data.GameData.Models;
using Tortavel.Kubiko.Settings;
using UnityEngine;

namespace Tortavel.Kubiko.Data.GameData
{
    public class GameData
    {
        /// <summary>
        /// Packs stay in creation order, and GetLevelPositionInGlobalLevelsList, GetIDsOfAllLevels
        /// and GetIDsOfFirstLevelsInAllLevelPacks all depend on that order.
        /// </summary>
        private List<LevelPackData> _levelPacks;
        private List<GameModeData> _gameModes;
        private List<HintData> _hints;
        private List<AchievementData> _achievements;
        private List<LeaderboardData> _leaderboards;
        private List<LanguageData> _languages;

        /// <summary>
        /// ID of the last game mode created with isDefault set; it stays 0 if no mode was flagged.
        /// </summary>
        private int _defaultGameModeID;

        public GameData() 
        {
            _levelPacks = new List<LevelPackData>();
            _gameModes = new List<GameModeData>();
            _hints = new List<HintData>();
            _achievements = new List<AchievementData>();
            _leaderboards = new List<LeaderboardData>();
            _languages = new List<LanguageData>();
        }

        public bool CreateLevelPack(int id, int position, bool enabled, string name, string background, string icon, int starsToUnlock, Color color, string decals)
        {
            // A repeated pack ID is rejected, and the pack already stored is kept unchanged.
            if(IsLevelPackWithIdExists(id)) 
            {
                return false;
            }
            LevelPackData newLevelPack = new LevelPackData(id, position, enabled, name, background, icon, starsToUnlock, color, decals);
            _levelPacks.Add(newLevelPack);
            return true;
        }

        public bool CreateLevelInLevelPack(int id, int position, bool enabled, int levelPackId, string file, string name, string format, string xGroups, string yGroups, string zGroups, int xRotations, int yRotations, int zRotations, float backgroundDistance,
            float cameraSize, float scale, string rotations, int randomRotations, int maxRotations, bool wikipedia, float dofFocusHeight, float dofFocusDistance, float dofAperture, string background, float cameraAngleX)
        {
            // The pack must be created before its levels. A level for an unknown pack ID is
            // dropped and false is returned.
            LevelPackData levelPackData = GetLevelPackWithId(levelPackId);
            if(levelPackData == null)
            {
                return false;
            }
            LevelData newLevel = new LevelData(id, position, enabled, file, name, format, xGroups, yGroups, zGroups, xRotations, yRotations, zRotations, backgroundDistance, cameraSize, scale, rotations, randomRotations, maxRotations, wikipedia, dofFocusHeight, dofFocusDistance, dofAperture, background, cameraAngleX);
            // Whether the level is accepted is decided by LevelPackData.AddLevel, so that method's
            // rules apply to duplicates within a pack.
            return levelPackData.AddLevel(newLevel);
        }

        public bool CreateGameMode(int id, bool enabled, string name, bool isDefault, int startScore, int scorePerSecond, int secondsForThreeStars, int secondsForTwoStars, int secondsForOneStar, int scoreForHintUse, 
            int startCoins, float coinsPerSecond, float coinsPerHintUse, float scoreDifficultyModifier, float starsDifficultyModifier, int scoreForRotation)
        {
            if(IsGameModeWithIdExists(id)) {
                return false;
            }
            GameModeData newGameMode = new GameModeData(id, enabled, name, isDefault, startScore, scorePerSecond, secondsForThreeStars, secondsForTwoStars, secondsForOneStar, scoreForHintUse, 
                startCoins, coinsPerSecond, coinsPerHintUse, scoreDifficultyModifier, starsDifficultyModifier, scoreForRotation);
            _gameModes.Add(newGameMode);
            // If several modes set isDefault, the one created last becomes the default.
            if(isDefault) 
            {
                _defaultGameModeID = id;
            }
            return true;
        }

        public bool CreateHint(int id, bool enabled, string name, int price)
        {
            if(IsHintWithIdExists(id)) 
            {
                return false;
            }
            HintData newHint = new HintData(id, enabled, name, price);
            _hints.Add(newHint);
            return true;
        }

        public bool CreateAchievement(int id, bool enabled, int position, string icon, string title, string description, string descriptionUnlocked, string unlockCondition, string iosGamecenterID, string macGamecenterID, string googleplayGameserviceID, int levelpackID, int findFirstNumbersAmount, float findFirstNumbersTime, float completeLevelInTime)
        {
            // This method does no ID check, so every call appends and returns true. With repeated
            // IDs, GetAchievementWithID returns the earliest entry.
            AchievementData newAchievement = new AchievementData(id, enabled, position, icon, title, description, descriptionUnlocked, unlockCondition, iosGamecenterID, macGamecenterID, googleplayGameserviceID, levelpackID, findFirstNumbersAmount, findFirstNumbersTime, completeLevelInTime);
            _achievements.Add(newAchievement);
            return true;
        }

        public bool CreateLeaderboard(int id, bool enabled, int position, string title, string iosGamecenterID, string macGamecenterID, string googleplayGameserviceID, int levelpackID)
        {
            // Appended without an ID check, as with achievements, so GetLeaderboardWithID returns
            // the first entry for a repeated ID.
            LeaderboardData newLeaderboard = new LeaderboardData(id, enabled, position, title, iosGamecenterID, macGamecenterID, googleplayGameserviceID, levelpackID);
            _leaderboards.Add(newLeaderboard);
            return true;
        }

        public bool CreateLanguage(int id, bool enabled, int position, string name, string code)
        {
            // LanguageData takes id, position, enabled, which is a different order from this
            // method's id, enabled, position.
            LanguageData newLanguage = new LanguageData(id, position, enabled, name, code);
            _languages.Add(newLanguage);
            return true;
        }

        // Levelpack

        public List<LevelPackData> GetLevelPacks()
        {
            // Returns the live list, so a caller that adds or removes items changes this GameData.
            return _levelPacks;
        }

        public int GetNumberOfLevelPacks()
        {
            return GetLevelPacks().Count;
        }

        public int GetNumberOfLevelsInLevelPack(int levelPackID)
        {
            // An unknown pack ID gives 0, the same result as an empty pack.
            LevelPackData levelPackData = GetLevelPackWithId(levelPackID);
            if(levelPackData != null) {
                return levelPackData.GetNumberOfLevels();
            }
            return 0;
        }

        public int GetTotalNumberOfLevels()
        {
            int count = 0;
            foreach (LevelPackData packData in _levelPacks) 
            {
                count += packData.GetNumberOfLevels();
            }
            return count;
        }

        public LevelData GetLevelWithIndexFromLevelPack(int levelIndex, int levelPackID) 
        {
            LevelPackData packData = GetLevelPackWithId(levelPackID);
            if(packData != null) {
                return packData.GetLevelWithIndex(levelIndex);
            } 
            return null;
        }

        public int GetNextLevelIndexForLevelPack(int levelIndex, int levelPackID)
        {
            // -1 means no pack has this ID. Any other value comes straight from
            // LevelPackData.GetNextIndex.
            LevelPackData packData = GetLevelPackWithId(levelPackID);
            if(packData != null) {
                return packData.GetNextIndex(levelIndex);
            }
            return -1;
        }

        public string GetBackgroundForLevelPack(int levelPackID)
        {
            LevelPackData packData = GetLevelPackWithId(levelPackID);
            if(packData != null) 
            {
                return packData.background;
            }
            // Null means no pack has this ID.
            return null;
        }

        public List<int> GetIDsOfFirstLevelsInAllLevelPacks()
        {
            List<int> list = new List<int>();
            foreach (LevelPackData item in GetLevelPacks())
            {
                // Reads index 0 of each pack in pack order, so the result has one entry per pack,
                // in the same order as GetLevelPacks.
                list.Add(item.GetLevelWithIndex(0).id);
            }
            return list;
        }

        public List<int> GetIDsOfAllLevelsInLevelPackWithID(int levelPackID) 
        {
            var list = new List<int>();
            // An unknown pack ID gives an empty list, not null.
            LevelPackData pack = GetLevelPackWithId(levelPackID);
            if(pack != null) 
            {
                List<LevelData> levelList = pack.GetLevels();
                foreach (LevelData level in levelList) 
                {
                     list.Add(level.id);
                }
            }
            return list;
        }

        public List<int> GetIDsOfAllLevels() 
        {
            var list = new List<int>();
            foreach (LevelPackData pack in _levelPacks) 
            {
                List<LevelData> levelList = pack.GetLevels();
                foreach (LevelData level in levelList) 
                {
                    list.Add(level.id);
                }
            }
            return list;
        }

        /// <summary>
        /// Adds up the level counts of every pack before the one that contains the level, then adds
        /// the level's in-pack position from LevelPackData.GetLevelPosition. For example, with
        /// packs of 10 and 8 levels and the level at in-pack position 3 of the second pack, the
        /// result is 10 + 3 = 13. If no pack contains the level, the loop runs to the end and the
        /// result equals the total number of levels.
        /// </summary>
        public int GetLevelPositionInGlobalLevelsList(int levelID) 
        {
            int position = 0;
            for (int i = 0;i<_levelPacks.Count;i++) 
            {
                LevelPackData packData = _levelPacks[i];
                if(packData.ContainsLevel(levelID)) 
                {
                    position += packData.GetLevelPosition(levelID);
                    break;
                } 
                else 
                {
                    position += packData.GetNumberOfLevels();
                }
            }
            return position;
        }

        /// <summary>
        /// The Create guards and the level queries both use this lookup. It returns the first pack
        /// with a matching ID, or null.
        /// </summary>
        private LevelPackData GetLevelPackWithId(int id)
        {
            foreach (LevelPackData data in _levelPacks) 
            {
                if(data.id == id) {
                    return data;
                }
            }
            return null;
        }

        public GameModeData GetGameModeWithId(int id)
        {
            foreach (GameModeData data in _gameModes) 
            {
                if(data.id == id) 
                {
                    return data;
                }
            }
            return null;
        }

        public int GetDefaultGameModeID()
        {
            // Returns 0 when no mode was flagged as default, even if no mode has ID 0.
            return _defaultGameModeID;
        }
        private HintData GetHintWithId(int id)
        {
            foreach (HintData data in _hints) 
            {
                if(data.id == id) 
                {
                    return data;
                }
            }
            return null;
        }

        // Hints

        public HintData GetHintWithType(HintType type) 
        {
            // Returns the first hint whose type matches, or null if no hint matches.
            foreach (HintData data in _hints)
            {
                if (data.type == type)
                {
                    return data;
                }
            }
            return null;
        }

        public int GetCoinsForPurchase(StoreItemType itemType)
        {
            // Coin amounts are read from GlobalSettings, not from the loaded data. Any item type
            // other than the three coin packs gives 0.
            switch (itemType)
            {
                case StoreItemType.CoinsPackSmall:
                    return GlobalSettings.Instance.SmallCoinsPack;
                case StoreItemType.CoinsPackMedium:
                    return GlobalSettings.Instance.MediumCoinsPack;
                case StoreItemType.CoinsPackBig:
                    return GlobalSettings.Instance.BigCoinsPack;
            }
            return 0;
        }

        // achievements

        public List<AchievementData> GetAllAchievements()
        {
            return _achievements;
        }

        public AchievementData GetAchievementWithID(int id)
        {
            // Returns the first achievement with this ID, or null.
            for (int i =0;i<_achievements.Count;i++)
            {
                if (_achievements[i].id == id)
                {
                    return _achievements[i];
                }
            }
            return null;
        }

        // leaderboards
        public List<LeaderboardData> GetAllLeaderboards()
        {
            return _leaderboards;
        }

        public LeaderboardData GetLeaderboardWithID(int id)
        {
            for (int i = 0; i < _leaderboards.Count; i++)
            {
                if (_leaderboards[i].id == id)
                {
                    return _leaderboards[i];
                }
            }
            return null;
        }

        // languages
        public List<LanguageData> GetLanguages()
        {
            return _languages;
        }

        /// <summary>
        /// These existence checks back the duplicate-ID guards in CreateLevelPack, CreateGameMode
        /// and CreateHint.
        /// </summary>
        private bool IsLevelPackWithIdExists(int id)
        {
            return GetLevelPackWithId(id) != null;
        }

        private bool IsGameModeWithIdExists(int id) 
        {
            return GetGameModeWithId(id) != null;
        }

        private bool IsHintWithIdExists(int id) 
        {
            return GetHintWithId(id) != null;
        }
        

    }

}
