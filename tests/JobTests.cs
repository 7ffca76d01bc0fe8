using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

// Each test opens the example's scenes on the engine stand-in and steps it frame by frame.
public class JobTests {
	readonly StringWriter _log = new ();

	public JobTests () {
		Console.SetOut (_log);
		// Error output goes to the same writer, so Debug.LogError lines show up in Log too.
		Console.SetError (Console.Out);
	}

	string Log {
		// The relay's tasks write to this writer while a test polls, so reads take the lock on
		// Console.Out.
		get { lock (Console.Out) return _log.ToString (); }
	}

	static void Frames (int count, params KeyCode[] keys) {
		for (int i = 0; i < count; i++) Engine.Frame (keys);
	}

	static T Find<T> () where T : Component => Object.FindObjectsOfType<T> ().Single ();

	static void Open (string control = "Local", string relay = "127.0.0.1:1") => Scenes.Open (control, relay);

	/// <summary>
	/// The tap asks for play, and the first frame swaps the scenes at its end. The second frame
	/// gives the new objects Start, Update and a render, so frames: 1 stops before any of these.
	/// </summary>
	static void Play (string control = "Local", string relay = "127.0.0.1:1", int frames = 2) {
		Open (control, relay);
		Find<ManualSceneController> ().loadScene ();
		Frames (frames);
	}

	static void Wait (Func<bool> done) {
		// Polls every 10 ms for up to 500 tries, about 5 s, for output that arrives on other
		// threads.
		for (int i = 0; i < 500 && !done (); i++) Thread.Sleep (10);
		Assert.True (done ());
	}

	static HttpListener StartRelay (out string host) {
		// Port 0 makes the system pick a free port, which is released and then handed to the
		// relay.
		var probe = new TcpListener (IPAddress.Loopback, 0);
		probe.Start ();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop ();
		host = "127.0.0.1:" + port;
		return Relay.Start (port);
	}

	static string[] Shaders () => Scenes.Passes (Find<Camera> ().targetTexture).Select (m => m.shader.name).ToArray ();

	[Fact]
	public void FountainLaunchesTwdNotesAroundItThatFallAndAreReused () {
		Open ();
		Engine.Frame ();
		Transform fountain = Find<BankNoteCollectionController> ().transform;
		var notes = Object.FindObjectsOfType<BankNoteController> ();
		// The prefab is not counted, because a prefab is never active in the hierarchy.
		Assert.Equal (6, notes.Length);
		foreach (var note in notes) {
			Assert.InRange (note.transform.position.x, -2, 2);
			Assert.InRange (note.transform.position.y, 3.9f, 6);
			Assert.InRange (note.transform.position.z, -2, 2);
			Assert.Equal ("twdFace1", note.faceRenderer1.material.name);
			Assert.Equal ("twdFace2", note.faceRenderer2.material.name);
		}
		float y = notes[0].transform.position.y;
		Frames (25);
		Assert.True (notes[0].transform.position.y < y - 0.2f);
		Frames (300);
		Assert.All (Object.FindObjectsOfType<BankNoteController> (), n => Assert.True (n.transform.position.y >= 0.75f));
		// After 325 frames the fountain still has its 15 pooled notes, so fallen notes were reused
		// rather than added.
		Assert.Equal (15, Engine.objects.Count (g => g.transform.parent == fountain));
	}

	[Fact]
	public void ThePoolGrowsWhenEveryNoteIsInUse () {
		Open ();
		Engine.Frame ();
		var fountain = Find<BankNoteCollectionController> ();
		// Six notes are out after the first frame and nine more take the rest of the 15, so the
		// tenth call has to add a sixteenth.
		for (int i = 0; i < 9; i++) fountain.useBankNote ();
		GameObject grown = fountain.useBankNote ();
		Assert.Equal (16, Engine.objects.Count (g => g.transform.parent == fountain.transform));
		Assert.True (grown.activeSelf);
		Assert.Equal ("twdFace1", grown.GetComponent<BankNoteController> ().faceRenderer1.material.name);
	}

	[Fact]
	public void CurrencyCubeCarriesTheLocalCurrencyOnACollider () {
		Open ();
		var cube = Find<CurrencyCubeController> ();
		Assert.Equal (1, cube.currencyType);
		Assert.True (cube.GetComponent<Collider> ());
	}

