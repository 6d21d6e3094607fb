/*
 * Describes one leaderboard: its title, the pack it belongs to (by ID), and its identifiers on
 * each platform's game service. All values are fixed at construction and read-only.
 */
namespace Tortavel.Kubiko.Data.GameData.Models
{
    public class LeaderboardData : OrderedModelData
    {

        private string _title;
        private string _iosGamecenterID;
        private string _macGamecenterID;
        private string _googleplayGameserviceID;
        /// <summary>
        /// This should match a LevelPackData id in GameData, but nothing here checks that such a
        /// pack exists.
        /// </summary>
        private int _levelpackID;

        public LeaderboardData(int id, bool enabled, int position, string title, string iosGamecenterID, string macGamecenterID, string googleplayGameserviceID, int levelpackID) : base(id, enabled, position)
        {
            _title = title;
            _iosGamecenterID = iosGamecenterID;
            _macGamecenterID = macGamecenterID;
            _googleplayGameserviceID = googleplayGameserviceID;
            _levelpackID = levelpackID;
        }

        public string Title {
            get {
                // The title is returned as stored; unlike AchievementData, it does not go through
                // localisation.
                return _title;
            }
        }

        public int LevelpackID
        {
            get
            {
                return _levelpackID;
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
