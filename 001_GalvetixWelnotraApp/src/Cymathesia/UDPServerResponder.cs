using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;

namespace Galvetix.Welnotra.App.Cymathesia
{
public class UDPServerResponder : MonoBehaviour
{
  [SerializeField] private int udpPort = 55555;  // Port listening for server location requests
  private UdpClient udpClient;

  // Start is called before the first frame update
  void Start()
  {
    try
    {
      udpClient = new UdpClient(udpPort); // Listen on the UDP port for incoming server location requests
      StartCoroutine(StartListening());  // Start listening for location requests
    }
    catch (Exception e)
    {
      Debug.LogError("Error initializing UDP client: " + e.Message);
    }
  }

  // This method will run when the GameObject is destroyed or the application is about to quit
  private void OnDestroy()
  {
    // Gracefully stop the UDP client when the GameObject is destroyed
    StopAllCoroutines();  // Stop the coroutine listening for requests

    // udpClient stays null when the constructor failed in Start, so there is nothing to close.
    if (udpClient != null)
    {
      try
      {
        udpClient.Close();  // Close the UDP client
      }
      catch (Exception e)
      {
        Debug.LogError("Error closing UDP client: " + e.Message);
      }
    }
  }

  IEnumerator StartListening()
  {
    Debug.LogWarning("Listening...");
    while (true)
    {
      // Polling Available keeps the blocking Receive on the main thread from stalling a frame; at
      // most one datagram is read per frame.
      if (udpClient.Available > 0)
      {   // If there is data available to read from the UDP client
        Debug.LogWarning("Received bytes...");
        try
        {
          // The endpoint passed by ref is overwritten with the sender's endpoint, so the reply
          // goes back to where the request came from.
          IPEndPoint remoteEndPoint = new IPEndPoint(IPAddress.Any, udpPort);  // Filled in with the sender's endpoint
          byte[] data = udpClient.Receive(ref remoteEndPoint);                 // Receive the data

          // Decode the data
          string message = Encoding.ASCII.GetString(data);
          Debug.LogWarning(message);

          // If the message is a location request, respond to the sender
          if (message == "CYMASPHERE_SERVER_LOCATION_REQUEST")
          {
            byte[] response = Encoding.ASCII.GetBytes("CYMASPHERE_SERVER_LOCATION_RESPONSE");
            // The reply leaves from the same socket and port the request arrived on.
            udpClient.Send(response, response.Length, remoteEndPoint);
          }
        }
        catch (Exception e)
        {
          Debug.LogError("Error during UDP listening/sending: " + e.Message);
        }
      }
      yield return null;
    }
  }
}
}
