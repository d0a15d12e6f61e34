// Stand-in for the key cabinet: the TCP side. Reads request frames (STX $ command parameters
// key(4) checksum line-end ETX), checks the checksum, lets Cabinet answer and writes the reply
// frame (STX $ command, each payload line with its checksum and the request's line end, ETX).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DepotStandIn
{
    public class CabinetServer
    {
        public const int Port = 10001;
        private const byte STX = 0x02;
        private const byte ETX = 0x03;

        private readonly Cabinet _cabinet;
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, Port);
        private TcpClient _client;

        public CabinetServer(Cabinet cabinet)
        {
            _cabinet = cabinet;
        }

        public void Start()
        {
            _listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            _listener.Start();
            new Thread(AcceptClients) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Stop();
            _client?.Close();
        }

        private void AcceptClients()
        {
            try
            {
                while (true)
                {
                    _client = _listener.AcceptTcpClient();
                    Console.WriteLine("Client connected");
                    try
                    {
                        Serve(_client.GetStream());
                    }
                    catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException)
                    {
                    }
                    _client.Close();
                    Console.WriteLine("Client disconnected");
                }
            }
            catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException)
            {
                // listener stopped
            }
        }

        private void Serve(NetworkStream stream)
        {
            var frame = new List<byte>();
            int b;
            while ((b = stream.ReadByte()) != -1)
            {
                if (b == STX)
                    frame.Clear();
                frame.Add((byte)b);
                if (b == ETX && frame[0] == STX)
                {
                    byte[] reply = Answer(frame.ToArray());
                    stream.Write(reply, 0, reply.Length);
                    frame.Clear();
                }
            }
        }

        private byte[] Answer(byte[] frame)
        {
            Console.WriteLine("<- " + BitConverter.ToString(frame) + "  " + Printable(frame));
            int n = frame.Length;
            if (n < 11 || frame[1] != '$')
            {
                Console.WriteLine("   not a command frame, ignored");
                return new byte[0];
            }
            byte commandByte = frame[2];
            byte[] lineEnd = { frame[n - 3], frame[n - 2] };
            // checksum over "$" up to the last key byte, bit 7 set
            byte expected = Checksum(frame.Skip(1).Take(n - 5));
            IList<string> lines;
            if (frame[n - 4] != expected)
            {
                Console.WriteLine("   checksum mismatch");
                commandByte = (byte)'9';
                lines = new string[0];
            }
            else
            {
                int command = commandByte >= '0' && commandByte <= '9' ? commandByte - '0' : commandByte;
                lines = _cabinet.Handle(command, Encoding.ASCII.GetString(frame, 3, n - 11));
            }

            var reply = new List<byte> { STX, (byte)'$', commandByte };
            foreach (string line in lines)
            {
                byte[] data = Encoding.ASCII.GetBytes(line);
                reply.AddRange(data);
                reply.Add(Checksum(data));
                reply.AddRange(lineEnd);
            }
            reply.Add(ETX);
            return reply.ToArray();
        }

        private static byte Checksum(IEnumerable<byte> data)
        {
            byte checksum = 0;
            foreach (byte b in data)
                checksum ^= b;
            return (byte)(checksum | 0x80);
        }

        private static string Printable(byte[] frame)
        {
            return new string(frame.Select(b => b >= 0x20 && b < 0x7F ? (char)b : '.').ToArray());
        }
    }
}
