/*
 * Opens a WebSocket to vkbHost when the component starts and logs each connection event. On open
 * it sends one JSON hello command, and incoming messages are only logged.
 */
using UnityEngine;
using WebSocketSharp;

public class Hello : MonoBehaviour
{

	public string vkbHost = "relay.example";
	WebSocket _ws;

	void Awake()
	{
	}

	// Use this for initialization
	void Start ()
	{
		_ws = new WebSocket ("ws://" + vkbHost);
		_ws.OnOpen+= _onOpen;
		_ws.OnError+= _onError;
		_ws.OnMessage+= _onMessage;
		_ws.OnClose+= _onClose;
		_ws.Connect ();
	}

	// Update is called once per frame
	void Update () {
		
	}


	public void _onOpen(object sender, System.EventArgs e) {
		Debug.Log ("ws OnOpen");
		_ws.Send ("{\"cmd\":\"hello\",\"from\":\"gsc\"}");
	}

	public void _onError(object sender, ErrorEventArgs e) {
		Debug.LogError ("ws OnError : " + e.Message);
	}

	public void _onClose(object sender, CloseEventArgs e) {
		Debug.Log ("ws OnClose");
	}

	public void _onMessage(object sender, MessageEventArgs e) {
		Debug.Log ("ws OnMessage " + e.Data);
	}
}
