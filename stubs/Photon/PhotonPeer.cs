// Stand-in for ExitGames.Client.Photon.PhotonPeer (Photon client library): a TCP connection to
// the game server carrying operations, responses and events in the Protocol framing. A
// background thread reads; the listener's callbacks run only inside Service().
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace ExitGames.Client.Photon
{
    public class PhotonPeer
    {
        protected IPhotonPeerListener Listener;
        public ConnectionProtocol UsedProtocol { get; private set; }

        private readonly object sync = new object();
        private readonly ConcurrentQueue<object> incoming = new ConcurrentQueue<object>();
        private TcpClient client;
        private NetworkStream stream;
        private volatile PeerStateValue state = PeerStateValue.Disconnected;

        /// <summary>
        /// The protocol is only stored: this peer always opens a TCP socket, while the Photon
        /// library builds a UDP, TCP or WebSocket connection from it.
        /// </summary>
        public PhotonPeer(IPhotonPeerListener listener, ConnectionProtocol protocolType)
        {
            Listener = listener;
            UsedProtocol = protocolType;
        }

        public PeerStateValue PeerState { get { return state; } }

        /// <summary>
        /// Starts connecting to "host:port" for the named application; StatusCode.Connect (or
        /// Disconnect on failure) arrives through Service(). False when not disconnected or the
        /// address has no port.
        /// </summary>
        public virtual bool Connect(string serverAddress, string applicationName)
        {
            int colon = serverAddress == null ? -1 : serverAddress.LastIndexOf(':');
            int port;
            if (colon <= 0 || !int.TryParse(serverAddress.Substring(colon + 1), out port))
            {
                Listener.DebugReturn(DebugLevel.ERROR, "invalid server address: " + serverAddress);
                return false;
            }
            string host = serverAddress.Substring(0, colon);
            TcpClient tcp = new TcpClient();
            lock (sync)
            {
                if (state != PeerStateValue.Disconnected)
                    return false;
                client = tcp;
                state = PeerStateValue.Connecting;
            }
            Thread reader = new Thread(() => Run(tcp, host, port, applicationName));
            reader.IsBackground = true;
            reader.Name = "PhotonPeer " + serverAddress;
            reader.Start();
            return true;
        }

        public virtual void Disconnect()
        {
            Close(client);
        }

        /// <summary>
        /// Delivers, on the caller's thread, the statuses, responses and events received so far.
        /// </summary>
        public virtual void Service()
        {
            // Unlike the library's Service(), which also sends queued outgoing commands, this one
            // only dispatches; it takes only the items queued when it starts, so anything a
            // callback causes to be queued waits for the next call.
            int count = incoming.Count;
            object item;
            while (count-- > 0 && incoming.TryDequeue(out item))
            {
                if (item is StatusCode)
                    Listener.OnStatusChanged((StatusCode)item);
                else if (item is OperationResponse)
                    Listener.OnOperationResponse((OperationResponse)item);
                else if (item is EventData)
                    Listener.OnEvent((EventData)item);
                else
                    Listener.DebugReturn(DebugLevel.ERROR, (string)item);
            }
        }

        /// <summary>
        /// Sends an operation; false when not connected or the parameters cannot be sent.
        /// Every send is reliable and ordered (TCP).
        /// </summary>
        public virtual bool OpCustom(byte customOpCode, Dictionary<byte, object> customOpParameters, bool sendReliable)
        {
            // Unlike the Photon library, which queues an operation and sends it when Service() or
            // SendOutgoingCommands() runs, this writes it to the socket at once on the caller's
            // thread; sendReliable is ignored.
            NetworkStream s = stream;
            if (state != PeerStateValue.Connected || s == null)
            {
                Listener.DebugReturn(DebugLevel.ERROR, "OpCustom " + customOpCode + " while not connected");
                return false;
            }
            try
            {
                Protocol.WriteRequest(s, new OperationRequest { OperationCode = customOpCode, Parameters = customOpParameters });
                return true;
            }
            catch (NotSupportedException e)
            {
                Listener.DebugReturn(DebugLevel.ERROR, "OpCustom " + customOpCode + ": " + e.Message);
                return false;
            }
            catch (Exception e)
            {
                incoming.Enqueue("send failed: " + e.Message);
                Close(client);
                return false;
            }
        }

        private void Run(TcpClient tcp, string host, int port, string applicationName)
        {
            try
            {
                tcp.NoDelay = true;
                tcp.Connect(host, port);
                NetworkStream s = tcp.GetStream();
                Protocol.WriteInit(s, Protocol.Init, applicationName);
                byte type;
                Protocol.Read(s, out type);
                if (type != Protocol.InitAck)
                    throw new IOException("the server did not accept application " + applicationName);
                lock (sync)
                {
                    if (client != tcp)
                        return;
                    stream = s;
                    state = PeerStateValue.Connected;
                    incoming.Enqueue(StatusCode.Connect);
                }
                while (true)
                {
                    object message = Protocol.Read(s, out type);
                    if (message == null)
                        break;
                    lock (sync)
                    {
                        if (client != tcp)
                            return;
                        if (type == Protocol.Response || type == Protocol.Event)
                            incoming.Enqueue(message);
                    }
                }
            }
            catch (Exception e)
            {
                lock (sync)
                {
                    if (client == tcp)
                        incoming.Enqueue("connection to " + host + ":" + port + " lost: " + e.Message);
                }
            }
            Close(tcp);
        }

        /// <summary>
        /// Closes the given connection if it is the current one: the state turns Disconnected at
        /// once and StatusCode.Disconnect is queued once.
        /// </summary>
        private void Close(TcpClient tcp)
        {
            lock (sync)
            {
                if (tcp == null || client != tcp)
                    return;
                client = null;
                stream = null;
                state = PeerStateValue.Disconnected;
                incoming.Enqueue(StatusCode.Disconnect);
            }
            tcp.Close();
        }
    }
}
