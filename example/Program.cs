// The host's part, which Unity does for the game: builds the welcome and play scenes as their scene files
// hold them, on the engine stand-in, and runs the player loop on commands read one a line.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scenes.Open has to run before any frame: it fills Engine's scene and layer tables and loads
/// welcome, and each load clears the previous objects and coroutines.
/// </summary>
public static class Scenes {
	// control and relay are the play scene's control type and relay host; null keeps the scripts' own.
	public static void Open (string control, string relay) {
		// Play puts the pad boxes on layer 8 by number but gives InputProxy the name "pad", so
		// this entry lets LayerMask.NameToLayer map one to the other.
		Engine.layers["pad"] = 8;
		Engine.scenes["welcome"] = Welcome;
		// The lambda keeps control and relay, so every load of play uses the command-line choices.
		Engine.scenes["play"] = () => Play (control, relay);
		Engine.Load ("welcome");
	}

	static void Welcome () {
		new GameObject ("Main Camera").AddComponent<Camera> ();
		// As a prefab the note gets no messages and is not found by FindObjectsOfType; only copies
		// of it take part.
		GameObject note = Engine.Prefab ("bankNote");
		note.AddComponent<Rigidbody> ();
		var bankNote = note.AddComponent<BankNoteController> ();
		bankNote.faceRenderer1 = Child (note, "face1").AddComponent<MeshRenderer> ();
		bankNote.faceRenderer2 = Child (note, "face2").AddComponent<MeshRenderer> ();
		bankNote.twdFace1 = new Material (null) { name = "twdFace1" };
		bankNote.twdFace2 = new Material (null) { name = "twdFace2" };
		bankNote.usdFace1 = new Material (null) { name = "usdFace1" };
		bankNote.usdFace2 = new Material (null) { name = "usdFace2" };
		var fountain = new GameObject ("fountain");
		fountain.transform.position = new Vector3 (0, 5, 0);
		var notes = fountain.AddComponent<BankNoteCollectionController> ();
		notes.prefabBankNote = note;
		notes.defaultPoolSize = 15;
		notes.startAmount = 5;
		notes.randomRange = new Vector2 (2, 2);
		notes.launchOffset = new Vector2 (0.2f, 0.5f);
		notes.usingCurrency = 1;
		new GameObject ("currencyCube").AddComponent<CurrencyCubeController> ();
		var loader = new GameObject ("sceneController").AddComponent<ManualSceneController> ();
		(loader.tapImg = Child (loader.gameObject, "tapImg")).AddComponent<Image> ();
		(loader.loadingImg = Child (loader.gameObject, "loadingImg")).AddComponent<Image> ();
		loader.loadingImg.SetActive (false);
		loader.toSceneName = "play";
		new GameObject ("analytics").AddComponent<UnityAnalyticsIntegration> ();
	}

	/// <summary>
	/// SetParent keeps the world position and a new object starts at the origin, so callers set
	/// localPosition afterwards to place the child against its parent.
	/// </summary>
	static GameObject Child (GameObject parent, string name) {
		var child = new GameObject (name);
		child.transform.SetParent (parent.transform);
		return child;
	}

	static void Play (string control, string relay) {
		var player = new GameObject ("Player");
		player.transform.position = new Vector3 (0, 1, 0);
		player.AddComponent<Rigidbody> ().useGravity = false;
		GameObject view = Child (player, "View");
		view.transform.localPosition = new Vector3 (0, 0.6f, 0);
		// Blit records nothing into a null target, and Passes reads the chain back from this
		// texture.
		view.AddComponent<Camera> ().targetTexture = new RenderTexture ();
		// Effects render in the order they are added: Grayscale, Sepia, Twirl, Vortex.
		Effect<GrayscaleEffect> (view, "Grayscale").textureRamp = new Texture { name = "grayscaleRamp" };
		Effect<SepiaToneEffect> (view, "Sepia");
		Effect<TwirlEffect> (view, "Twirl");
		Effect<VortexEffect> (view, "Vortex");
		player.AddComponent<SimplePlayerController> ().view = view.transform;
		var input = new GameObject ("InputProxy").AddComponent<InputProxy> ();
		// An unknown name makes Enum.Parse throw ArgumentException when play is built.
		if (control != null) input.ctrlType = Enum.Parse<InputProxy.ControlType> (control);
		input.vkbHost = relay ?? input.vkbHost;
		input.padLayerName = "pad";
		input.rayDistance = 20;
		input.viewReffenceTarget = view.transform;
		// Wide flat boxes above and below the eyes: the view hits one only when it has turned up or down.
		foreach (var (pad, height) in new[] { ("upPad", 2.5f), ("downPad", -1f) }) {
			GameObject box = Child (player, pad);
			box.layer = 8;
			box.transform.localPosition = new Vector3 (0, height, 0);
			// The underside of upPad is 1.8 above the eyes and the top of downPad is 1.5 below.
			// Within their half-width of 5, a ray reaches upPad only at an upward pitch whose
			// tangent is at least 0.36, about 20 degrees. It reaches downPad only at a downward
			// pitch whose tangent is at least 0.3, about 17 degrees.
			box.AddComponent<Collider> ().size = new Vector3 (10, 0.2f, 10);
		}
		new GameObject ("UAIHandler").AddComponent<UAIHandler> ();
		var hello = new GameObject ("Hello").AddComponent<Hello> ();
		hello.vkbHost = relay ?? hello.vkbHost;
	}

