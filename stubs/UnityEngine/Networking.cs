// Stand-in for Unity's NetworkTransport: hosts are UDP sockets on this machine, and each datagram between them starts
// with its kind (connect, accept, data, disconnect, discovery). Discovery goes to the loopback address, and is sent
// again each time the broadcasting host is polled once the timeout has passed. Every channel delivers alike.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace UnityEngine.Networking
{
	public enum QosType
	{
		StateUpdate,
		AllCostDelivery
	}

	public enum NetworkEventType
	{
		DataEvent,
		ConnectEvent,
		DisconnectEvent,
		Nothing,
		BroadcastEvent
	}

	public enum NetworkError
	{
		Ok,
		WrongHost,
		WrongConnection,
		DNSFailure = 11
	}

	public class ConnectionConfig
	{
		byte _channels;

		public byte AddChannel(QosType value)
		{
			return _channels++;
		}
	}

	public class HostTopology
	{
		/// <summary>
		/// Both arguments are ignored, and AddHost never reads the topology, so this stub puts no
		/// cap on connections, unlike Unity, where maxDefaultConnections limits how many
		/// connections a host holds.
		/// </summary>
		public HostTopology(ConnectionConfig defaultConfig, int maxDefaultConnections)
		{
		}
	}

	public static class NetworkTransport
	{
		enum Kind : byte
		{
			Connect,
			Accept,
			Data,
			Disconnect,
			Discovery
		}

		class Connection
		{
			public IPEndPoint Address;
			public bool Connected;
		}

		class Host
		{
			public Socket Socket;
			public readonly Dictionary<int, Connection> Connections = new Dictionary<int, Connection>();
			public readonly Queue<(NetworkEventType type, int connection, int channel, byte[] data)> Events = new Queue<(NetworkEventType, int, int, byte[])>();
			public byte[] Credentials;
			public IPEndPoint BroadcastSender;
			public int NextConnectionId = 1;
		}

		static readonly Dictionary<int, Host> Hosts = new Dictionary<int, Host>();
		static int _nextHostId;
		static int _broadcastHost = -1;
		static byte[] _discovery;
		static IPEndPoint _broadcastAddress;
		static int _broadcastTimeout;
		static readonly Stopwatch SinceBroadcast = new Stopwatch();

		/// <summary>
		/// Nothing to set up: each host opens its own socket.
		/// </summary>
		public static void Init()
		{
		}

		/// <summary>
		/// Closes every host, telling its peers.
		/// </summary>
		public static void Shutdown()
		{
			StopBroadcastDiscovery();
			foreach (Host host in Hosts.Values)
			{
				foreach (Connection connection in host.Connections.Values)
				{
					SendTo(host, connection.Address, new[] { (byte)Kind.Disconnect });
				}
				host.Socket.Close();
			}
			Hosts.Clear();
		}

		/// <summary>
		/// -1 when the port is taken.
		/// </summary>
		public static int AddHost(HostTopology topology, int port)
		{
			Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			try
			{
				socket.Bind(new IPEndPoint(IPAddress.Any, port));
			}
			catch (SocketException)
			{
				socket.Close();
				return -1;
			}
			Hosts[_nextHostId] = new Host { Socket = socket };
			return _nextHostId++;
		}

		static byte[] Discovery(int key, int version, int subversion)
		{
			return new[] { (byte)Kind.Discovery }.Concat(BitConverter.GetBytes(key)).Concat(BitConverter.GetBytes(version)).Concat(BitConverter.GetBytes(subversion)).ToArray();
		}

		static void SendTo(Host host, IPEndPoint address, byte[] datagram)
		{
			try
			{
				host.Socket.SendTo(datagram, address);
			}
			catch (SocketException)
			{
			}
		}

		static bool Find(int hostId, int connectionId, out Host host, out Connection connection, out byte error)
		{
			connection = null;
			error = (byte)(!Hosts.TryGetValue(hostId, out host) ? NetworkError.WrongHost : !host.Connections.TryGetValue(connectionId, out connection) ? NetworkError.WrongConnection : NetworkError.Ok);
			return error == (byte)NetworkError.Ok;
		}

		/// <summary>
		/// Asks the host at that address to accept; both then report ConnectEvent.
		/// </summary>
		public static int Connect(int hostId, string address, int port, int exceptionConnectionId, out byte error)
		{
			Host host;
			IPAddress ip;
			if (!Hosts.TryGetValue(hostId, out host))
			{
				error = (byte)NetworkError.WrongHost;
				return 0;
			}
			if (!IPAddress.TryParse(address, out ip))
			{
				error = (byte)NetworkError.DNSFailure;
				return 0;
			}
			Connection connection = new Connection { Address = new IPEndPoint(ip, port) };
			host.Connections[host.NextConnectionId] = connection;
			SendTo(host, connection.Address, new[] { (byte)Kind.Connect });
			error = (byte)NetworkError.Ok;
			return host.NextConnectionId++;
		}

		public static bool Disconnect(int hostId, int connectionId, out byte error)
		{
			Host host;
			Connection connection;
			if (!Find(hostId, connectionId, out host, out connection, out error))
			{
				return false;
			}
			host.Connections.Remove(connectionId);
			SendTo(host, connection.Address, new[] { (byte)Kind.Disconnect });
			return true;
		}

		public static bool Send(int hostId, int connectionId, int channelId, byte[] buffer, int size, out byte error)
		{
			Host host;
			Connection connection;
			if (!Find(hostId, connectionId, out host, out connection, out error) || !connection.Connected)
			{
				error = (byte)NetworkError.WrongConnection;
				return false;
			}
			SendTo(host, connection.Address, new[] { (byte)Kind.Data, (byte)channelId }.Concat(buffer.Take(size)).ToArray());
			return true;
		}

		/// <summary>
		/// The peer's address and port.
		/// </summary>
		public static string GetConnectionInfo(int hostId, int connectionId, out int port, out ulong network, out ushort dstNode, out byte error)
		{
			Host host;
			Connection connection;
			network = 0;
			dstNode = 0;
			port = Find(hostId, connectionId, out host, out connection, out error) ? connection.Address.Port : 0;
			return connection != null ? connection.Address.Address.ToString() : string.Empty;
		}

		/// <summary>
		/// bufferSize is never read, so a message longer than buffer makes Array.Copy throw here,
		/// where Unity returns an error code instead.
		/// </summary>
		public static NetworkEventType ReceiveFromHost(int hostId, out int connectionId, out int channelId, byte[] buffer, int bufferSize, out int receivedSize, out byte error)
		{
			Host host;
			connectionId = 0;
			channelId = 0;
			receivedSize = 0;
			error = (byte)(Hosts.TryGetValue(hostId, out host) ? NetworkError.Ok : NetworkError.WrongHost);
			if (host == null)
			{
				return NetworkEventType.Nothing;
			}
			if (hostId == _broadcastHost && SinceBroadcast.ElapsedMilliseconds >= _broadcastTimeout)
			{
				SendTo(host, _broadcastAddress, _discovery);
				SinceBroadcast.Restart();
			}
			while (host.Socket.Available > 0)
			{
				byte[] datagram = new byte[host.Socket.Available];
				EndPoint from = new IPEndPoint(IPAddress.Any, 0);
				try
				{
					Array.Resize(ref datagram, host.Socket.ReceiveFrom(datagram, ref from));
				}
				catch (SocketException)
				{
					continue;
				}
				Handle(host, (IPEndPoint)from, datagram);
			}
			if (host.Events.Count == 0)
			{
				return NetworkEventType.Nothing;
			}
			var received = host.Events.Dequeue();
			connectionId = received.connection;
			channelId = received.channel;
			if (received.data != null)
			{
				receivedSize = received.data.Length;
				Array.Copy(received.data, buffer, receivedSize);
			}
			return received.type;
		}

		static void Handle(Host host, IPEndPoint from, byte[] datagram)
		{
			int id = host.Connections.FirstOrDefault(pair => pair.Value.Address.Equals(from)).Key;
			Connection connection = id != 0 ? host.Connections[id] : null;
			switch ((Kind)datagram[0])
			{
				case Kind.Connect:
				case Kind.Accept:
					if (connection == null && (Kind)datagram[0] == Kind.Connect)
					{
						id = host.NextConnectionId++;
						connection = host.Connections[id] = new Connection { Address = from };
					}
					if ((Kind)datagram[0] == Kind.Connect)
					{
						SendTo(host, from, new[] { (byte)Kind.Accept });
					}
					if (connection != null && !connection.Connected)
					{
						connection.Connected = true;
						host.Events.Enqueue((NetworkEventType.ConnectEvent, id, 0, null));
					}
					break;
				case Kind.Data:
					if (connection != null && connection.Connected)
					{
						host.Events.Enqueue((NetworkEventType.DataEvent, id, datagram[1], datagram.Skip(2).ToArray()));
					}
					break;
				case Kind.Disconnect:
					if (connection != null)
					{
						host.Connections.Remove(id);
						host.Events.Enqueue((NetworkEventType.DisconnectEvent, id, 0, null));
					}
					break;
				case Kind.Discovery:
					if (host.Credentials != null && host.Credentials.SequenceEqual(datagram))
					{
						host.BroadcastSender = from;
						host.Events.Enqueue((NetworkEventType.BroadcastEvent, 0, 0, null));
					}
					break;
			}
		}

		/// <summary>
		/// Sends a discovery datagram with the key, version and subversion every timeout ms to the broadcast port on
		/// the loopback address, from this host.
		/// </summary>
		public static bool StartBroadcastDiscovery(int hostId, int broadcastPort, int key, int version, int subversion, byte[] buffer, int size, int timeout, out byte error)
		{
			// buffer and size are ignored, so listeners get no payload with the discovery, unlike
			// Unity, which sends that buffer as the broadcast message.
			error = (byte)(Hosts.ContainsKey(hostId) ? NetworkError.Ok : NetworkError.WrongHost);
			if (error != (byte)NetworkError.Ok)
			{
				return false;
			}
			_broadcastHost = hostId;
			_discovery = Discovery(key, version, subversion);
			_broadcastAddress = new IPEndPoint(IPAddress.Loopback, broadcastPort);
			_broadcastTimeout = timeout;
			SendTo(Hosts[hostId], _broadcastAddress, _discovery);
			SinceBroadcast.Restart();
			return true;
		}

		public static void StopBroadcastDiscovery()
		{
			_broadcastHost = -1;
		}

		public static bool IsBroadcastDiscoveryRunning()
		{
			return _broadcastHost != -1;
		}

		/// <summary>
		/// Only discovery with the same key, version and subversion reports BroadcastEvent on this host.
		/// </summary>
		public static bool SetBroadcastCredentials(int hostId, int key, int version, int subversion, out byte error)
		{
			Host host;
			error = (byte)(Hosts.TryGetValue(hostId, out host) ? NetworkError.Ok : NetworkError.WrongHost);
			if (host != null)
			{
				host.Credentials = Discovery(key, version, subversion);
			}
			return host != null;
		}

		/// <summary>
		/// The address and port that the last matching discovery came from.
		/// </summary>
		public static void GetBroadcastConnectionInfo(int hostId, out string address, out int port, out byte error)
		{
			Host host;
			error = (byte)(Hosts.TryGetValue(hostId, out host) ? NetworkError.Ok : NetworkError.WrongHost);
			address = host != null && host.BroadcastSender != null ? host.BroadcastSender.Address.ToString() : string.Empty;
			port = host != null && host.BroadcastSender != null ? host.BroadcastSender.Port : 0;
		}
	}
}
