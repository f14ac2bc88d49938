using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace Galvetix.Welnotra.App.Cymathesia
{
    /// <summary>
    /// Responds to any Cymasphere client that is looking for a server by broadcasting "CYMATHESIA" over UDP at port 55555.
    /// </summary>
    public class UDPServer : MonoBehaviour
    {
        [SerializeField] private int broadcastPort = 55555;
        [SerializeField] private int responsePort = 55556;
        private readonly byte[] _message = Encoding.ASCII.GetBytes("CYMASPHERE");
        private UdpClient _udpBroadcastListener;
        private UdpClient _udpResponder;

        private bool _running = true;
        // Start is called before the first frame update
        private async void Start() {
            
            _udpResponder = new UdpClient();
            _udpBroadcastListener = new UdpClient();
            // ReuseAddress is set before Bind so another socket can bind the same port; setting it
            // after binding has no effect.
            _udpBroadcastListener.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            _udpBroadcastListener.Client.Bind(new IPEndPoint(IPAddress.Any, broadcastPort));

            // It listens for broadcasts until _running = false (from OnDestroy).
            RespondToCymathesiaBroadcast();
        }

        /// <summary>
        /// Close UDP Clients.
        /// </summary>
        private void OnDestroy()
        {
            // Cleared before closing so the receive loop exits instead of retrying.
            _running = false;
            Debug.LogWarning("Closing UDP Server");
            try
            {
                _udpBroadcastListener.Close();
            }
            catch (Exception e)
            {
                Debug.LogWarning($"Failed to close UDP Listener: {e}");
            }

            try
            {
                _udpResponder.Close();
            }
            catch (Exception e)
            {
                Debug.LogWarning($"Failed to close UDP Responder: {e}");
            }
        }

        /// <summary>
        /// Listen to UDP packets and look for "CYMATHESIA" sent to this machines broadcast address. If found,
        /// respond with "CYMASPHERE" so a Cymasphere client can find our machine.
        /// </summary>
        private async Task RespondToCymathesiaBroadcast() {
            
            // A failed receive or send is logged and the loop keeps listening.
            while (_running)
            {
                try {
                    // Once OnDestroy closes the listener, this throws ObjectDisposedException,
                    // which the loop swallows and then stops because _running is false.
                    var res = await _udpBroadcastListener.ReceiveAsync();
                    var received = Encoding.ASCII.GetString(res.Buffer);
                    Debug.Log($"{received}: {res.RemoteEndPoint}");

                    // Only an exact match counts; a trailing newline or padding byte makes the
                    // comparison fail.
                    if (received == "CYMATHESIA") {
                        // The reply goes to the sender's address but on responsePort, not the port
                        // it came from, so the client must listen on 55556.
                        await _udpResponder.SendAsync(_message, _message.Length, res.RemoteEndPoint.Address.ToString(), responsePort);
                    }
                }
                catch (ObjectDisposedException) {}
                catch (Exception e) {
                    Debug.LogWarning($"Error reading: {e}");
                }
            }
        }
    }
}
