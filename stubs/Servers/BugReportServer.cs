// Stand-in for the maker's bug-report collectors (BugReporter's ServerIP, TCP port 4601), which can't be had
// here. A small working receiver on 127.0.0.1: it accepts each connection, reads the packet BugReporter.SocketSend
// writes with Swift.WriteBuffer (int32 little-endian; a string is an int32 byte count, -1 for null, then UTF-8;
// raw bytes have no prefix) until the sender closes, and keeps the reports for the host and tests to read.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace StandIn
{
    /// <summary>The local bug-report collector (TCP, 127.0.0.1).</summary>
    public static class BugReportServer
    {
        /// <summary>The port the game's BugReporter sends to.</summary>
        public const int DefaultPort = 4601;

        /// <summary>One received report, as BugReporter lays it out.</summary>
        public sealed class Report
        {
            public string Version;
            /// <summary>The two ints after the version (the sender writes 2 and 0).</summary>
            public int Field1;
            public int Field2;
            public string ErrorText;
            /// <summary>The tag of the attachment (1 = image).</summary>
            public int AttachmentType;
            public byte[] Image;
        }

        private static readonly object s_Lock = new object();
        private static readonly List<Report> s_Reports = new List<Report>();
        private static TcpListener s_Listener;
        private static Thread s_Thread;

        /// <summary>True while listening.</summary>
        public static bool Running
        {
            get { lock (s_Lock) { return s_Listener != null; } }
        }

        /// <summary>
        /// Starts listening on 127.0.0.1:port in a background thread. False (with a console line) when the port is
        /// taken; true when listening, also when it already was.
        /// </summary>
        public static bool Start(int port = DefaultPort)
        {
            lock (s_Lock)
            {
                if (s_Listener != null)
                {
                    return true;
                }
                var listener = new TcpListener(IPAddress.Loopback, port);
                try
                {
                    listener.Start();
                }
                catch (SocketException e)
                {
                    Console.Error.WriteLine($"[BugReportServer] can't listen on 127.0.0.1:{port}: {e.Message}");
                    return false;
                }
                s_Listener = listener;
                s_Thread = new Thread(() => AcceptLoop(listener)) { IsBackground = true, Name = "BugReportServer" };
                s_Thread.Start();
                return true;
            }
        }

        /// <summary>Stops listening; the kept reports stay until Clear.</summary>
        public static void Stop()
        {
            TcpListener listener;
            Thread thread;
            lock (s_Lock)
            {
                listener = s_Listener;
                thread = s_Thread;
                s_Listener = null;
                s_Thread = null;
            }
            if (listener == null)
            {
                return;
            }
            listener.Stop();
            thread.Join(2000);
        }

        /// <summary>The reports received so far, oldest first (a copy).</summary>
        public static List<Report> Reports
        {
            get { lock (s_Lock) { return new List<Report>(s_Reports); } }
        }

        public static void Clear()
        {
            lock (s_Lock)
            {
                s_Reports.Clear();
            }
        }

        private static void AcceptLoop(TcpListener listener)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    // Stop() closed the listener.
                    return;
                }
                using (client)
                {
                    try
                    {
                        client.ReceiveTimeout = 5000;
                        Report report = Parse(ReadAll(client.GetStream()));
                        lock (s_Lock)
                        {
                            s_Reports.Add(report);
                        }
                        Console.Out.WriteLine($"[BugReportServer] report received: version {report.Version}, {report.ErrorText?.Length ?? 0} chars, {report.Image.Length} image bytes");
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine("[BugReportServer] bad packet: " + e.Message);
                    }
                }
            }
        }

        /// <summary>Everything the sender writes before it closes the connection.</summary>
        private static byte[] ReadAll(NetworkStream stream)
        {
            var data = new System.IO.MemoryStream();
            var chunk = new byte[8192];
            int n;
            while ((n = stream.Read(chunk, 0, chunk.Length)) > 0)
            {
                data.Write(chunk, 0, n);
            }
            return data.ToArray();
        }

        private static Report Parse(byte[] data)
        {
            int pos = 0;
            var report = new Report();
            report.Version = ReadString(data, ref pos);
            report.Field1 = ReadInt(data, ref pos);
            report.Field2 = ReadInt(data, ref pos);
            report.ErrorText = ReadString(data, ref pos);
            report.AttachmentType = ReadInt(data, ref pos);
            int length = ReadInt(data, ref pos);
            report.Image = ReadBytes(data, ref pos, length);
            return report;
        }

        private static int ReadInt(byte[] data, ref int pos)
        {
            int v = BinaryPrimitives.ReadInt32LittleEndian(ReadBytes(data, ref pos, 4));
            return v;
        }

        private static string ReadString(byte[] data, ref int pos)
        {
            int length = ReadInt(data, ref pos);
            if (length < 0)
            {
                return null;
            }
            return Encoding.UTF8.GetString(ReadBytes(data, ref pos, length));
        }

        private static byte[] ReadBytes(byte[] data, ref int pos, int count)
        {
            if (count < 0 || pos + count > data.Length)
            {
                throw new FormatException($"packet ends at {data.Length}, {count} more bytes wanted at {pos}");
            }
            var bytes = new byte[count];
            Buffer.BlockCopy(data, pos, bytes, 0, count);
            pos += count;
            return bytes;
        }
    }
}
