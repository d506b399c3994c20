// Stand-in for the racing game that the controller finds: it connects back to each controller's discovery broadcast,
// prints what the controllers send, and sends them the colours and race states typed on its standard input.
// dotnet run --project stubs/GameServer [PORT [KEY VERSION SUBVERSION]]
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;

static class GameServer
{
	const string Usage = "colour R G B [A], state PreEvent|InEvent|EventFinished [POSITION], drop, quit";

	static int _host;
	static byte _reliableChannel;
	static readonly Dictionary<int, ControllerClientConnection> Controllers = new Dictionary<int, ControllerClientConnection>();
	static readonly Dictionary<int, byte> Controls = new Dictionary<int, byte>();

	static void Main(string[] args)
	{
		int port = args.Length > 0 ? int.Parse(args[0]) : 2016;
		int[] credentials = args.Length > 3 ? args.Skip(1).Take(3).Select(int.Parse).ToArray() : new[] { 1000, 1, 1 };
		byte error;
		NetworkTransport.Init();
		ConnectionConfig config = new ConnectionConfig();
		config.AddChannel(QosType.StateUpdate);
		_reliableChannel = config.AddChannel(QosType.AllCostDelivery);
		_host = NetworkTransport.AddHost(new HostTopology(config, 8), port);
		if (_host == -1)
		{
			Console.WriteLine("port " + port + " is taken");
			return;
		}
		NetworkTransport.SetBroadcastCredentials(_host, credentials[0], credentials[1], credentials[2], out error);
		Console.WriteLine("game on port " + port + "; commands: " + Usage);

		ConcurrentQueue<string> lines = FrameLoop.TypedLines();
		while (true)
		{
			Receive();
			string line;
			while (lines.TryDequeue(out line))
			{
				if (!Command(line))
				{
					return;
				}
			}
			Thread.Sleep(10);
		}
	}

	static void Receive()
	{
		byte[] buffer = new byte[1024];
		int connectionId, channelId, size, port;
		ulong network;
		ushort node;
		byte error;
		string address;
		NetworkEventType received;
		while ((received = NetworkTransport.ReceiveFromHost(_host, out connectionId, out channelId, buffer, buffer.Length, out size, out error)) != NetworkEventType.Nothing)
		{
			switch (received)
			{
				case NetworkEventType.BroadcastEvent:
					NetworkTransport.GetBroadcastConnectionInfo(_host, out address, out port, out error);
					if (!Controllers.Values.Any(controller => controller.IPAddr == address))
					{
						ControllerClientConnection connection = new ControllerClientConnection(_host, address, port);
						Controllers[connection.Connect()] = connection;
					}
					break;
				case NetworkEventType.ConnectEvent:
					if (!Controllers.ContainsKey(connectionId))
					{
						// A controller that connected to the game by its address.
						address = NetworkTransport.GetConnectionInfo(_host, connectionId, out port, out network, out node, out error);
						Controllers[connectionId] = new ControllerClientConnection(_host, address, port);
					}
					Controllers[connectionId].ConnectionEstablished();
					Console.WriteLine("connected " + Controllers[connectionId].IPAddr);
					break;
				case NetworkEventType.DisconnectEvent:
					Dropped(connectionId);
					break;
				case NetworkEventType.DataEvent:
					byte[] message = buffer.Take(size).ToArray();
					if (message[0] == (byte)ControlBitPacking.MsgType.Name)
					{
						ControlBitPacking.NameMessage name = new ControlBitPacking.NameMessage();
						name.PopulateFromBytes(message);
						Console.WriteLine("name " + name._Name);
					}
					else if (message[0] == (byte)ControlBitPacking.MsgType.Controls && (!Controls.ContainsKey(connectionId) || Controls[connectionId] != message[1]))
					{
						bool left, right, accel, brake, respot;
						Controls[connectionId] = message[1];
						ControlBitPacking.Decode(message[1], out left, out right, out accel, out brake, out respot);
						Console.WriteLine("controls" + (left ? " left" : "") + (right ? " right" : "") + (accel ? " accel" : "") + (brake ? " brake" : "") + (respot ? " respot" : ""));
					}
					break;
			}
		}
	}

	static void Dropped(int connectionId)
	{
		ControllerClientConnection connection;
		if (Controllers.TryGetValue(connectionId, out connection))
		{
			connection.Disconnect();
			Controllers.Remove(connectionId);
			Controls.Remove(connectionId);
			Console.WriteLine("disconnected " + connection.IPAddr);
		}
	}

	/// <summary>
	/// Messages go to every connected controller on the reliable channel. A wrong command changes nothing.
	/// </summary>
	static void SendAll(byte[] message)
	{
		byte error;
		foreach (KeyValuePair<int, ControllerClientConnection> controller in Controllers.Where(pair => pair.Value._state == ControllerClientConnection.State.Connected))
		{
			NetworkTransport.Send(_host, controller.Key, _reliableChannel, message, message.Length, out error);
		}
	}

	static bool Command(string line)
	{
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		byte r, g, b, a = 255, position = 0, error;
		GameState state;
		if (words.Length >= 4 && words.Length <= 5 && words[0] == "colour" && byte.TryParse(words[1], out r) && byte.TryParse(words[2], out g) && byte.TryParse(words[3], out b) && (words.Length == 4 || byte.TryParse(words[4], out a)))
		{
			ControlBitPacking.ColourMessage colour = new ControlBitPacking.ColourMessage();
			colour._MessageType = (byte)ControlBitPacking.MsgType.Color;
			colour.Colour = new Color32(r, g, b, a);
			SendAll(ControlBitPacking.ObjectToByteArray(colour));
		}
		else if (words.Length >= 2 && words.Length <= 3 && words[0] == "state" && Enum.TryParse(words[1], out state) && Enum.IsDefined(state) && (words.Length == 2 || byte.TryParse(words[2], out position)))
		{
			SendAll(new byte[] { (byte)ControlBitPacking.MsgType.GameState, (byte)state, position });
		}
		else if (words.Length == 1 && (words[0] == "drop" || words[0] == "quit"))
		{
			foreach (int connectionId in Controllers.Keys.ToArray())
			{
				NetworkTransport.Disconnect(_host, connectionId, out error);
				Dropped(connectionId);
			}
			if (words[0] == "quit")
			{
				NetworkTransport.Shutdown();
				return false;
			}
		}
		else
		{
			Console.WriteLine("commands: " + Usage);
		}
		return true;
	}
}
