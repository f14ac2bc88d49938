using System.Net.Sockets;

namespace Galvetix.Welnotra.App.Cymathesia
{
    /// <summary>
    /// Holds one accepted TCP client with the stream it was opened with.
    /// </summary>
    internal class Connection
    {
        public TcpClient Client { get; }
        public NetworkStream Stream { get; }

        /// <summary>
        /// The nonce is the only connection we record here, as this is authenticated.
        /// There shouldn't ever be more than 1 authenticated connection to the server.
        /// </summary>
        public int Nonce { get; set; }
        public Connection(TcpClient client)
        {
            Client = client;
            // The stream is taken once here, so reads and writes share one stream object, and
            // closing the client also ends it.
            Stream = client.GetStream();
        }

        public void Disconnect()
        {
            Client.Close();
        }
    }
}
