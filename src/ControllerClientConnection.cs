/*
 * Tracks one outgoing transport connection and its Pending, Connected or Disconnected state.
 * Connect queues the request and sets the state from the transport's error code. After that the
 * state changes only through calls to ConnectionEstablished or Disconnect, because the class reads
 * no transport events itself.
 */
using UnityEngine;
using UnityEngine.Networking;

    public class ControllerClientConnection
    {
        public enum State
        {
            Pending,
            Connected,
            Disconnected
        };
        
        int _hostID;
        int _Port;
        int _connectionId;
        string _ipAddr;
        
        public State _state;
        
        /// <summary>
        /// No request is made here. _state keeps its default, Pending (enum value 0), until Connect
        /// runs.
        /// </summary>
        public ControllerClientConnection(int hostID, string ipAddr, int port)
        {
            _hostID = hostID;
            _ipAddr = ipAddr;
            _Port = port;
        }
        
        /// <summary>
        /// Returns as soon as the request is queued. The state stays Pending until
        /// ConnectionEstablished is called, or is Disconnected if the transport refuses the request.
        /// </summary>
        public int Connect()
        {
            byte error;
            _connectionId = NetworkTransport.Connect(_hostID, _ipAddr, _Port, 0, out error);
            
            _state = error == (byte)NetworkError.Ok ? State.Pending : State.Disconnected;
            
            // Returns the id the transport assigned, so later transport events can be matched to
            // this connection.
            return _connectionId;
        }
        
        public void ConnectionEstablished()
        {
            Debug.Log("Connection established to:"+ _ipAddr);
            _state = State.Connected;
        }
        
        public void Disconnect()
        {
            _state = State.Disconnected;
        }
        
        public string IPAddr
        {
            get
            {
                return _ipAddr;
            }
        }
    }