	static T Effect<T> (GameObject view, string shader) where T : ImageEffectBase {
		var effect = view.AddComponent<T> ();
		effect.shader = new Shader { name = shader };
		return effect;
	}

	// The materials that a camera's last frame went through, first to last.
	public static List<Material> Passes (RenderTexture frame) {
		var passes = new List<Material> ();
		// Each blit stores its source and material in the destination, so the loop walks back from
		// the target to the blank first source, which has no material. Insert at 0 puts the first
		// pass first, and a null target gives an empty list.
		for (; frame != null && frame.material != null; frame = frame.source as RenderTexture) passes.Insert (0, frame.material);
		return passes;
	}
}

static class Program {
	static void Main (string[] args) {
		Scenes.Open (args.Length > 0 ? args[0] : null, args.Length > 1 ? args[1] : null);
		string line;
		while ((line = Console.ReadLine ()) != null && line.Trim () != "quit") {
			string[] words = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
			try {
				if (words.Length == 0) continue;
				else if (words[0] == "wait") Run (float.Parse (words[1]));
				else if (words[0] == "tap") UnityEngine.Object.FindObjectsOfType<ManualSceneController> ()[0].loadScene ();
				else if (words[0] == "pause" || words[0] == "resume") Engine.Send ("OnApplicationPause", words[0] == "pause");
				else if (words[0] == "show") Show ();
				else {
					// A trailing number is the hold time: "W 1" holds W for 50 frames, and "Up
					// Left" holds UpArrow and LeftArrow for one frame.
					bool timed = float.TryParse (words[^1], out float seconds);
					Run (timed ? seconds : Time.deltaTime, words.SkipLast (timed ? 1 : 0).Select (Key).ToArray ());
				}
			} catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException) {
				// Bad numbers, unknown keys, wait with no time and tap with no loader in the scene
				// all end here, and the loop goes on.
				Console.Error.WriteLine ("unknown command: " + line);
			}
		}
		Engine.Send ("OnApplicationQuit");
	}

	/// <summary>
	/// A name that is neither a KeyCode nor a KeyCode once Arrow is added throws ArgumentException,
	/// which Main catches.
	/// </summary>
	static KeyCode Key (string word) => Enum.TryParse (word, out KeyCode key) ? key : Enum.Parse<KeyCode> (word + "Arrow");

	// Runs frames in real time for that long, the keys held.
	static void Run (float seconds, params KeyCode[] keys) {
		// One second gives 50 frames of the fixed 0.02 s step, and anything under one step still
		// gives one frame; the 20 ms sleep keeps frames near real time.
		for (int i = Math.Max (1, (int)Math.Round (seconds / Time.deltaTime)); i > 0; i--) {
			Engine.Frame (keys);
			Thread.Sleep (20);
		}
	}

	static void Show () {
		foreach (var g in Engine.objects.Where (g => g.activeInHierarchy)) {
			string line = g.name + " " + g.transform.position + " facing " + g.transform.forward;
			var renderer = g.GetComponent<MeshRenderer> ();
			if (renderer && renderer.material) line += " material " + renderer.material.name;
			var image = g.GetComponent<Image> ();
			if (image) line += " alpha " + image.color.a;
			var camera = g.GetComponent<Camera> ();
			if (camera) line += " frame " + string.Join (" > ", Scenes.Passes (camera.targetTexture).Select (m => m.shader.name));
			Console.WriteLine (line);
		}
	}
}
