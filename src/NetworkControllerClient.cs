/*
 * Runs the controller's side of a Unity low-level NetworkTransport link to a game server.
 * Initialize sets up two channels and the receive buffer. Update then opens the host, drains every
 * transport event each frame, and keeps broadcast discovery running on the server port while
 * unconnected. Connect, disconnect and data events update _connected and the connection id, and
 * colour and game-state messages are forwarded to ControllerManager. Controls are sent per frame
 * through SendControls, and the player name is sent once when a connection forms.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Networking;

public class NetworkControllerClient : SceneSingleton<NetworkControllerClient> {

    /// <summary>
    /// Size of the receive and send buffers, and the most bytes a single receive may write.
    /// </summary>
    const int kMaxMessageSize = 1024;
    
    bool _connected;
    public bool _Broadcasting;
    /// <summary>
    /// True from Initialize, or from the end of a restart, until the next restart. Update does
    /// nothing while it is false, which keeps it off the transport while that is shut down.
    /// </summary>
    bool _ready;
    
    byte[] _receiveBuffer;
    byte _importantChannel;
    byte _fastChannel;
    HostTopology _defaultTopology;
    
    public int _ClientPort = 2015;
    public int _ServerPort = 2016;
    [SerializeField]
	public int _BroadcastKey = 1000;
	[SerializeField]
    public int _BroadcastVersion = 1;
	[SerializeField]
    public int _BroadcastSubVersion = 1;
    
    /// <summary>
    /// -1 means no host yet; Update and RestartConnectionCo create one. _connectionId stays -1
    /// until a ConnectEvent supplies an id.
    /// </summary>
    int _hostId = -1;
    int _connectionId = -1;
    /// <summary>
    /// Reused for every control packet; only its first two bytes are sent.
    /// </summary>
    byte[] _sendBuffer = new byte[kMaxMessageSize];
    
    public bool Connected
    {
        get
        {
            return _connected;
        }
    }
    
    /// <summary>
    /// Copies the string's UTF-16 code units as raw bytes, two per character, so "Hi" becomes 4
    /// bytes.
    /// </summary>
    static byte[] GetBytes(string str)
    {
        byte[] bytes = new byte[str.Length * sizeof(char)];
        System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
        return bytes;
    }

    /// <summary>
    /// The reverse of GetBytes: each pair of bytes becomes one character.
    /// </summary>
    static string GetString(byte[] bytes)
    {
        char[] chars = new char[bytes.Length / sizeof(char)];
        System.Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
        return new string(chars);
    }
    
    /// <summary>
    /// Must run before Update does anything, since it sets _ready and builds the topology that
    /// Update and RestartConnectionCo pass to AddHost.
    /// </summary>
    public void Initialize()
    {
        NetworkTransport.Init();
        
        _ready = true;

        ConnectionConfig cc = new ConnectionConfig();

        // StateUpdate sends only the newest pending message, which suits per-frame controls.
        // AllCostDelivery keeps resending until a message arrives and carries the name. The
        // returned ids are what Send takes.
        _fastChannel = cc.AddChannel(QosType.StateUpdate);
        _importantChannel = cc.AddChannel(QosType.AllCostDelivery);
        
        // The host accepts at most 8 connections.
        _defaultTopology = new HostTopology(cc, 8);
        
        Debug.Log("Started network discovery");

        _receiveBuffer = new byte[kMaxMessageSize];
    }
    
    // Update is called once per frame
    void Update()
    {
        if (!_ready)
        {
            return;
        }
        
        // The host is created on the first Update after Initialize, and that frame returns. If
        // AddHost fails, _hostId stays -1 and creation is retried on the next frame.
        if (_hostId == -1)
        {
            _hostId = NetworkTransport.AddHost(_defaultTopology, _ClientPort);
            
            if (_hostId == -1)
            {
                Debug.LogError("NetworkDiscovery StartAsServer - addHost failed");
            }
            return;
        }
        
        int connectionId;
        int channelId;
        int dataSize;
        byte error;
        
        NetworkEventType recData = NetworkEventType.DataEvent;
        
        // Drains every queued transport event this frame; the loop ends when ReceiveFromHost
        // reports Nothing.
        do
        {
			recData = NetworkTransport.ReceiveFromHost(_hostId, out connectionId, out channelId, _receiveBuffer, kMaxMessageSize, out dataSize, out error);
                        
            switch (recData)
            {
                case NetworkEventType.ConnectEvent:
                    ConnectionEstablished(connectionId);
                    break;
                case NetworkEventType.DisconnectEvent:
                    Disconnected();
                    break;
                case NetworkEventType.DataEvent:
                    // The whole buffer is passed rather than dataSize, so handlers read fixed
                    // offsets from its start.
                    ReceivedData(_receiveBuffer);
                    break;

                default:
                    break;
            }

        } while (recData != NetworkEventType.Nothing);

        int port;
        ulong network;
        ushort dstNodeId;
        string src = NetworkTransport.GetConnectionInfo(_hostId, _connectionId, out port, out network, out dstNodeId, out error);

        UpdateBroadcastingState();
    }
    
    /// <summary>
    /// Keeps discovery in step with the connection: it is stopped once connected and started
    /// whenever disconnected and not running. Short-circuit evaluation means
    /// StartBroadcastDiscovery is tried only in that case, and if it fails a full RestartConnection
    /// follows. The call passes no payload and 1000 as its timeout argument.
    /// </summary>
    void UpdateBroadcastingState()
    {
        //Stop broadcasting if connected
        if (_connected && NetworkTransport.IsBroadcastDiscoveryRunning())
        {
            NetworkTransport.StopBroadcastDiscovery();
        }
        
        
        byte error;
        //Start broadcasting if required
        if (!_connected && 
            !NetworkTransport.IsBroadcastDiscoveryRunning() && 
            !NetworkTransport.StartBroadcastDiscovery(_hostId, 
                                                     _ServerPort,
                                                     _BroadcastKey,
                                                     _BroadcastVersion,
                                                     _BroadcastSubVersion,
                                                     null, 
                                                     0, 
                                                     1000, 
                                                     out error))
        {
            Debug.LogError("NetworkDiscovery set Broadcast failed err: " + error);
            if (_hostId != -1)
            {
                Debug.Log("Removing host");
                RestartConnection();
            }
        }
    
    }
    
    public void RestartConnection()
    {
        StartCoroutine(RestartConnectionCo());
    }
    
    /// <summary>
    /// Clears _ready first so Update stays off the transport, then shuts the transport down. yield
    /// return 0 waits one frame before reinitialising and adding the host with Initialize's
    /// topology. _connected is cleared, so ControllerManager returns to Connecting and the next
    /// Update starts discovery again.
    /// </summary>
    IEnumerator RestartConnectionCo()
    {
        NetworkTransport.StopBroadcastDiscovery();
        _ready = false;
        _hostId = -1;
        _connected = false;
        NetworkTransport.Shutdown();
        
        yield return 0;
        
        NetworkTransport.Init();
        
        _hostId = NetworkTransport.AddHost(_defaultTopology, _ClientPort);

        if (_hostId == -1)
        {
            Debug.LogError("NetworkDiscovery StartAsServer - addHost failed");
        }
        
        _ready = true;
        
    }
    
    /// <summary>
    /// The packet is two bytes: the Controls type, then the mask from Encode. For example, left
    /// plus accel gives 1|4 = 5. It goes on the fast channel to the connection from the last
    /// ConnectEvent.
    /// </summary>
    public void SendControls(bool left, bool right, bool accel, bool brake, bool respot)
    {
         
        byte control = ControlBitPacking.Encode(left, right, accel, brake, respot);
        
        _sendBuffer[0] = (byte)ControlBitPacking.MsgType.Controls;
        _sendBuffer[1] = control;

        byte error;
        
        NetworkTransport.Send(_hostId, _connectionId, _fastChannel, _sendBuffer, 2, out error);
    }
    
    /// <summary>
    /// Runs for every ConnectEvent, including those after a manual Connect. It records the id that
    /// all sends use and sends the current name input.
    /// </summary>
    void ConnectionEstablished(int connectionId)
    {
        Debug.Log("Connection established");
        _connected = true;
        _connectionId = connectionId;

        SendName (ControllerManager.Instance._NameInput.text);
    }
    
    public void ReceivedData(byte[] receivedBuffer)
    {
        // The first byte picks the handler. Color and GameState are handled; any other type is
        // only logged.
        ControlBitPacking.MsgType type = (ControlBitPacking.MsgType)receivedBuffer[0];
        Debug.Log("Received Message:"+type);
        switch (type)
        {
            case(ControlBitPacking.MsgType.Color):
            {
                ReceivedColour(receivedBuffer);
                break;
            }
            case(ControlBitPacking.MsgType.GameState):
            {
                ReceivedGameState(receivedBuffer);
                break;
            }
        }
    }

	/// <summary>
	/// Packs the name as NameMessage bytes and logs each byte. It logs the name decoded back from
	/// those bytes, then sends them on the reliable channel.
	/// </summary>
	public void SendName(string name)
	{
		Debug.Log("Send : "+ name);
		ControlBitPacking.NameMessage nm = new ControlBitPacking.NameMessage();
		nm._Name = name;

		byte[] bytes = nm.ToBytes();

		for (int i = 0; i < bytes.Length; i++) {
			Debug.Log(bytes[i]);
		}

		ControlBitPacking.NameMessage test = new ControlBitPacking.NameMessage();
		test.PopulateFromBytes(bytes);
		Debug.Log(test._Name);
		Send(bytes);
	}

	void Send(byte[] message)
	{
		Debug.Log(message.Length);
		byte error;

		NetworkTransport.Send(_hostId,_connectionId,_importantChannel,message,message.Length,out error);
	}

    void ReceivedColour(byte[] receivedBuffer)
    {

		// Reads the buffer's first five bytes as type, R, G, B, A and tints every gathered
		// tintable object.
		ControlBitPacking.ColourMessage msg = ControlBitPacking.ByteArrayToObject<ControlBitPacking.ColourMessage>(receivedBuffer);
        ControllerManager.Instance.SetColour(msg.Colour);

		
    }

    /// <summary>
    /// Byte 1 holds the GameState value and byte 2 the zero-based position. The position reaching
    /// SetGameState is therefore 0 to 255.
    /// </summary>
    void ReceivedGameState(byte[] receivedBuffer)
    {
		Debug.Log("Recieved game state message: "+(GameState)receivedBuffer[1]);
        ControllerManager.Instance.SetGameState((GameState)receivedBuffer[1], receivedBuffer[2]);
    }
    
    /// <summary>
    /// Only clears the flag. ControllerManager sees it on its next Update and returns to
    /// Connecting, and UpdateBroadcastingState restarts discovery.
    /// </summary>
    void Disconnected()
    {
        Debug.Log("Connection lost");
        _connected = false;
    }

	string MyIP
	{
		get { return Network.player.ipAddress; }
	}

	/// <summary>
	/// On resume (pauseStatus false) the transport is rebuilt, but only while _ready is true, that
	/// is, after Initialize and outside a restart.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus == false && _ready) {
			RestartConnection();
		}
	}

	/// <summary>
	/// Connects to a typed address on _ServerPort. The returned id is not kept, because
	/// ConnectionEstablished records the id from the ConnectEvent. Only a failure to queue the
	/// request is logged.
	/// </summary>
	public void Connect(string ipAddress)
	{
		byte error;
		NetworkTransport.Connect(_hostId,ipAddress,_ServerPort,0,out error);
		if (error != (byte)NetworkError.Ok) {
			Debug.LogError("error "+error);
		}
	}


}
