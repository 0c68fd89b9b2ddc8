// Stand-in for the Google Analytics v4 plugin: prints what it would send.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour {
    public string bundleVersion;

    private string userId;
    private bool inSession;

    /// <summary>
    /// All logging here only writes one line to the Unity console with the version, user id and
    /// session flag, unlike the real plugin, which sends hits to Google Analytics.
    /// </summary>
    private void Send(string hit) {
        Debug.Log(string.Format("GoogleAnalytics v{0} user {1} session {2}: {3}", bundleVersion, userId, inSession, hit));
    }

    public void SetUserIDOverride(string userID) {
        userId = userID;
    }

    public void StartSession() {
        inSession = true;
        Send("session start");
    }

    public void StopSession() {
        Send("session end");
        inSession = false;
    }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value) {
        Send(string.Format("event {0} {1} {2} {3}", eventCategory, eventAction, eventLabel, value));
    }

    public void LogScreen(string title) {
        Send("screen " + title);
    }

    public void LogTransaction(string transID, string affiliation, double revenue, double tax, double shipping, string currencyCode) {
        Send(string.Format("transaction {0} {1} {2} tax {3} shipping {4} {5}", transID, affiliation, revenue, tax, shipping, currencyCode));
    }

    public void LogItem(string transID, string name, string sku, string category, double price, long quantity, string currencyCode) {
        Send(string.Format("item {0} {1} {2} {3} {4} x{5} {6}", transID, name, sku, category, price, quantity, currencyCode));
    }
}
