/*
 * Drives the controller scene end to end through a stepped frame loop, with the test acting as the
 * game on a transport host of its own. World's Dispose destroys every root object, shuts the
 * transport down and steps one frame, so each test starts from an empty world; parallel runs are
 * disabled because all tests share that world and transport. SceneTests builds the scene on fixed
 * ports, then opens a game host, reads from it into a shared buffer and sends on its reliable
 * channel. It polls with Until until the scene reaches an expected screen or the game receives an
 * expected event.
 */
using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The engine stand-in is one world: each test leaves it empty.
/// </summary>
public abstract class World : IDisposable
{
	public void Dispose()
	{
		// Only roots are taken, inactive ones included, so destroying each root also removes its
		// children.
		foreach (Transform transform in UnityEngine.Object.FindObjectsOfType<Transform>(true).Where(t => t.parent == null))
		{
			// Deactivating first keeps the root from acting during the frame step below, since
			// Unity applies Destroy later rather than at once.
			transform.gameObject.SetActive(false);
			UnityEngine.Object.Destroy(transform.gameObject);
		}
		NetworkTransport.Shutdown();
		// A zero-time step lets the pending destroys complete before the next test builds its
		// scene.
		FrameLoop.Step(0f);
	}

	protected static void Until(Func<bool> condition)
	{
		bool met;
		// The condition is checked before each step, so a condition already true steps nothing.
		// The assignment keeps the last result for the assert, and the cap is 400 steps of 0.05 s,
		// or 20 s of scene time.
		for (int frame = 0; !(met = condition()) && frame < 400; frame++)
		{
			FrameLoop.Step(0.05f);
			Thread.Sleep(1);
		}
		Assert.True(met);
	}

	protected static GameObject Find(string name)
	{
		// Inactive objects count too; First throws if no object has the name.
		return UnityEngine.Object.FindObjectsOfType<Transform>(true).First(t => t.name == name).gameObject;
	}
}

/// <summary>
/// The controller's scene as the start builds it, with the test as the game on ports of its own.
/// </summary>
public class SceneTests : World
{
	const int GamePort = 47016;
	readonly byte[] _data = new byte[1024];
	/// <summary>
	/// Host id of the game, connection id of the controller on that host, and byte count of the
	/// last receive.
	/// </summary>
	int _game, _controller, _size;

	static string Screen
	{
		get { return UIScreenController.Instance.CurrentScreenKey; }
	}

	void Build(bool debug = false)
	{
		GameObject scene = Program.BuildScene();
		NetworkControllerClient client = scene.GetComponentsInChildren<NetworkControllerClient>(true)[0];
		// Ports and the debug flag are set before SetActive, so the components already have them
		// when the scene turns on.
		client._ClientPort = 47015;
		client._ServerPort = GamePort;
		scene.GetComponentsInChildren<ControllerManager>(true)[0]._Debug = debug;
		scene.SetActive(true);
		FrameLoop.Step(0.1f);
	}

	void AddGame(bool discovery)
	{
		ConnectionConfig config = new ConnectionConfig();
		config.AddChannel(QosType.StateUpdate);
		config.AddChannel(QosType.AllCostDelivery);
		// Channel 0 is StateUpdate and channel 1 AllCostDelivery, the one Send uses; the host
		// takes up to 8 connections.
		_game = NetworkTransport.AddHost(new HostTopology(config, 8), GamePort);
		byte error;
		if (discovery)
		{
			// Only a host with broadcast credentials hears the controller's discovery broadcast.
			NetworkTransport.SetBroadcastCredentials(_game, 1000, 1, 1, out error);
		}
	}

	NetworkEventType Receive()
	{
		int connectionId, channelId;
		byte error;
		return NetworkTransport.ReceiveFromHost(_game, out connectionId, out channelId, _data, _data.Length, out _size, out error);
	}

