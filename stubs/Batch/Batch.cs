// Stand-in for the Batch push and promo server plug-in: it keeps its settings and delivers no
// offer by itself.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Batch
{
    public class Config
    {
        public string IOSAPIKey;
        public string AndroidAPIKey;
    }

    public class Feature
    {
        public string Reference;
    }

    public class Resource
    {
        public string Reference;
        public long Quantity;
    }

    public class Offer
    {
        public string Reference;
        public List<Feature> Features = new List<Feature>();
        public List<Resource> Resources = new List<Resource>();
        public Dictionary<string, string> AdditionalParameters = new Dictionary<string, string>();
    }

    public class PushModule
    {
        public string GCMSenderID;

        public void ClearBadge()
        {
        }

        public void RegisterForRemoteNotifications()
        {
            Console.WriteLine("[push] asked to register for notifications");
        }
    }

    public class UnlockModule
    {
        public event Action<Offer> RedeemAutomaticOffer;
    }

    public class BatchPlugin : MonoBehaviour
    {
        public PushModule Push = new PushModule();
        public UnlockModule Unlock = new UnlockModule();

        /// <summary>
        /// The body is empty here, so the keys in config are never read, whereas the real plugin
        /// starts the Batch SDK with them.
        /// </summary>
        public void StartPlugin(Config config)
        {
        }
    }
}