	[Fact]
	public void CameraRunsItsFrameThroughTheFourEffects () {
		Play ();
		var passes = Scenes.Passes (Find<Camera> ().targetTexture);
		Assert.Equal (new[] { "Grayscale", "Sepia", "Twirl", "Vortex" }, Shaders ());
		Assert.Equal ("grayscaleRamp", ((Texture)passes[0].values["_RampTex"]).name);
		Assert.Equal (0f, passes[0].values["_RampOffset"]);
		// The 50 degrees are stored in radians.
		Assert.Equal (50 * Mathf.Deg2Rad, passes[2].values["_Angle"]);
		Assert.Equal (new Vector4 (0.5f, 0.5f, 0.3f, 0.3f), passes[2].values["_CenterRadius"]);
		Assert.Equal (new Vector4 (0.5f, 0.5f, 0.4f, 0.4f), passes[3].values["_CenterRadius"]);
	}

	[Fact]
	public void AnEffectWhoseShaderIsUnsupportedTurnsItselfOff () {
		// One frame loads play without Start or a render, so the unsupported shader is in place
		// before the effects first run.
		Play (frames: 1);
		Find<TwirlEffect> ().shader.isSupported = false;
		Engine.Frame ();
		Assert.False (Find<TwirlEffect> ().enabled);
		Assert.Equal (new[] { "Grayscale", "Sepia", "Vortex" }, Shaders ());
	}

	[Fact]
	public void ADisabledEffectDestroysItsMaterialAndMakesANewOne () {
		Play ();
		var grayscale = Find<GrayscaleEffect> ();
		Material first = Scenes.Passes (Find<Camera> ().targetTexture)[0];
		grayscale.enabled = false;
		// A destroyed material compares equal to null through Object's == operator.
		Assert.True (first == null);
		grayscale.enabled = true;
		Engine.Frame ();
		Material second = Scenes.Passes (Find<Camera> ().targetTexture)[0];
		Assert.True (second != null && second != first);
	}

	[Fact]
	public void HelloAndInputProxyGreetTheRelayAndGetTheConnectionCode () {
		using var relay = StartRelay (out string host);
		Play ("RemoteSocket", host);
		// Hello and InputProxy each greet the relay, so two hellos and two replies are expected,
		// and the replies arrive on other threads.
		Wait (() => Regex.Matches (Log, @"ws OnMessage \|hello\|gsc\|\d{4}\n").Count == 2 && Regex.IsMatch (Log, @"Connection Code is \d{4}"));
		Assert.Equal (2, Regex.Matches (Log, "relay received {\"cmd\":\"hello\",\"from\":\"gsc\"}").Count);
	}

	[Fact]
	public void PhoneKeysMoveForPressSegAndOtherMessagesAreWrongCommands () {
		using var relay = StartRelay (out string host);
		Play ("RemoteSocket", host);
		Wait (() => Log.Contains ("Connection Code is"));
		// Each tuple is a phone key code with the v and h it should set. The value arrives on a
		// socket thread, holds through one frame and is back to zero two frames later.
		foreach (var (key, v, h) in new[] { ("73", 1f, 0f), ("75", -1f, 0f), ("74", 0f, -1f), ("76", 0f, 1f) }) {
			Relay.Broadcast ("|kd|" + key);
			Wait (() => InputProxy.v == v && InputProxy.h == h);
			Engine.Frame ();
			Assert.Equal ((v, h), (InputProxy.v, InputProxy.h));
			Frames (2);
			Assert.Equal ((0f, 0f), (InputProxy.v, InputProxy.h));
		}
		Relay.Broadcast ("oops");
		Wait (() => Log.Contains ("Wrong cmd : oops"));
	}

	[Fact]
	public void KeyboardWalksTurnsAndStrafesAndTurnsTheView () {
		Play ();
		Transform player = Find<SimplePlayerController> ().transform, view = player.GetComponent<SimplePlayerController> ().view;
		// Traced from the expected values over 50 frames, or 1 s: the player walks forward 6 a
		// second, back 4.5, sideways 4.8, and turns 18 degrees a second. 25 frames of UpArrow
		// pitch the view 14 degrees, 28 a second, and one frame of Space levels it.
		Frames (50, KeyCode.W);
		Assert.Equal (6, player.position.z, 3);
		Frames (50, KeyCode.S);
		Assert.Equal (1.5f, player.position.z, 3);
		Frames (50, KeyCode.E);
		Assert.Equal (4.8f, player.position.x, 3);
		Frames (50, KeyCode.Q);
		Assert.Equal (0, player.position.x, 3);
		Frames (50, KeyCode.D);
		Assert.Equal (Math.Sin (18 * Mathf.Deg2Rad), player.forward.x, 3);
		Frames (50, KeyCode.A);
		Assert.Equal (0, player.forward.x, 3);
		Frames (25, KeyCode.UpArrow);
		Assert.Equal (Math.Sin (14 * Mathf.Deg2Rad), view.forward.y, 3);
		Frames (1, KeyCode.Space);
		Assert.Equal (0, view.forward.y, 3);
	}

