// Stand-in for UnityEngine.Advertisements (Unity Ads): a shown ad answers the result the host sets.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        /// <summary>Stand-in hook: how the next shown ad ends.</summary>
        public static ShowResult result = ShowResult.Finished;

        public static bool isSupported { get { return true; } }

        static bool initialized;

        public static void Initialize(string gameId, bool testMode)
        {
            initialized = true;
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            // Like the service, an ad shown before Initialize fails.
            ShowResult shown = initialized ? result : ShowResult.Failed;
            Debug.Log("Advertisement: " + placementId + " " + shown);
            if (showOptions.resultCallback != null)
                showOptions.resultCallback(shown);
        }
    }
}