	void Send(params byte[] message)
	{
		byte error;
		NetworkTransport.Send(_game, _controller, 1, message, message.Length, out error);
	}

	void Start(string name)
	{
		FrameLoop.Command("type NameInput " + name);
		// The step lets the typed name reach the button before the tap.
		FrameLoop.Step(0.1f);
		FrameLoop.Command("tap StartButton");
	}

	/// <summary>
	/// As the game does: the controller's discovery makes it connect back.
	/// </summary>
	ControllerClientConnection StartAndConnect()
	{
		AddGame(true);
		Start("Ana");
		Until(() => Receive() == NetworkEventType.BroadcastEvent);
		string address;
		int port;
		byte error;
		NetworkTransport.GetBroadcastConnectionInfo(_game, out address, out port, out error);
		ControllerClientConnection connection = new ControllerClientConnection(_game, address, port);
		_controller = connection.Connect();
		// The connection stays Pending until the game's host reports the ConnectEvent.
		Assert.Equal(ControllerClientConnection.State.Pending, connection._state);
		Until(() => Receive() == NetworkEventType.ConnectEvent);
		connection.ConnectionEstablished();
		return connection;
	}

	void Race()
	{
		// Message 4 carries the game state as its second byte.
		Send(4, (byte)GameState.InEvent, 0);
		Until(() => Screen == "Controller" && !UIScreenController.Instance.AnyTransitionActive());
	}

	[Fact]
	public void TheGameFindsTheControllerGetsItsNameAndControlsAndSendsColourAndRaceState()
	{
		Build();
		ControllerClientConnection connection = StartAndConnect();
		Assert.Equal(ControllerClientConnection.State.Connected, connection._state);
		Until(() => Receive() == NetworkEventType.DataEvent);
		ControlBitPacking.NameMessage name = new ControlBitPacking.NameMessage();
		name.PopulateFromBytes(_data.Take(_size).ToArray());
		Assert.Equal("Ana", name._Name);

		// Message 2 is a colour, here 0, 128, 255, 255, so the check below looks for green 128 on
		// every tinted image.
		Send(2, 0, 128, 255, 255);
		Until(() => UnityEngine.Object.FindObjectsOfType<TintableObjects>(true).All(tinted => ((Color32)tinted.GetComponent<Image>().color).g == 128));
		Race();
		Assert.Equal("Ana", Find("ControllerName").GetComponent<Text>().text);
		FrameLoop.Command("hold Left");
		// Control messages start with 1; holding Left sets bit value 1 in the second byte.
		Until(() => Receive() == NetworkEventType.DataEvent && _data[0] == 1 && _data[1] == 1);

		Send(4, (byte)GameState.EventFinished, 0);
		Until(() => Screen == "EventFinished");
		Assert.Equal("1st", Find("Position").GetComponent<Text>().text);
		Until(() => Find("FirstText").activeInHierarchy);

		byte error;
		NetworkTransport.Disconnect(_game, _controller, out error);
		connection.Disconnect();
		Assert.Equal(ControllerClientConnection.State.Disconnected, connection._state);
		Until(() => Screen == "Connecting");
	}

	[Fact]
	public void StartNeedsANameWithinItsWidthAndSavesItForTheNextLaunch()
	{
		Build();
		Start(string.Empty);
		FrameLoop.Step(0.1f);
		Assert.False(Find("StartButton").GetComponent<Button>().interactable);
		Assert.Equal("Name", Screen);

		FrameLoop.Command("type NameInput Abcdefghijklmnopq");
		FrameLoop.Step(0.1f);
		FrameLoop.Step(0.1f);
		// Seventeen characters were typed, and only the first fifteen fit.
		Assert.Equal("Abcdefghijklmno", Find("NameInput").GetComponent<InputField>().text);
		FrameLoop.Command("tap StartButton");
		Assert.Equal("Connecting", Screen);
		Assert.Equal("Abcdefghijklmno", Find("WaitingName").GetComponent<Text>().text);

		// A fresh world still shows the name, so it outlives the scene.
		Dispose();
		Build();
		Assert.Equal("Abcdefghijklmno", Find("NameInput").GetComponent<InputField>().text);
	}

