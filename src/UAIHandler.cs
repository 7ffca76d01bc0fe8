/*
 * Counts look-up, look-down and trigger events in a static singleton and reports them to Unity
 * Analytics as custom events. Start logs the entry time. The static handlers reach the counters
 * through current, so this component's Awake must have run first. Quit and pause each send all
 * totals with the seconds since Start.
 */
using UnityEngine;
using UnityEngine.Cloud.Analytics;
using System.Collections.Generic;

public class UAIHandler : MonoBehaviour {
	public static UAIHandler current;

	private int _lookUp = 0;
	private int _lookDown = 0;
	private int _trigger = 0;
	private float _startSeconds = 0.0f;

	void Awake () {
		current = this;
	}

	void Start () {
		_startSeconds = Time.time;
		UnityAnalytics.CustomEvent("inPlay.enter", new Dictionary<string, object>
		{
			{ "startSeconds", _startSeconds }
		});
	}

	public static void handleOnLookUp () {
		current._lookUp++;

		// Reports the first two looks and then only even counts, so counts 1, 2, 4 and 6 are sent
		// but 3 and 5 are not.
		if (current._lookUp < 3 || current._lookUp % 2 == 0) {
			UnityAnalytics.CustomEvent("inPlay.lookup", new Dictionary<string, object>
			{
				{ "last", Time.time - current._startSeconds },
				{ "lookup", current._lookUp }
			});
		}
	}

	public static void handleOnLookDown() {
		current._lookDown++;

		if (current._lookDown < 3 || current._lookDown % 2 == 0) {
			UnityAnalytics.CustomEvent("inPlay.lookdown", new Dictionary<string, object>
			{
				{ "last", Time.time - current._startSeconds },
				{ "lookdown", current._lookDown }
			});
		}
    }

    /// <summary>
    /// Only counted here, and the total is sent with the quit and pause events.
    /// </summary>
    public static void handleOnTrigger() {
		current._trigger++;
    }

	private void OnApplicationQuit () {
		UnityAnalytics.CustomEvent("inPlay.quitOrPause", new Dictionary<string, object>
		{
			{ "mode", "quit" },
			{ "last", Time.time - _startSeconds },
			{ "lookup", _lookUp },
			{ "lookdown", _lookDown },
			{ "trigger", _trigger }
		});
	}

	private void OnApplicationPause (bool pauseStatus) {
		UnityAnalytics.CustomEvent("inPlay.quitOrPause", new Dictionary<string, object>
		{
			{ "mode", "pause" },
			{ "last", Time.time - _startSeconds },
			{ "pauseStatus", pauseStatus },
			{ "lookup", _lookUp },
			{ "lookdown", _lookDown },
			{ "trigger", _trigger }
		});
	}
}
