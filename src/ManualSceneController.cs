/*
 * Hides the tap prompt and shows the loading image on the first loadScene call. It then runs two
 * coroutines side by side: one loads toSceneName asynchronously, and the other keeps fading the
 * loading image out and in.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ManualSceneController : MonoBehaviour {

	public bool locked;

	public GameObject tapImg;
	public GameObject loadingImg;
	
	public string toSceneName = string.Empty;
	
	public void loadScene(){
		// locked is never reset here, so later calls do nothing and each coroutine starts only
		// once.
		if(!locked){
			locked = true;

			tapImg.SetActive(false);
			loadingImg.SetActive(true);
			StartCoroutine("_rollingLoading");
			StartCoroutine("_loadScene");
		}
	}
	
	IEnumerator _loadScene(){ 
		yield return Application.LoadLevelAsync (toSceneName);
	}

	public float _loadingAlpha;

	/// <summary>
	/// The outer loop has no exit and runs for as long as this object keeps running coroutines.
	/// </summary>
	IEnumerator _rollingLoading(){
		float way = 1.0f;
		float duration = 2.0f;
		// loadingImg needs an Image component, or setting i.color fails.
		Image i = loadingImg.GetComponent<Image>();
		while (true) {
			if (way > 0f) {
				// f rises by deltaTime/duration each frame, so each fade lasts about 2 seconds. Alpha
				// goes from 1 to 0, then back to 1.
				for (float f = 0f; f <= 1; f += Time.deltaTime / duration) {
					i.color = new Color (1, 1, 1, Mathf.Lerp (1, 0, f));
					yield return null;
				}
				way = -1.0f;
				yield return null;
			} else {
				for (float f = 0f; f <= 1; f += Time.deltaTime / duration) {
					i.color = new Color (1, 1, 1, Mathf.Lerp (0, 1, f));
					yield return null;
				}
				way = 1.0f;
				yield return null;
			}
		}
	}
}
