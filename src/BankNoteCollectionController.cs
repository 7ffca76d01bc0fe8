/*
 * Spawns bank note objects from a reusable pool and keeps dropping them at random points around
 * this object. Start builds the pool and fires startAmount notes at once. It then starts a
 * coroutine that fires one note after each random wait while firing is true. Notes deactivate
 * themselves once they fall low enough, and useBankNote hands inactive ones out again.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BankNoteCollectionController : MonoBehaviour {
	public GameObject prefabBankNote;
	public float height;
	public int defaultPoolSize;
	public int startAmount;
	public Vector2 randomRange;
	public Vector2 launchOffset;

	/// <summary>
	/// Grows without limit, because useBankNote appends a new instance whenever every pooled note
	/// is active.
	/// </summary>
	private List<GameObject> _bankNotePool;
	public int usingCurrency;
	public bool firing = true;
	private Transform _usingParent;
	public Transform usingParent;

	void Start () {
		if (usingParent != null) {
			_usingParent = usingParent;
		} else {
			_usingParent = transform;
		}

		_bankNotePool = new List<GameObject>();
		for (int i=0; i < defaultPoolSize; i++) {
			GameObject bankNote = Instantiate (prefabBankNote) as GameObject;
			bankNote.transform.SetParent (_usingParent);
			bankNote.SetActive (false);

			_bankNotePool.Add (bankNote);
		}

		// Overwrites any Inspector value with this object's y, and each note spawns within ±1 of
		// it.
		height = transform.position.y;

		for (int i=0; i < startAmount; i++) {
			fire ();
		}

		StartCoroutine ("_launch");
	}

	public GameObject useBankNote() {
		foreach (var item in _bankNotePool) {
			if (!item.activeSelf) {
				// Set before SetActive(true) because BankNoteController reads currencyType in
				// OnEnable to choose its materials.
				item.GetComponent<BankNoteController>().currencyType = usingCurrency;
				item.SetActive (true);
				return item;
			}
		}

		GameObject newBankNote = Instantiate (prefabBankNote) as GameObject;
		// Turned off and back on so that OnEnable runs again after currencyType is assigned.
		newBankNote.SetActive (false);
		newBankNote.GetComponent<BankNoteController>().currencyType = usingCurrency;
		newBankNote.transform.SetParent (_usingParent);
		_bankNotePool.Add(newBankNote);
		newBankNote.SetActive (true);
		return newBankNote;
	}

	IEnumerator _launch () {
		while (firing) {
			fire ();
			yield return new WaitForSeconds (UnityEngine.Random.Range(launchOffset.x, launchOffset.y));
		}
	}

	private void fire () {
		GameObject note = useBankNote ();
		// With this object at x=0, z=0 and randomRange (2,3), x falls in [-2,2] and z in [-3,3],
		// so randomRange.y spreads along z.
		note.transform.position = new Vector3 (UnityEngine.Random.Range (this.transform.position.x - randomRange.x, this.transform.position.x + randomRange.x), UnityEngine.Random.Range (height - 1, height + 1), UnityEngine.Random.Range (this.transform.position.z - randomRange.y, this.transform.position.z + randomRange.y));
	}
}
