/*
 * A button action that, depending on _EventType, starts or restarts the server connection, opens
 * the manual-connection screen, or connects to a typed address.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClientEvents : EventReceiver {

	public enum EventType
	{
		StartConnection,
		RestartConnection,
		GotoManualConnectScreen,
		ManualConnect
	}
	
	public EventType _EventType;
	
	public override void Trigger ()
	{
		switch (_EventType) {
		
		case EventType.StartConnection:
			NetworkControllerClient.Instance.Initialize();
			// The name is saved before SetName pushes it to the name labels, so it is restored in
			// ControllerManager.Awake on the next launch.
			PlayerPrefs.SetString("Name",ControllerManager.Instance._NameInput.text );

			ControllerManager.Instance.SetName();

			break;
		case EventType.RestartConnection:

			NetworkControllerClient.Instance.RestartConnection();
			ControllerManager.Instance.ResetHelpButton();
			break;

		case EventType.GotoManualConnectScreen:
			UIScreenController.Instance.DoTransition("ManualConnectionScreen");
			break;

		case EventType.ManualConnect:
			ControllerManager.Instance.ManualConnect();
			break;

		}
		
	}
}
