/*
 * Listens for UDP datagrams on a fixed port and answers a discovery request with a fixed response
 * sent to the sender. Each callback handles one datagram and starts the next receive, so listening
 * continues until the socket is closed at quit.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;

namespace Galvetix.Welnotra.App
{
    public class DAWPluginServer : MonoBehaviour
    {
        private const int Port = 4269;
        private UdpClient _udpClient;

        private void Start()
        {
            // Binding fails with a SocketException if the port is already in use.
            _udpClient = new UdpClient(Port);
            _udpClient.BeginReceive(ReceiveCallback, null);
        }

        private void OnApplicationQuit()
        {
            _udpClient.Close();
        }


        /// <summary>
        /// Runs on a thread-pool thread, not Unity's main thread.
        /// </summary>
        private void ReceiveCallback(IAsyncResult ar)
        {
            Debug.Log("Listening for input");

            // EndReceive replaces this with the sender's address, which the reply is sent to.
            IPEndPoint endPoint = new IPEndPoint(IPAddress.Any, Port);
            byte[] data;
            try
            {
                data = _udpClient.EndReceive(ar, ref endPoint);
            }
            catch (ObjectDisposedException)
            {
                // The socket was closed at quit; stop listening.
                return;
            }
            catch (SocketException e)
            {
                // An aborted operation means the socket is closing, so the loop ends without
                // re-arming.
                if (e.SocketErrorCode == SocketError.OperationAborted)
                {
                    return;
                }

                Debug.Log("Receive failed: " + e.Message);
                // Other receive errors are logged and listening resumes.
                _udpClient.BeginReceive(ReceiveCallback, null);
                return;
            }

            string message = Encoding.ASCII.GetString(data);
            Debug.Log("Input: " + message);

            // handle incoming messages
            if (message == "DISCOVER_SERVER_REQUEST")
            {
                // send discovery response
                byte[] response = Encoding.ASCII.GetBytes("DISCOVER_SERVER_RESPONSE");
                _udpClient.Send(response, response.Length, endPoint);
            }

            // Re-arm for the next datagram.
            _udpClient.BeginReceive(ReceiveCallback, null);
        }
    }
}
