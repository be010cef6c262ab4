// Stand-in for the Unity analytics and ads services (nothing is sent, no ad is ever ready) and for the UI namespace the scripts name.
using System;
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) { }

        public static void Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature) { }
    }
}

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
        public static bool isInitialized { get { return false; } }
        public static bool isShowing { get { return false; } }

        public static bool IsReady(string placementId) { return false; }

        public static void Show(string placementId, ShowOptions options)
        {
            if (options != null && options.resultCallback != null)
            {
                options.resultCallback(ShowResult.Failed);
            }
        }
    }
}

// The scripts name this namespace (an unused alias); a namespace with no type is not kept in the
// built library, so it holds one.
namespace UnityEngine.UI
{
    internal static class NamespaceMarker
    {
    }
}
