/*
 * On each activation, a bank note picks its face materials by currencyType and is given a random
 * spin. It deactivates itself below y 0.75 so the pool can reuse it.
 */
using UnityEngine;
using UnityEngine.UI;

public class BankNoteController : MonoBehaviour {
	public int currencyType;
	public MeshRenderer faceRenderer1;
	public MeshRenderer faceRenderer2;
	public Material twdFace1;
	public Material twdFace2;
	public Material usdFace1;
	public Material usdFace2;

	private bool _fading = false;

	void Start () {

	}

	void OnEnable () {
		// Only 1 selects the twd faces, and any other value, including 0, shows usd.
		if (this.currencyType == 1) {
			faceRenderer1.material = twdFace1;
			faceRenderer2.material = twdFace2;
		} else {
            faceRenderer1.material = usdFace1;
            faceRenderer2.material = usdFace2;
        }
		this.rigidbody.AddTorque (new Vector3(UnityEngine.Random.Range(12f, 35f), UnityEngine.Random.Range(8f, 45f), UnityEngine.Random.Range(5f, 14f)));
	}

	void Update () {
		if (this.transform.position.y < 0.75f) {
			this.gameObject.SetActive (false);
		}
	}

	void FixedUpdate () {
	
	}
}
