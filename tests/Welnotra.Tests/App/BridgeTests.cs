/*
 * Starts each network bridge as a scene component on the loopback address and talks to it through
 * real sockets: a framed TCP song server, two UDP responders and the DAW-plugin discovery
 * responder. Add places a component and runs one frame. Await keeps running engine frames while a
 * client call is pending, so a bridge that works inside the frame loop can answer while the test
 * waits on its socket. A TCP message is an 8-byte header, a fixed 32-bit marker then the body
 * length as a 32-bit integer, both in the machine's byte order, followed by a UTF-8 JSON body;
 * ReadFrame parses one and Frame builds one.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.App.Cymathesia;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Welnotra.Tests.App
{
    /// <summary>
    /// The network bridges as scene objects on this machine, each on a free port set in its
    /// serialized field, with the frames run while a client waits for its answer.
    /// </summary>
    public class BridgeTests : DataFolderTest
    {
        /// <summary>
        /// The fields alternate a serialized field name and its value, as the callers pass them;
        /// the frame run after adding gives the new component one frame before the test connects.
        /// </summary>
        private static void Add<T>(params object[] fields) where T : MonoBehaviour
        {
            SceneHelpers.Add<T>(null, fields);
            EngineLoop.RunFrame();
        }

        /// <summary>
        /// Checks the task for 5 ms at a time between frames, so the engine loop keeps serving the
        /// bridge; if RunUntil gives false within its limit of 2000, the test fails instead of
        /// blocking forever.
        /// </summary>
        private static T Await<T>(Task<T> task)
        {
            Assert.True(EngineLoop.RunUntil(() => task.Wait(5), 2000));
            return task.Result;
        }

        /// <summary>
        /// Binding to port 0 makes the system choose an unused port; disposing the socket
        /// afterwards releases it for the component to bind.
        /// </summary>
        private static int FreePort(Socket socket)
        {
            using (socket)
            {
                socket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                return ((IPEndPoint)socket.LocalEndPoint).Port;
            }
        }

        private static int FreeUdpPort() => FreePort(new Socket(SocketType.Dgram, ProtocolType.Udp));

        private static JObject ReadFrame(NetworkStream stream)
        {
            var header = new byte[8];
            // ReadExactly blocks until all eight bytes arrive and throws if the stream ends first.
            stream.ReadExactly(header);
            Assert.Equal(0xF2B49E2C, BitConverter.ToUInt32(header, 0));
            // Bytes 4 to 7 hold the body length, so a 20-byte JSON body makes a 28-byte frame, the
            // same layout Frame writes.
            var body = new byte[BitConverter.ToInt32(header, 4)];
            stream.ReadExactly(body);
            return JObject.Parse(Encoding.UTF8.GetString(body));
        }

        private static byte[] Frame(string body)
        {
            var json = Encoding.UTF8.GetBytes(body);
            var frame = new byte[8 + json.Length];
            BitConverter.GetBytes(0xF2B49E2C).CopyTo(frame, 0);
            BitConverter.GetBytes(json.Length).CopyTo(frame, 4);
            json.CopyTo(frame, 8);
            return frame;
        }

        private static string UdpAnswer(UdpClient client, string request, int port)
        {
            var bytes = Encoding.ASCII.GetBytes(request);
            client.Send(bytes, bytes.Length, new IPEndPoint(IPAddress.Loopback, port));
            // The reply is awaited through Await, so frames keep running until the bridge answers.
            return Encoding.ASCII.GetString(Await(client.ReceiveAsync()).Buffer);
        }

        [Fact]
        public void SongBridgeSendsSongDataAndListAndPassesASelectionOn()
        {
            SceneHelpers.Begin();
            var port = FreePort(new Socket(SocketType.Stream, ProtocolType.Tcp));
            Add<TCPServer>("port", port);
            using var watcher = new TcpClient();
            watcher.Connect(IPAddress.Loopback, port);
            var watching = watcher.GetStream();

            // Right after connecting, the server sends frames unasked: the active song's data
            // first, then the song list (type 2) whose first entry is the active song, then three
            // more that the loop below reads past.
            var song = Await(Task.Run(() => ReadFrame(watching)));
            var list = Await(Task.Run(() => ReadFrame(watching)));
            Assert.Equal(DbUtils.ProRepository.ActiveSong.SongId.Value, (string)song["id"]);
            Assert.Equal(2, (int)list["type"]);
            Assert.Equal(DbUtils.ProRepository.ActiveSong.Name, (string)list["songs"]![0]!["name"]);
            for (var i = 0; i < 3; i++)
                Await(Task.Run(() => ReadFrame(watching)));

            using var selector = new TcpClient();
            selector.Connect(IPAddress.Loopback, port);
            var selecting = selector.GetStream();
            // A second client also gets five opening frames; reading them all leaves its stream
            // ready for the selection later.
            for (var i = 0; i < 5; i++)
                Await(Task.Run(() => ReadFrame(selecting)));
            // A broken frame from another client is logged, as the engine logs an exception, and the frames go on.
            var logged = false;
            // Any log of type Exception sets the flag; the handler stays attached for the rest of
            // the test.
            Application.logMessageReceived += (_, _, type) => logged |= type == LogType.Exception;
            using var broken = new TcpClient();
            broken.Connect(IPAddress.Loopback, port);
            // The JSON body stops right after the key, so it can't be parsed.
            broken.GetStream().Write(Frame("{\"type\":"));
            Assert.True(SceneHelpers.Until(() => logged));
            // and the broken client is let go: after its five opening frames its socket closes.
            var breaking = broken.GetStream();
            for (var i = 0; i < 5; i++)
                Await(Task.Run(() => ReadFrame(breaking)));
            // A read of zero bytes means the server closed that connection.
            Assert.Equal(0, Await(breaking.ReadAsync(new byte[1], 0, 1)));
            selecting.Write(Frame("{\"type\":1,\"id\":\"entry-2\"}"));

            // The selection sent by the second client reaches the first one as a frame with the
            // same type and id.
            var selection = Await(Task.Run(() => ReadFrame(watching)));
            Assert.Equal((1, "entry-2"), ((int)selection["type"], (string)selection["id"]));
        }

        [Fact]
        public void UdpServerAnswersTheBroadcastOnTheResponsePort()
        {
            using var client = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            var broadcastPort = FreeUdpPort();
            // The response port is the client's own port, so the answer comes back to the socket
            // that sent the request.
            Add<UDPServer>("broadcastPort", broadcastPort, "responsePort", ((IPEndPoint)client.Client.LocalEndPoint).Port);

            Assert.Equal("CYMASPHERE", UdpAnswer(client, "CYMATHESIA", broadcastPort));
        }

        [Fact]
        public void UdpServerResponderAnswersALocationRequest()
        {
            using var client = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            var port = FreeUdpPort();
            Add<UDPServerResponder>("udpPort", port);

            Assert.Equal("CYMASPHERE_SERVER_LOCATION_RESPONSE", UdpAnswer(client, "CYMASPHERE_SERVER_LOCATION_REQUEST", port));
        }

        [Fact]
        public void DawPluginServerAnswersDiscovery()
        {
            // Its port is a constant.
            using var client = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            Add<DAWPluginServer>();

            Assert.Equal("DISCOVER_SERVER_RESPONSE", UdpAnswer(client, "DISCOVER_SERVER_REQUEST", 4269));
        }
    }
}
