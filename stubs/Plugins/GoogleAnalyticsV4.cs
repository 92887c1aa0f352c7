// Stand-in for the Google Analytics plug-in: events are logged through Debug.Log and held until
// DispatchHits sends them, which here means logging how many went.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour {
	public static GoogleAnalyticsV4 instance;
	int pendingHits;

	void Awake() { instance = this; }

	public void LogEvent(string category, string action, string label, long value) {
		pendingHits++;
		Debug.Log("Analytics: event " + category + "/" + action + "/" + label + "/" + value);
	}

	public void DispatchHits() {
		Debug.Log("Analytics: dispatched " + pendingHits + " hits");
		pendingHits = 0;
	}
}
