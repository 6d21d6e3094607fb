/*
 * Builds the game content from an SQLite database stored as a text-asset resource. LoadGameData
 * copies the resource bytes to a uniquely named temporary file, opens it read-only without
 * pooling, and passes the connection to Read, which fills a new GameData one table at a time: game
 * modes, hints, level packs, levels, achievements, leaderboards, languages. Small column readers
 * turn NULL into 0, 0f, false or an empty string, so a NULL value does not throw. The temporary
 * file is deleted whether reading succeeds or fails.
 */
using System;
using System.Globalization;
using System.IO;
using Microsoft.Data.Sqlite;
using UnityEngine;

namespace Tortavel.Kubiko.Data.GameData.Adapters
{
    /// <summary>
    /// Reads the game content from the SQLite database that ships as the resource GameData/content.
    /// The driver needs a file, so the resource is copied to a temporary file first.
    /// </summary>
    public class GameDataSQLiteAdapter : IGameDataAdapter
    {
        private const string databaseResource = "GameData/content";

        public GameData LoadGameData()
        {
            TextAsset database = Resources.Load<TextAsset>(databaseResource);
            // A missing resource yields null rather than an exception, so the caller has to handle
            // a null result.
            if (database == null)
            {
                return null;
            }

            // A fresh GUID per call keeps repeated or concurrent loads from writing over each
            // other's file, giving a name like game_content_ followed by 32 hex digits and .db in
            // the system temp folder.
            string path = Path.Combine(Path.GetTempPath(), "game_content_" + Guid.NewGuid().ToString("N") + ".db");
            File.WriteAllBytes(path, database.bytes);
            try
            {
                // With pooling on, a closed connection can keep the file open, and the delete in
                // the finally block could then fail on platforms that lock open files.
                using (SqliteConnection connection = new SqliteConnection("Data Source=" + path + ";Mode=ReadOnly;Pooling=False"))
                {
                    connection.Open();
                    // The result is returned from inside the using, so the connection is disposed
                    // before the finally block deletes the file.
                    return Read(connection);
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        private GameData Read(SqliteConnection connection)
        {
            GameData data = new GameData();

            // The tables are read in this fixed order; levels are added with a level_pack_id only
            // after every level pack has been created.
            using (SqliteDataReader row = Query(connection, "SELECT * FROM game_modes ORDER BY id"))
            {
                while (row.Read())
                {
                    data.CreateGameMode(Int(row, "id"), Bool(row, "enabled"), Text(row, "name"), Bool(row, "is_default"), Int(row, "start_score"),
                        Int(row, "score_per_second"), Int(row, "seconds_for_three_stars"), Int(row, "seconds_for_two_stars"), Int(row, "seconds_for_one_star"),
                        Int(row, "score_for_hint_use"), Int(row, "start_coins"), Float(row, "coins_per_second"), Float(row, "coins_per_hint_use"),
                        Float(row, "score_difficulty_modifier"), Float(row, "stars_difficulty_modifier"), Int(row, "score_for_rotation"));
                }
            }

            using (SqliteDataReader row = Query(connection, "SELECT * FROM hints ORDER BY id"))
            {
                while (row.Read())
                {
                    data.CreateHint(Int(row, "id"), Bool(row, "enabled"), Text(row, "name"), Int(row, "price"));
                }
            }

            // Packs and levels are ordered by position, not id, so they are created in position
            // order.
            using (SqliteDataReader row = Query(connection, "SELECT * FROM level_packs ORDER BY position"))
            {
                while (row.Read())
                {
                    // The color column has to hold six hex digits; an empty or malformed value
                    // makes HexColor throw, which aborts the whole load.
                    data.CreateLevelPack(Int(row, "id"), Int(row, "position"), Bool(row, "enabled"), Text(row, "name"), Text(row, "background"),
                        Text(row, "icon"), Int(row, "stars_to_unlock"), HexColor(Text(row, "color")), Text(row, "decals"));
                }
            }

            using (SqliteDataReader row = Query(connection, "SELECT * FROM levels ORDER BY position"))
            {
                while (row.Read())
                {
                    data.CreateLevelInLevelPack(Int(row, "id"), Int(row, "position"), Bool(row, "enabled"), Int(row, "level_pack_id"), Text(row, "file"),
                        Text(row, "name"), Text(row, "format"), Text(row, "x_groups"), Text(row, "y_groups"), Text(row, "z_groups"),
                        Int(row, "x_rotations"), Int(row, "y_rotations"), Int(row, "z_rotations"), Float(row, "background_distance"),
                        Float(row, "camera_size"), Float(row, "scale"), Text(row, "rotations"), Int(row, "random_rotations"), Int(row, "max_rotations"),
                        Bool(row, "wikipedia"), Float(row, "dof_focus_height"), Float(row, "dof_focus_distance"), Float(row, "dof_aperture"),
                        Text(row, "background"), Float(row, "camera_angle_x"));
                }
            }

            using (SqliteDataReader row = Query(connection, "SELECT * FROM achievements ORDER BY position"))
            {
                while (row.Read())
                {
                    data.CreateAchievement(Int(row, "id"), Bool(row, "enabled"), Int(row, "position"), Text(row, "icon"), Text(row, "title"),
                        Text(row, "description"), Text(row, "description_unlocked"), Text(row, "unlock_condition"), Text(row, "ios_gamecenter_id"),
                        Text(row, "mac_gamecenter_id"), Text(row, "googleplay_gameservice_id"), Int(row, "levelpack_id"),
                        Int(row, "find_first_numbers_amount"), Float(row, "find_first_numbers_time"), Float(row, "complete_level_in_time"));
                }
            }

            using (SqliteDataReader row = Query(connection, "SELECT * FROM leaderboards ORDER BY position"))
            {
                while (row.Read())
                {
                    data.CreateLeaderboard(Int(row, "id"), Bool(row, "enabled"), Int(row, "position"), Text(row, "title"), Text(row, "ios_gamecenter_id"),
                        Text(row, "mac_gamecenter_id"), Text(row, "googleplay_gameservice_id"), Int(row, "levelpack_id"));
                }
            }

            using (SqliteDataReader row = Query(connection, "SELECT * FROM languages ORDER BY position"))
            {
                while (row.Read())
                {
                    data.CreateLanguage(Int(row, "id"), Bool(row, "enabled"), Int(row, "position"), Text(row, "name"), Text(row, "code"));
                }
            }

            return data;
        }

        /// <summary>
        /// Each query runs on the shared connection; the caller disposes the returned reader with
        /// using before the next query starts.
        /// </summary>
        private static SqliteDataReader Query(SqliteConnection connection, string sql)
        {
            SqliteCommand command = connection.CreateCommand();
            command.CommandText = sql;
            return command.ExecuteReader();
        }

        private static int Int(SqliteDataReader row, string column)
        {
            // GetOrdinal finds the column by name, so the column order in the table does not
            // matter, but a missing column throws.
            int i = row.GetOrdinal(column);
            return row.IsDBNull(i) ? 0 : row.GetInt32(i);
        }

        private static float Float(SqliteDataReader row, string column)
        {
            int i = row.GetOrdinal(column);
            return row.IsDBNull(i) ? 0f : row.GetFloat(i);
        }

        private static bool Bool(SqliteDataReader row, string column)
        {
            // Any non-zero integer counts as true, 1 or -1 alike; NULL reads as 0 and so as false.
            return Int(row, column) != 0;
        }

        private static string Text(SqliteDataReader row, string column)
        {
            int i = row.GetOrdinal(column);
            // NULL becomes an empty string, never null, so callers can use the text without null
            // checks.
            return row.IsDBNull(i) ? string.Empty : row.GetString(i);
        }

        /// <summary>
        /// A colour written as RRGGBB.
        /// </summary>
        private static Color HexColor(string hex)
        {
            // Parses "FF8000" to 0xFF8000; shifting by 16 and by 8 and casting to byte keeps one
            // channel each, giving red 255, green 128, blue 0, with alpha fixed at 255. A leading
            // # is not accepted.
            int value = int.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return new Color32((byte)(value >> 16), (byte)(value >> 8), (byte)value, 255);
        }
    }
}
