/*
 * Starts the analytics SDK and sends an enter event with the start time and device model. On quit
 * or pause it sends one shared event whose mode field tells which happened, with the seconds
 * elapsed since Start.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Cloud.Analytics;

public class UnityAnalyticsIntegration : MonoBehaviour {

	float _startSeconds;

	// Use this for initialization
	void Start () {

		UnityAnalytics.StartSDK ("YOUR_UNITY_ANALYTICS_APP_ID");

		// Time.time counts from application start, so this is usually above zero.
		_startSeconds = Time.time;

		var dicProperties = new Dictionary<string, System.Object>();
		dicProperties.Add("startSeconds", _startSeconds);
		dicProperties.Add("device", SystemInfo.deviceModel);
		UnityAnalytics.CustomEvent("inWelcome.enter", dicProperties);
	}

	void OnApplicationQuit() {
		var dicProperties = new Dictionary<string, System.Object>();
		dicProperties.Add("mode", "quit");
		dicProperties.Add("last", Time.time - _startSeconds);
		UnityAnalytics.CustomEvent("inWelcome.quitOrPause", dicProperties);
	}

	/// <summary>
	/// Unity calls this on both pause and resume. pauseStatus is never read, so a resume also
	/// reports mode "pause".
	/// </summary>
	void OnApplicationPause (bool pauseStatus) {
		var dicProperties = new Dictionary<string, System.Object>();
		dicProperties.Add("mode", "pause");
		dicProperties.Add("last", Time.time - _startSeconds);
		UnityAnalytics.CustomEvent("inWelcome.quitOrPause", dicProperties);
	}
	
}
