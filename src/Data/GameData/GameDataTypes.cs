/*
 * Enumerations of hint kinds and of the conditions that unlock an achievement.
 */
namespace Tortavel.Kubiko.Data.GameData
{
    public enum HintType
    {
        Simple
    }

    public enum AchievementUnlockCondition
    {
        None,
        CompleteFirstLevel,
        CompleteLevelPack,
        CompleteTheGame,
        CompleteLevelInTime,
        SolveEquation,
        FindNumbersInTime
    }
}
