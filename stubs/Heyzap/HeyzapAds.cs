// Stand-in for the Heyzap ad network plug-in. It never calls the listeners by itself; an
// interstitial that is shown reports at once that it was closed; nothing is ever paid or rewarded.
using System;

namespace Heyzap
{
    public static class HeyzapAds
    {
        public delegate void NetworkCallbackListener(string network, string callback);

        public static class Network
        {
            public const string HEYZAP = "heyzap";
        }

        public static class NetworkCallback
        {
            public const string INITIALIZED = "initialized";
        }

        private static NetworkCallbackListener _networkListener;

        public static void Start(string publisherId)
        {
            Console.WriteLine("[ads] ad network started");
        }

        public static void SetNetworkCallbackListener(NetworkCallbackListener listener)
        {
            _networkListener = listener;
        }

        /// <summary>No ad server is here: there are no remote settings.</summary>
        public static string GetRemoteData()
        {
            return "{}";
        }

        public static void ShowMediationTestSuite()
        {
            Console.WriteLine("[ads] mediation test suite shown");
        }
    }

    public static class HZInterstitialAd
    {
        /// <summary>Called with "show" and then "hide" for the shown ad.</summary>
        public static Action<string, string> DisplayListener;

        public static void Show(string tag)
        {
            Console.WriteLine("[ads] interstitial shown: " + tag);
            if (DisplayListener != null)
            {
                DisplayListener("show", tag);
                DisplayListener("hide", tag);
            }
        }
    }

    public static class HZBannerAd
    {
        public static void Hide()
        {
            Console.WriteLine("[ads] banner hidden");
        }
    }
}
