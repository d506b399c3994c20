using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: builds the controller's scene from the project's classes, as a Unity scene would hold it, switches it on
/// and runs the frame loop.
/// </summary>
public static class Program
{
	static void Main()
	{
		// Switching the scene on is what runs each behaviour's Awake; FrameLoop.Run then drives
		// every frame after that.
		BuildScene().SetActive(true);
		FrameLoop.Run();
	}

	/// <summary>
	/// The scene is built switched off, so that every field is wired before the first Awake.
	/// </summary>
	public static GameObject BuildScene()
	{
		GameObject scene = new GameObject("Scene");
		scene.SetActive(false);
		GameObject systems = Child(scene, "Systems");
		systems.AddComponent<NetworkControllerClient>();
		ControllerManager manager = systems.AddComponent<ControllerManager>();
		systems.AddComponent<UIScreenController>();
		EventFinishedScreen finished = systems.AddComponent<EventFinishedScreen>();
		systems.AddComponent<GameObjectStateController>();

		GameObject name = Screen(scene, "Name");
		manager._NameInput = Input(name, "NameInput");
		manager._NameInput.gameObject.AddComponent<LimitNameInput>();
		manager._SubmitNameButton = Button(name, "StartButton", ClientEvents.EventType.StartConnection);
		Switch(manager._SubmitNameButton, "Connecting", 0);

		GameObject connecting = Screen(scene, "Connecting");
		manager._ShowRetryAndHelp = Child(connecting, "ShowRetryAndHelp").AddComponent<Timeline>();
		// Both buttons' effects run from 0.1 s to 0.5 s of the ShowRetryAndHelp timeline.
		Effect(Button(manager._ShowRetryAndHelp.gameObject, "RetryButton", ClientEvents.EventType.RestartConnection).gameObject, 0.1f, 0.4f);
		Effect(Button(manager._ShowRetryAndHelp.gameObject, "HelpButton", ClientEvents.EventType.GotoManualConnectScreen).gameObject, 0.1f, 0.4f);

		GameObject manual = Screen(scene, "ManualConnectionScreen");
		manager._IPAddressInput = Input(manual, "IPAddressInput");
		Switch(Button(manual, "ConnectButton", ClientEvents.EventType.ManualConnect), "Connecting", 1);

		GameObject waiting = Screen(scene, "Waiting");
		Label(waiting, "WaitingName", string.Empty).gameObject.AddComponent<NameItem>();
		Child(waiting, "Car").AddComponent<Image>().gameObject.AddComponent<TintableObjects>();

		manager._ControllerScreen = Screen(scene, "Controller");
		Label(manager._ControllerScreen, "ControllerName", string.Empty).gameObject.AddComponent<NameItem>();
		// In the same order as the left, right, accel, brake and respot flags of
		// ControlBitPacking.Decode.
		manager._Buttons = new[] { Pad(manager._ControllerScreen, "Left"), Pad(manager._ControllerScreen, "Right"), Pad(manager._ControllerScreen, "Accel"), Pad(manager._ControllerScreen, "Brake"), Pad(manager._ControllerScreen, "Respot") };
		manager._AutoAccel = Child(manager._ControllerScreen, "AutoAccel");
		// The enforcer keeps the auto-accel object hidden at start, whatever state it is built in.
		manager._AutoAccel.AddComponent<GameObjectStateEnforcer>()._RuntimeStartState = GameObjectStateEnforcer.State.DISABLED;

		GameObject eventFinished = Screen(scene, "EventFinished");
		Label(eventFinished, "Position", string.Empty).gameObject.AddComponent<PositionItem>();
		finished._1st = Podium(eventFinished, "First", "Winner!");
		finished._2nd = Podium(eventFinished, "Second", "Second place");
		finished._3rd = Podium(eventFinished, "Third", "Third place");
		finished._Other = Podium(eventFinished, "Other", "Finished");
		return scene;
	}

	static GameObject Child(GameObject parent, string name)
	{
		// A new object is active itself but inactive in hierarchy under the switched-off scene, so
		// components added to it get no Awake until the scene is switched on.
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform);
		return child;
	}

	/// <summary>
	/// An effect that starts hidden until its timeline plays.
	/// </summary>
	static void Effect(GameObject obj, float startTime, float duration)
	{
		TimelineEffect effect = obj.AddComponent<TimelineEffect>();
		effect._StartTime = startTime;
		effect._Duration = duration;
		obj.AddComponent<GameObjectStateEnforcer>()._RuntimeStartState = GameObjectStateEnforcer.State.DISABLED;
	}

	static GameObject Screen(GameObject scene, string key)
	{
		GameObject screen = Child(scene, key);
		screen.AddComponent<UIScreen>()._Key = key;
		// Each screen gets one transition child per type, named key plus type: "Name" gives
		// "NameON" and "NameOFF". Each of them fades over 0.25 s.
		foreach (UIScreenTransition.Type type in new[] { UIScreenTransition.Type.ON, UIScreenTransition.Type.OFF })
		{
			GameObject transition = Child(screen, key + type);
			transition.AddComponent<UIScreenTransition>()._Type = type;
			Effect(Child(transition, "Fade"), 0f, 0.25f);
		}
		return screen;
	}

	static InputField Input(GameObject parent, string name)
	{
		InputField input = Child(parent, name).AddComponent<InputField>();
		input.textComponent = Child(input.gameObject, name + "Text").AddComponent<Text>();
		return input;
	}

	static Button Button(GameObject parent, string name, ClientEvents.EventType eventType)
	{
		Button button = Child(parent, name).AddComponent<Button>();
		button.gameObject.AddComponent<ClientEvents>()._EventType = eventType;
		return button;
	}

	static void Switch(Button button, string screenKey, int removeFromStack)
	{
		SwitchUIScreen switchScreen = button.gameObject.AddComponent<SwitchUIScreen>();
		switchScreen._targetScreenKey = screenKey;
		switchScreen._RemoveFromStack = removeFromStack;
	}

	static Text Label(GameObject parent, string name, string text)
	{
		Text label = Child(parent, name).AddComponent<Text>();
		label.text = text;
		return label;
	}

	static ClientControllerButton Pad(GameObject screen, string name)
	{
		ClientControllerButton pad = Child(screen, name).AddComponent<ClientControllerButton>();
		pad._Up = Child(pad.gameObject, name + "Up");
		pad._Up.AddComponent<Image>().gameObject.AddComponent<TintableObjects>();
		pad._Down = Child(pad.gameObject, name + "Down");
		pad._Down.AddComponent<Image>();
		return pad;
	}

	static Timeline Podium(GameObject screen, string name, string text)
	{
		Timeline podium = Child(screen, name).AddComponent<Timeline>();
		// Each podium text's effect runs from 0 s to 0.5 s of its podium's timeline.
		Effect(Label(podium.gameObject, name + "Text", text).gameObject, 0f, 0.5f);
		return podium;
	}
}
