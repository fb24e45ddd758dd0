// Stand-in for the public NTP time servers the daily challenge asks (time.windows.com, ntp.aliyun.com,
// time.google.com, UDP 123), which can't be reached here. A small working SNTP server (RFC 4330) on 127.0.0.1:
// it answers each 48-byte client request (mode 3) with a server reply (mode 4) whose receive and transmit
// timestamps are this machine's current UTC time: big-endian seconds since 1900-01-01 plus a 32-bit fraction.
using System;
using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace StandIn
{
    /// <summary>The local time server (UDP, 127.0.0.1).</summary>
    public static class NtpServer
    {
        private const int PacketSize = 48;
        private static readonly DateTime Era = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private static readonly object s_Lock = new object();
        private static Socket s_Socket;
        private static Thread s_Thread;
        private static int s_Port;
        private static int s_Answered;

        /// <summary>The port listened on (0 when stopped).</summary>
        public static int Port
        {
            get { lock (s_Lock) { return s_Port; } }
        }

        /// <summary>How many requests were answered since the last Start.</summary>
        public static int Answered
        {
            get { return Volatile.Read(ref s_Answered); }
        }

        /// <summary>
        /// Starts answering on 127.0.0.1:port (0 = any free port) in a background thread and returns the port, or
        /// 0 (with a console line) when the port is taken. When already running, returns the port it runs on.
        /// </summary>
        public static int Start(int port)
        {
            lock (s_Lock)
            {
                if (s_Socket != null)
                {
                    return s_Port;
                }
                var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                try
                {
                    socket.Bind(new IPEndPoint(IPAddress.Loopback, port));
                }
                catch (SocketException e)
                {
                    socket.Dispose();
                    Console.Error.WriteLine($"[NtpServer] can't listen on 127.0.0.1:{port}: {e.Message}");
                    return 0;
                }
                s_Socket = socket;
                s_Port = ((IPEndPoint)socket.LocalEndPoint).Port;
                s_Answered = 0;
                s_Thread = new Thread(() => Serve(socket)) { IsBackground = true, Name = "NtpServer" };
                s_Thread.Start();
                return s_Port;
            }
        }

        public static void Stop()
        {
            Socket socket;
            Thread thread;
            lock (s_Lock)
            {
                socket = s_Socket;
                thread = s_Thread;
                s_Socket = null;
                s_Thread = null;
                s_Port = 0;
            }
            if (socket == null)
            {
                return;
            }
            socket.Dispose();
            thread.Join(2000);
        }

        private static void Serve(Socket socket)
        {
            var request = new byte[512];
            while (true)
            {
                EndPoint client = new IPEndPoint(IPAddress.Any, 0);
                int n;
                try
                {
                    n = socket.ReceiveFrom(request, ref client);
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (SocketException e)
                {
                    if (e.SocketErrorCode == SocketError.ConnectionReset)
                    {
                        // An earlier reply's client was gone (ICMP port unreachable): keep serving.
                        continue;
                    }
                    return;
                }
                // Only client requests (mode 3) of at least the 48-byte header are answered.
                if (n < PacketSize || (request[0] & 0x07) != 3)
                {
                    continue;
                }
                byte[] reply = Reply(request, DateTime.UtcNow);
                try
                {
                    socket.SendTo(reply, client);
                    Interlocked.Increment(ref s_Answered);
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (SocketException)
                {
                }
            }
        }

        private static byte[] Reply(byte[] request, DateTime now)
        {
            var reply = new byte[PacketSize];
            int version = (request[0] >> 3) & 0x07;
            // Leap indicator 0, the client's version, mode 4 (server).
            reply[0] = (byte)((version << 3) | 4);
            // Stratum 1 (a primary reference: this machine's clock), the client's poll, precision 2^-20 s.
            reply[1] = 1;
            reply[2] = request[2];
            reply[3] = unchecked((byte)(sbyte)-20);
            // Root delay and dispersion 0; reference id "LOCL".
            reply[12] = (byte)'L';
            reply[13] = (byte)'O';
            reply[14] = (byte)'C';
            reply[15] = (byte)'L';
            WriteTimestamp(reply, 16, now);
            // Originate = the client's transmit timestamp.
            Buffer.BlockCopy(request, 40, reply, 24, 8);
            WriteTimestamp(reply, 32, now);
            WriteTimestamp(reply, 40, now);
            return reply;
        }

        private static void WriteTimestamp(byte[] packet, int offset, DateTime utc)
        {
            long ticks = (utc - Era).Ticks;
            ulong seconds = (ulong)(ticks / TimeSpan.TicksPerSecond);
            ulong fraction = ((ulong)(ticks % TimeSpan.TicksPerSecond) << 32) / (ulong)TimeSpan.TicksPerSecond;
            BinaryPrimitives.WriteUInt32BigEndian(packet.AsSpan(offset, 4), (uint)seconds);
            BinaryPrimitives.WriteUInt32BigEndian(packet.AsSpan(offset + 4, 4), (uint)fraction);
        }
    }
}
