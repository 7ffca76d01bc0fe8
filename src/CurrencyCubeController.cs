/*
 * Holds a currency type on an object that must have a collider, and its lifecycle methods are
 * empty.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class CurrencyCubeController : MonoBehaviour {
	public int currencyType = 1;

	void Awake () {

	}

	void Start () {
	
	}

	void Update () {
	
	}
}
