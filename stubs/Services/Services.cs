// Plain stand-ins for the online services the game's own API classes call: analytics (Unity
// Analytics), billing (Unity IAP), sign-in, achievements and leaderboards (Google Play Games
// through UnityEngine.Social) and cloud saves. None of these services is here: analytics events
// are printed, the billing stand-in always answers "not paid", and no player is ever signed in
// (only a test hands in another store backend or local user).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string eventName, IDictionary<string, object> eventData)
        {
            string data = string.Join(", ", eventData.Select(pair => pair.Key + "=" + pair.Value));
            Console.WriteLine("[analytics] " + eventName + (data.Length > 0 ? " " + data : string.Empty));
        }
    }
}

namespace UnityEngine.Purchasing
{
    /// <summary>The store behind the billing stand-in: it never takes a payment.</summary>
    public class StoreBackend
    {
        public virtual bool Pay(string productId)
        {
            return false;
        }
    }

    public static class Billing
    {
        public static StoreBackend Backend = new StoreBackend();

        public static bool Purchase(string productId)
        {
            bool paid = Backend.Pay(productId);
            Console.WriteLine("[billing] " + productId + ": " + (paid ? "paid" : "not paid"));
            return paid;
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    /// <summary>Cloud saves: they need a signed-in player, and there is none.</summary>
    public static class SavedGames
    {
        public static void ShowSelectUI()
        {
            Console.WriteLine("[cloud] saved games: no signed-in player");
        }

        public static bool Save(string name)
        {
            Console.WriteLine("[cloud] " + name + " not uploaded: no signed-in player");
            return false;
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private class NoAccount : ILocalUser
        {
            public bool authenticated
            {
                get { return false; }
            }

            public void Authenticate(Action<bool> callback)
            {
                Console.WriteLine("[sign-in] no account on this machine: not signed in");
                callback(false);
            }
        }

        public static ILocalUser localUser { get; set; } = new NoAccount();

        public static void ShowAchievementsUI()
        {
            Console.WriteLine("[sign-in] achievements list shown");
        }

        public static void ShowLeaderboardUI()
        {
            Console.WriteLine("[sign-in] leaderboards list shown");
        }
    }
}
