using UnityEngine;
using WebSocketSharp;

public class InputProxy : MonoBehaviour  {

	#if UNITY_EDITOR
	public ControlType ctrlType = ControlType.Local;
	#else
	public ControlType ctrlType = ControlType.RemoteSocket;
	#endif

	public static bool hasVq;

	public static float h{
		get {
			if (current.ctrlType == ControlType.RemoteSocket) {
				return current._socketSavedH;
			} else {
				return current._getH ();
			}
		}
	}

	public static float s{
		get {
			if (current.ctrlType != ControlType.Local) return 0f;
			return current._getS ();
		}
	}

	public static float v{
		get {
			if (current.ctrlType == ControlType.LocalView) {
				if (current._viewWalking) {
					return 1f;
				} else {
					return 0f;
				}
			} else if (current.ctrlType == ControlType.RemoteSocket) {
				return current._socketSavedV;
			} else {
				return current._getV ();
			}
		}
	}

	public static Quaternion vq{
		get {
			return current._getViewQua ();
		}
	}

	public float viewRotateSpeed = 28f;
	public Transform viewReffenceTarget;

	public delegate void OnLookForwardEvent();
	public event OnLookForwardEvent onLookForwardEvent;

	public delegate void OnMoveEvent(float v);
	public event OnMoveEvent onMoveEvent;

	public delegate void OnTurnEvent(float v);
	public event OnTurnEvent onTurnEvent;

	public enum ControlType{
		Local,
		LocalView,
		RemoteSocket
	}

	public static InputProxy current = null;

	public string padLayerName;
	int _padLayerMask;

	public float rayDistance;
	Transform camTrans;
	bool _viewWalking;

	public string vkbHost = "relay.example";
	WebSocket _ws;
	char[] _cmdSeps;

	public float pressSeg = 0.04f;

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
		if(e.Data.Length > 0 && e.Data.Substring(0, 1) == "|"){
			string[] c = e.Data.Split(_cmdSeps);
			_handleCommand(c);
		}else{
			Debug.LogError ("Wrong cmd : " + e.Data);
		}
	}

	void _handleCommand(string[] cmd){
		if(cmd.Length > 1){
			if(cmd[1] == "kd" && cmd.Length > 2){
				if(cmd[2] == "73"){
					_socketSavedV = 1f;
					_socketSavedVClean = _refTime + pressSeg;
				}else if(cmd[2] == "75"){
					_socketSavedV = -1f;
					_socketSavedVClean = _refTime + pressSeg;
				}else if(cmd[2] == "74"){
					_socketSavedH = -1f;
					_socketSavedHClean = _refTime + pressSeg;
				}else if(cmd[2] == "76"){
					_socketSavedH = 1f;
					_socketSavedHClean = _refTime + pressSeg;
				}
			}
			if(cmd[1] == "hello" && cmd.Length > 3){
				Debug.Log("Connection Code is " + cmd[3]);
			}
		}
	}

	void Awake(){
		current = this;
		camTrans = Camera.main.transform;
	}

	// Use this for initialization
	void Start () {
		if(ctrlType == ControlType.LocalView && !string.IsNullOrEmpty(padLayerName)){
			_padLayerMask = 1 << LayerMask.NameToLayer(padLayerName);
		}
		if (ctrlType == ControlType.RemoteSocket) {
			_cmdSeps = new char[]{ '|' };
			_ws = new WebSocket ("ws://" + vkbHost);
			_ws.OnOpen+= _onOpen;
			_ws.OnError+= _onError;
			_ws.OnMessage+= _onMessage;
			_ws.OnClose+= _onClose;
			_ws.Connect ();
		}
	}

	float _refTime;
	float _socketSavedV;
	float _socketSavedVClean;
	float _socketSavedH;
	float _socketSavedHClean;

	// Update is called once per frame
	void Update () {
		_refTime = Time.time;
		if(ctrlType == ControlType.LocalView){
			Debug.Log(_padLayerMask);
			RaycastHit hit;
			if(Physics.Raycast(camTrans.position, camTrans.forward, out hit, rayDistance, _padLayerMask)){
				Debug.Log("hit.collider.name is " + hit.collider.name);
				if(hit.collider.name == "upPad"){
					_viewWalking = false;
				}else if(hit.collider.name == "downPad"){
					_viewWalking = true;
				}
			}
		}
		if(onLookForwardEvent != null && Input.GetKeyDown(KeyCode.Space)){
			onLookForwardEvent();
		}
	}

	void LateUpdate(){
		/// clean socket cmd data
		if(Time.time > _socketSavedVClean){
			_socketSavedV = 0f;
		}
		if(Time.time > _socketSavedHClean){
			_socketSavedH = 0f;
		}
	}

	float _getH(){
		if(Input.GetKey(KeyCode.D)) return 1f;
		if(Input.GetKey(KeyCode.A)) return -1f;
		return 0f;
	}

	float _getV(){
		if(Input.GetKey(KeyCode.W)) return 1f;
		if(Input.GetKey(KeyCode.S)) return -1f;
		return 0f;
	}

	float _getS(){
		if(Input.GetKey(KeyCode.Q)) return -1f;
		if(Input.GetKey(KeyCode.E)) return 1f;
		return 0f;
	}

	Quaternion _getViewQua(){
		float xRot = 0f;
		float yRot = 0f;
		/// pitch, Up/Down = -/+ around X-axis
		if(Input.GetKey(KeyCode.UpArrow)){
			xRot = viewRotateSpeed * -1f;
		}else if(Input.GetKey(KeyCode.DownArrow)){
			xRot = viewRotateSpeed;
		}
		/// yaw/turn, Left/right = -/+ around Y-axis
		if(Input.GetKey(KeyCode.LeftArrow)){
			yRot = viewRotateSpeed * -1f;
		}else if(Input.GetKey(KeyCode.RightArrow)){
			yRot = viewRotateSpeed;
		}
		
		if(xRot != 0f || yRot != 0f){
			Vector3 rotVector = new Vector3(xRot, yRot, 0f);
			Quaternion q = Quaternion.Euler (rotVector * Time.deltaTime);
			hasVq = true;
			return q * viewReffenceTarget.localRotation;
		}
		hasVq = false;
		return new Quaternion();
	}
}
