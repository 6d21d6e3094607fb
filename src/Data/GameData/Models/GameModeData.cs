/*
 * Holds one game mode's scoring rules and turns a finished level's play time, hints and rotations
 * into score, stars and coins. Each conversion first divides play time by a difficulty modifier:
 * the mode's modifier times the difficulty, raised to at least 1, so harder levels count fewer
 * effective seconds. Score and coins subtract per-second and per-use penalties from a starting
 * amount and clamp the result. Stars compare the effective seconds with three thresholds.
 */
using UnityEngine;

namespace Tortavel.Kubiko.Data.GameData.Models
{
    public class GameModeData : BaseModelData
    {

        private string _name;
        private bool _isDefault;
        private int _startScore;
        private int _scorePerSecond;
        private int _secondsForThreeStars;
        private int _secondsForTwoStars;
        private int _secondsForOneStar;
        private int _scoreForHintUse;
        private float _scoreDifficultyModifier;
        private float _starsDifficultyModifier;

        private int _startCoins;
        private float _coinsPerSecond;
        private float _coinsPerHintUse;

        private int _scoreForRotation;

        public GameModeData(int id, bool enabled, string name, bool isDefault, int startScore, int scorePerSecond, int secondsForThreeStars, int secondsForTwoStars, int secondsForOneStar, int scoreForHintUse, int startCoins,
            float coinsPerSecond, float coinsPerHintUse, float scoreDifficultyModifier, float starsDifficultyModifier, int scoreForRotation) : base(id, enabled)
        {
            _name = name;
            _isDefault = isDefault;
            _startScore = startScore;
            _scorePerSecond = scorePerSecond;
            _secondsForThreeStars = secondsForThreeStars;
            _secondsForTwoStars = secondsForTwoStars;
            _secondsForOneStar = secondsForOneStar;
            _scoreForHintUse = scoreForHintUse;
            _scoreDifficultyModifier = scoreDifficultyModifier;
            _starsDifficultyModifier = starsDifficultyModifier;
            _startCoins = startCoins;
            _coinsPerSecond = coinsPerSecond;
            _coinsPerHintUse = coinsPerHintUse;
            _scoreForRotation = scoreForRotation;
        }


        // CONVERSION

        public int ConvertTimeToScore(float playtime, int hintsUsed, int rotations, int difficulty)
        {
            float mod = GetDifficultyModifier(difficulty, _scoreDifficultyModifier);
            // For example, a modifier of 0.5 at difficulty 4 gives 2, so 61.0 s of play counts as
            // 30 seconds after flooring.
            int seconds = Mathf.FloorToInt(playtime/mod);
            // With startScore 1000, scorePerSecond 10, 2 hints at 50 and 3 rotations at 5, the
            // result is 1000 - 300 - 100 - 15 = 585.
            int points = _startScore - seconds * _scorePerSecond - hintsUsed * _scoreForHintUse - rotations * _scoreForRotation;
            if (points > _startScore)
            {
                points = _startScore;
            }
            if (points < 0)
            {
                points = 0;
            }
            // This clamp runs last, so the returned score is never below 100, even when startScore
            // itself is lower.
            if (points < 100)
            {
                points = 100;
            }
            return points;
        }

        public int ConvertTimeToStars(float playtime, int hintsUsed, int rotations, int difficulty)
        {
            float mod = GetDifficultyModifier(difficulty, _starsDifficultyModifier);
            int seconds = Mathf.FloorToInt(playtime/mod);
            int stars = 0;
            // Thresholds are tested from three stars down, so they are expected in increasing
            // order. A time exactly equal to a threshold still earns that rating.
            if (seconds <= _secondsForThreeStars)
            {
                stars = 3;
            }
            else if (seconds <= _secondsForTwoStars)
            {
                stars = 2;
            }
            else if (seconds <= _secondsForOneStar)
            {
                stars = 1;
            }
            else
            {
                stars = 0;
            }
            return stars;
        }

        public int ConvertTimeToCoins(float playtime, int hintsUsed, int rotations, int difficulty)
        {
            // Coins use the score difficulty modifier, not the stars one.
            float mod = GetDifficultyModifier(difficulty, _scoreDifficultyModifier);
            int seconds = Mathf.FloorToInt(playtime/mod);
            // Each penalty is rounded up on its own. For example, with startCoins 20, 30 seconds
            // at 0.25 gives 8 and 2 hints at 1.5 gives 3, so the result is 20 - 8 - 3 = 9.
            int coins = _startCoins - Mathf.CeilToInt(seconds * _coinsPerSecond) - Mathf.CeilToInt(hintsUsed * _coinsPerHintUse);
            if (coins > _startCoins)
            {
                coins = _startCoins;
            }
            if (coins < 0)
            {
                coins = 0;
            }
            return coins;
        }

        private float GetDifficultyModifier(int difficulty, float mod)
        {
            // A zero or negative difficulty, or a small modifier, gives a value under 1, which is
            // raised to 1. This means play time is never stretched and the division never uses
            // zero.
            float res = mod * difficulty;
            if (res < 1)
            {
                res = 1;
            }
            return res;
        }

        // GETTER

        public string name
        {
            get
            {
                return _name;
            }
        }

        public bool isDefault
        {
            get
            {
                return _isDefault;
            }
        }
    }
}
