/*
 * Drives the controller UI as a screen state machine, using the connection flag and the game state
 * sent by the server. Awake restores the saved name and gathers the tintable, name and position
 * items once. The network client later pushes colour, game state and position into them through
 * SetColour and SetGameState. Each Update, once no screen transition is running, the current
 * screen key decides moves between the Connecting, Waiting, Controller and EventFinished screens.
 * On the Controller screen during an event, the five buttons are sent as controls.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ControllerManager : SceneSingleton<ControllerManager> {

	public InputField _NameInput;
	public InputField _IPAddressInput;
	public GameObject _ControllerScreen;
	public Button _SubmitNameButton;

	public Color _DebugColour = Color.red;

	public bool _Debug;
	public GameObject _AutoAccel;

	public Timeline _ShowRetryAndHelp;
	public float _ConnectingTimeBeforeShowingHelp = 5f;
	/// <summary>
	/// Order matters: 0 left, 1 right, 2 accel, 3 brake, 4 respot, matching SendControls. At least
	/// five entries are needed.
	/// </summary>
	public ClientControllerButton[] _Buttons;
	
	List<NameItem> _nameItems;
	List<PositionItem> _positionItems;
	List<TintableObjects> _tintableObjects;

	GameState _gameState;
	/// <summary>
	/// A value of -1 means no finishing position is known yet.
	/// </summary>
	int _position = -1;
	float _timeTryingToConnect;
	bool _showingHelp;

	protected override void Awake()
	{
		_NameInput.text = PlayerPrefs.GetString("Name",string.Empty);

		Application.targetFrameRate = 60;

		// These lists are gathered only once here. SetColour, SetName and SetGameState reach only
		// the objects in them.
		_tintableObjects = GameObjectUtils.GetAllObjectsOfType<TintableObjects>();
		_nameItems = GameObjectUtils.GetAllObjectsOfType<NameItem>();
		_positionItems = GameObjectUtils.GetAllObjectsOfType<PositionItem>();

		// In debug mode the items are tinted at once, and Update skips all screen and network
		// logic after updating the submit button.
		if (_Debug) {
			SetColour (_DebugColour);
		}
	}

	// Update is called once per frame
	void Update () {

		string screen = UIScreenController.Instance.CurrentScreenKey;

		// Exit if any transition is active
		if (UIScreenController.Instance.AnyTransitionActive ()) {
			return;
		}

		_SubmitNameButton.interactable = !string.IsNullOrEmpty (_NameInput.text);

		if (_Debug) {
			return;
		}

		if (screen == "Connecting") {
			// Time on Connecting keeps adding up until ResetHelpButton runs. With the default 5 s,
			// the retry/help timeline plays once, about 300 frames in at 60 fps, and _showingHelp
			// keeps it from replaying.
			_timeTryingToConnect+=Time.deltaTime;
			if (_timeTryingToConnect > _ConnectingTimeBeforeShowingHelp && !_showingHelp)
			{
				_showingHelp = true;
				_ShowRetryAndHelp.Play();
			}

			// A game already in an event goes straight to Controller; any other state goes to
			// Waiting.
			if (NetworkControllerClient.Instance.Connected)
			{
				if (_gameState == GameState.InEvent)
				{
					UIScreenController.Instance.DoTransition("Controller");
				}
				else
				{
					UIScreenController.Instance.DoTransition("Waiting");
				}
			}

		} 
		else if (screen == "Controller") {
			
			// On any screen except Connecting, losing the connection sends the player back to
			// Connecting with the help prompt rewound.
			if (!NetworkControllerClient.Instance.Connected)
			{
				SwitchToConnecting();
				return;
			}

			switch (_gameState)
			{
			case GameState.InEvent:

				// An active _AutoAccel object forces accel on whatever the button state.
				bool accelPressed = _AutoAccel.activeSelf ? true : _Buttons[2].Pressed;
			
				// Sent every frame while the event runs.
				NetworkControllerClient.Instance.SendControls( 
					_Buttons[0].Pressed,
				    _Buttons[1].Pressed, 
				    accelPressed, 
				    _Buttons[3].Pressed, 
				    _Buttons[4].Pressed);
				break;

			case GameState.PreEvent:
				UIScreenController.Instance.DoTransition("Waiting");
				break;

			case GameState.EventFinished:
				// Show plays the placing animation and moves to EventFinished, so this branch runs
				// only until that transition takes over.
				EventFinishedScreen.Instance.Show(_position);
				break;
			}

		}
		else if (screen == "Waiting")
		{
			if (!NetworkControllerClient.Instance.Connected)
			{
				SwitchToConnecting();
				return;
			}

			if (_gameState == GameState.InEvent)
			{
				UIScreenController.Instance.DoTransition("Controller");
			}
		}
		else if(screen == "EventFinished")
		{
			if (!NetworkControllerClient.Instance.Connected)
			{
				SwitchToConnecting();
				return;
			}

			// Leaves the results screen when a new event starts, or for Waiting when the game is
			// pre-event.
			if (_gameState == GameState.InEvent)
			{
				UIScreenController.Instance.DoTransition("Controller");
			}
			else if (_gameState == GameState.PreEvent)
			{
				UIScreenController.Instance.DoTransition("Waiting");
			}
		}
	}

	void SwitchToConnecting ()
	{
		// Rewinds the help timer before switching, so the prompt waits its full delay again.
		ResetHelpButton ();
		UIScreenController.Instance.DoTransition("Connecting");
	}
	
	public void SetColour (Color colour)
	{
		for (int i=0;i<_tintableObjects.Count;i++) {
			_tintableObjects[i].Tint(colour);
		}

	}

	/// <summary>
	/// position is zero-based, so 0 is shown as IntToOrdinalString(1). With -1 the game state still
	/// changes, but the position items keep their text.
	/// </summary>
	public void SetGameState(GameState gameState, int position)
	{
		_gameState = gameState;
		_position = position;

		if (position!=-1) {
			for (int i=0;i<_positionItems.Count;i++) {
			
				_positionItems[i].Initialise(MathUtils.IntToOrdinalString(position+1));
			}
		}
	}

	public void SetName()
	{
		for (int i=0;i<_nameItems.Count;i++) {
			_nameItems[i].Initialise(_NameInput.text);
		}
	}

	public void ResetHelpButton()
	{
		_timeTryingToConnect = 0;
		_showingHelp = false;
		// Returns the help timeline to time 0 so its shown state is undone.
		_ShowRetryAndHelp.GotoTime(0f);
	}

	public void ManualConnect()
	{			
		// Connects to the typed address and restarts the help timer, so the prompt waits its full
		// delay again.
		NetworkControllerClient.Instance.Connect(_IPAddressInput.text);
		ControllerManager.Instance.ResetHelpButton();
	}
}
