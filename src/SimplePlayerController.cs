/*
 * Each physics step reads the InputProxy axes and builds one movement vector from forward input
 * (v) and sideways input (s). Turn input (h) rotates the Rigidbody directly, and the body is moved
 * only while moving is true. The view takes InputProxy's rotation when hasVq is set, and resets to
 * identity on the look-forward event.
 */
using UnityEngine;

[RequireComponent (typeof (Rigidbody))]
public class SimplePlayerController : MonoBehaviour {

	public Transform view;

	public bool moving;
	
	public float moveSpeed = 6;
	public Vector3 rotateSpeed = new Vector3(0,18,0);
	
	Vector3 _movement;
	Rigidbody _body;

	void Awake ()
	{
		_body = GetComponent<Rigidbody> ();
	}

	// Use this for initialization
	void Start () {
		// InputProxy.current is assigned in InputProxy.Awake, which has run before this Start for
		// objects present when the scene loads.
		InputProxy.current.onLookForwardEvent+= LookForward;
	}

	void FixedUpdate () {

		
		float v = InputProxy.v;
		float h = InputProxy.h;
		float s = InputProxy.s;
		_movement = Vector3.zero;
		Move (v);
		Turn (h);
		// Shift runs after Move, so a sideways key sets moving back to true after Move has cleared
		// it.
		Shift (s);
		if(moving){
			_body.MovePosition (transform.position + _movement);
		}

		// The vq getter is what sets hasVq, so it must be read before hasVq is checked.
		Quaternion vq = InputProxy.vq;
		if(InputProxy.hasVq){
			Look(vq);
		}
	}
	
	void Move (float v)
	{
		if(v > 0){
			_movement += transform.forward * moveSpeed * Time.deltaTime;
			moving = true;
		}else if(v < 0){
			// Backward speed is 0.75 of forward speed: with moveSpeed 6 that is 4.5 units per
			// second.
			_movement += transform.forward * moveSpeed * Time.deltaTime * -0.75F;
			moving = true;
		}else{
			moving = false;
		}
	}
	
	void Turn (float h)
	{
		if(h != 0){
			if(h > 0){
			// With rotateSpeed (0,18,0) the body yaws 18 degrees per second.
			_body.MoveRotation (transform.rotation * Quaternion.Euler (rotateSpeed * Time.deltaTime));
			}else if(h < 0){
			_body.MoveRotation (transform.rotation * Quaternion.Euler (rotateSpeed * Time.deltaTime * -1F));
			}
		}
	}

	void Shift(float s){
		if(s != 0){
			if(s > 0){
				_movement += transform.right * moveSpeed * Time.deltaTime * 0.8f;
				moving = true;
			}else if(s < 0){
				_movement += transform.right * moveSpeed * Time.deltaTime * -0.8F;
				moving = true;
			}
		}
	}

	void Look(Quaternion vq){
		view.localRotation = vq;
	}

	void LookForward(){
		view.localRotation = Quaternion.identity;
	}
}