	[Fact]
	public void GazeAtTheDownPadStartsWalkingAndAtTheUpPadStopsIt () {
		Play ("LocalView");
		Transform player = Find<SimplePlayerController> ().transform;
		// With LocalView no key walks the player. At 28 degrees a second, 40 frames of DownArrow
		// pitch the gaze about 22 degrees down onto downPad. Then 80 frames up reach about 22
		// degrees up, onto upPad.
		Frames (50);
		Assert.Equal (0, player.position.z, 3);
		Frames (40, KeyCode.DownArrow);
		float z = player.position.z;
		Frames (25);
		Assert.Equal (z + 3, player.position.z, 3);
		Frames (80, KeyCode.UpArrow);
		z = player.position.z;
		Frames (25);
		Assert.Equal (z, player.position.z, 3);
	}

	[Fact]
	public void TapShowsTheLoadingImageAndOpensThePlayScene () {
		Open ();
		var loader = Find<ManualSceneController> ();
		loader.loadScene ();
		Assert.False (loader.tapImg.activeSelf);
		Assert.True (loader.loadingImg.activeSelf);
		Assert.Equal (1, loader.loadingImg.GetComponent<Image> ().color.a);
		Engine.Frame ();
		Assert.True (Find<SimplePlayerController> ());
		Assert.Empty (Object.FindObjectsOfType<ManualSceneController> ());
	}

	[Fact]
	public void LoadingFadesOutAndInAndASecondTapIsIgnored () {
		Open ();
		var loader = Find<ManualSceneController> ();
		// An unknown scene makes LoadLevelAsync log an error and return null, so welcome stays and
		// the fade can be watched.
		loader.toSceneName = "missing";
		loader.loadScene ();
		Image image = loader.loadingImg.GetComponent<Image> ();
		Frames (50);
		// Alpha is near 0.5 after 1 s, near 0 after 2 s and back near 1 after 4 s.
		Assert.InRange (image.color.a, 0.45f, 0.55f);
		loader.loadScene ();
		Assert.InRange (image.color.a, 0.45f, 0.55f);
		Frames (50);
		Assert.InRange (image.color.a, 0, 0.05f);
		Frames (100);
		Assert.InRange (image.color.a, 0.9f, 1);
	}

	[Fact]
	public void PlayAnalyticsCountsLooksAndReportsEnterPauseAndQuit () {
		Play ();
		Assert.Contains ("UnityAnalytics.CustomEvent inPlay.enter startSeconds=", Log);
		for (int i = 0; i < 4; i++) UAIHandler.handleOnLookUp ();
		UAIHandler.handleOnLookDown ();
		UAIHandler.handleOnTrigger ();
		// Four look-ups give three lines, at counts 1, 2 and 4.
		Assert.Equal ("1 2 4", string.Join (" ", Regex.Matches (Log, @"inPlay.lookup last=\S+ lookup=(\d+)").Select (m => m.Groups[1].Value)));
		Assert.Matches (@"inPlay.lookdown last=\S+ lookdown=1\n", Log);
		Engine.Send ("OnApplicationPause", true);
		Engine.Send ("OnApplicationQuit");
		Assert.Matches (@"inPlay.quitOrPause mode=pause, last=\S+ pauseStatus=True, lookup=4, lookdown=1, trigger=1\n", Log);
		Assert.Matches (@"inPlay.quitOrPause mode=quit, last=\S+ lookup=4, lookdown=1, trigger=1\n", Log);
	}

	[Fact]
	public void WelcomeAnalyticsStartsTheSdkAndReportsEnterPauseAndQuit () {
		Open ();
		Engine.Frame ();
		Assert.Contains ("UnityAnalytics.StartSDK ", Log);
		Assert.Matches (@"inWelcome.enter startSeconds=\S+ device=" + SystemInfo.deviceModel, Log);
		Engine.Send ("OnApplicationPause", true);
		Engine.Send ("OnApplicationQuit");
		Assert.Matches (@"inWelcome.quitOrPause mode=pause, last=", Log);
		Assert.Matches (@"inWelcome.quitOrPause mode=quit, last=", Log);
	}
}
