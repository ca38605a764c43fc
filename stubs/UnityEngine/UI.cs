// Stand-in for Unity's UI (UnityEngine.UI.dll) and Unity Ads (UnityEngine.Advertisements): the members
// that the game's scripts call. Nothing is drawn, and no ad network is reached: a video "shows" by
// printing one line and finishes at once.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1, 1);
    }

    public class ScrollRect : Behaviour
    {
        /// <summary>Nothing to stop: this stand-in has no dragging and so no scroll velocity.</summary>
        public void StopMovement() { }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public interface IUnityAdsListener
    {
        void OnUnityAdsReady(string placementId);
        void OnUnityAdsDidError(string message);
        void OnUnityAdsDidStart(string placementId);
        void OnUnityAdsDidFinish(string placementId, ShowResult showResult);
    }

    public static class Advertisement
    {
        static readonly List<IUnityAdsListener> listeners = new List<IUnityAdsListener>();

        public static bool isSupported => true;
        public static bool isInitialized { get; private set; }

        internal static void reset()
        {
            isInitialized = false;
            listeners.Clear();
        }

        public static void Initialize(string gameId, bool testMode) => isInitialized = true;

        public static void AddListener(IUnityAdsListener listener) => listeners.Add(listener);

        public static bool IsReady() => isInitialized;

        public static bool IsReady(string placementId) => isInitialized;

        public static void Show(string placementId)
        {
            Console.WriteLine("Unity Ads: video " + placementId + " shown");
            foreach (IUnityAdsListener listener in listeners.ToArray())
            {
                listener.OnUnityAdsDidStart(placementId);
                listener.OnUnityAdsDidFinish(placementId, ShowResult.Finished);
            }
        }
    }
}