	[Fact]
	public void AfterFiveSecondsRetryAndHelpShowAndHelpLeadsToAManualConnect()
	{
		Build();
		Start("Ana");
		// 45 steps of 0.1 s are 4.5 s, short of the five seconds.
		for (int frame = 0; frame < 45; frame++)
		{
			FrameLoop.Step(0.1f);
		}
		Assert.False(Find("RetryButton").activeInHierarchy);
		Until(() => Find("RetryButton").activeInHierarchy && Find("HelpButton").activeInHierarchy && !Find("ShowRetryAndHelp").GetComponent<Timeline>().isPlaying);

		FrameLoop.Command("tap RetryButton");
		FrameLoop.Step(0.1f);
		Assert.False(Find("RetryButton").activeInHierarchy);
		Until(() => Find("HelpButton").activeInHierarchy);

		// No discovery: only the manual connect finds this game.
		AddGame(false);
		FrameLoop.Command("tap HelpButton");
		Until(() => Screen == "ManualConnectionScreen" && !UIScreenController.Instance.AnyTransitionActive());
		FrameLoop.Command("type IPAddressInput 127.0.0.1");
		FrameLoop.Command("tap ConnectButton");
		Until(() => Receive() == NetworkEventType.ConnectEvent);
		Until(() => Screen == "Waiting");
	}

	[Fact]
	public void ResumeRebuildsTheTransport()
	{
		Build();
		StartAndConnect();
		Until(() => Screen == "Waiting");
		FrameLoop.Command("pause");
		// After resume the old game host is gone, so it is opened again to see the new broadcast.
		FrameLoop.Command("resume");
		// The transport is one a process: the rebuild closed the game's host too.
		AddGame(true);
		Until(() => Screen == "Connecting");
		Until(() => Receive() == NetworkEventType.BroadcastEvent);
	}

	[Fact]
	public void ControlsFollowTouchesOnlyAndLetGoWhenHiddenAndAutoAccelHoldsAccel()
	{
		Build();
		StartAndConnect();
		Race();
		FrameLoop.Command("hold Left");
		FrameLoop.Command("release Left");
		FrameLoop.Command("hold Right");
		// Pointer id -1 is not a touch, so Brake stays unpressed and the next message holds only
		// Right, value 2.
		Find("Brake").GetComponent<ClientControllerButton>().OnPointerEnter(new PointerEventData { pointerId = -1 });
		Until(() => Receive() == NetworkEventType.DataEvent && _data[1] == 2);
		Find("AutoAccel").SetActive(true);
		// AutoAccel adds value 4 to Right's 2, giving 6.
		Until(() => Receive() == NetworkEventType.DataEvent && _data[1] == 6);

		Send(4, (byte)GameState.PreEvent, 0);
		Until(() => Screen == "Waiting" && !UIScreenController.Instance.AnyTransitionActive());
		// Leaving the race screen lets go of the held Right button.
		Assert.False(Find("Right").GetComponent<ClientControllerButton>().Pressed);
	}

	[Fact]
	public void DebugModeShowsTheDebugColourAndNoScreenChangesFromTheNetwork()
	{
		Build(true);
		// In debug mode every tinted image starts red.
		Assert.All(UnityEngine.Object.FindObjectsOfType<TintableObjects>(true), tinted => Assert.Equal(Color.red, tinted.GetComponent<Image>().color));
		StartAndConnect();
		Send(4, (byte)GameState.InEvent, 0);
		// 20 steps of 0.1 s give the InEvent message time to act, yet the screen stays put.
		for (int frame = 0; frame < 20; frame++)
		{
			FrameLoop.Step(0.1f);
		}
		Assert.Equal("Connecting", Screen);
	}
}
