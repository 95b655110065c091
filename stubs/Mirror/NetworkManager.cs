// Stand-in for Mirror's NetworkManager: Mirror needs Unity, so this is a small working replacement
// over TCP. A host listens on the port on all addresses and connects its own client to it; a client
// connects to networkAddress at the port. Each event is one console line.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Mirror
{
    public class NetworkManager : UnityEngine.MonoBehaviour
    {
        public static NetworkManager singleton;
        public string networkAddress = "localhost";
        /// <summary>Mirror keeps the port on its transport; 7777 unless the game or a test sets it.</summary>
        public int port = 7777;
        private TcpClient client;

        public void StartHost()
        {
            TcpListener server = new TcpListener(IPAddress.Any, port);
            try
            {
                server.Start();
            }
            catch (SocketException e)
            {
                Console.WriteLine($"[Mirror] Server could not start on port {port}: {e.Message}");
                return;
            }
            Console.WriteLine($"[Mirror] Server started on port {port}");
            _ = Accept(server);
            Connect("127.0.0.1");
        }

        public void StartClient() => Connect(networkAddress);

        private async Task Accept(TcpListener server)
        {
            while (true)
            {
                TcpClient connection = await server.AcceptTcpClientAsync();
                Console.WriteLine($"[Mirror] Client connected to the server: {connection.Client.RemoteEndPoint}");
            }
        }

        private void Connect(string address) => Task.Run(() =>
        {
            try
            {
                client = new TcpClient(address, port);
                Console.WriteLine($"[Mirror] Client connected to {address}:{port}");
            }
            catch (Exception e)
            {
                Console.WriteLine($"[Mirror] Client could not connect to {address}:{port}: {e.Message}");
            }
        });
    }
}
