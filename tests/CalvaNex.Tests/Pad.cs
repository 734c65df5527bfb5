using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using CalvaNex.Utility;

namespace CalvaNex.Tests
{
    /// <summary>
    /// The teacher's tablet, seen from the wire: it sends packets framed by PackageHelper and reads the PC's framed replies.
    /// </summary>
    public sealed class Pad : IDisposable
    {
        public const string Trailer = "＊．＊";
        private readonly TcpClient client;
        private readonly NetworkStream stream;

        public Pad(int port)
        {
            client = new TcpClient();
            client.Connect(IPAddress.Loopback, port);
            stream = client.GetStream();
            stream.ReadTimeout = 20000;
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void SendRaw(byte[] packet)
        {
            stream.Write(packet, 0, packet.Length);
        }

        /// <summary>
        /// Frames the body as BuildPackage does and sends it without the trailer: the commands read the whole body as JSON.
        /// </summary>
        public void Send(string key, byte[] body)
        {
            foreach (var packet in PackageHelper.BuildPackage(key, body))
            {
                SendRaw(Untrail(packet));
            }
        }

        public void Send(string key, string json)
        {
            Send(key, Encoding.UTF8.GetBytes(json));
        }

        /// <summary>
        /// Sends a file as the pad does (PackageHelper's file pages: page 1 the file info, then the data, each page ending in
        /// the file's CRC) and returns the "09" acknowledgements.
        /// </summary>
        public List<JObject> SendFile(string name, string uuid, byte[] data)
        {
            var temp = Path.GetTempFileName();
            File.WriteAllBytes(temp, data);
            var crc = HashHelper.ComputeCRC32(temp);
            File.Delete(temp);
            var pages = PackageHelper.BuildFilePackge("02", data, crc, 2);
            var info = Encoding.UTF8.GetBytes("{\"FileName\":\"" + name + "\",\"UUID\":\"" + uuid + "\",\"Name\":\"" + name + "\",\"FileSize\":" + data.Length + "}" + crc);
            var first = Encoding.UTF8.GetBytes("02").Concat(BitConverter.GetBytes(info.Length)).Concat(BitConverter.GetBytes(pages.Count + 1)).Concat(BitConverter.GetBytes(1)).Concat(info).ToArray();
            var acks = new List<JObject>();
            foreach (var page in new[] { first }.Concat(pages.Select(p => Untrail(p))))
            {
                SendRaw(page);
                acks.Add(JObject.Parse(Read("09").Text));
            }
            return acks;
        }

        private static byte[] Untrail(byte[] packet)
        {
            int length = BitConverter.ToInt32(packet, 2) - Trailer.Length * 3;
            Array.Copy(BitConverter.GetBytes(length), 0, packet, 2, 4);
            return packet.Take(14 + length).ToArray();
        }

        /// <summary>A framed reply: its key, page count, page number and body (trailer cut off).</summary>
        public Packet Read()
        {
            var header = ReadExactly(14);
            int length = BitConverter.ToInt32(header, 2);
            var body = ReadExactly(length);
            var text = Encoding.UTF8.GetString(body);
            return new Packet
            {
                Key = Encoding.UTF8.GetString(header, 0, 2),
                PageCount = BitConverter.ToInt32(header, 6),
                PageNumber = BitConverter.ToInt32(header, 10),
                Body = body,
                Text = text.EndsWith(Trailer) ? text.Substring(0, text.Length - Trailer.Length) : text
            };
        }

        /// <summary>Reads replies until one of the key arrives.</summary>
        public Packet Read(string key)
        {
            while (true)
            {
                var packet = Read();
                if (packet.Key == key)
                {
                    return packet;
                }
            }
        }

        public string ReadText(int count)
        {
            return Encoding.UTF8.GetString(ReadExactly(count));
        }

        public byte[] ReadExactly(int count)
        {
            var buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n == 0)
                {
                    throw new EndOfStreamException();
                }
                read += n;
            }
            return buffer;
        }

        public void Dispose()
        {
            client.Close();
        }
    }

    public class Packet
    {
        public string Key;
        public int PageCount;
        public int PageNumber;
        public byte[] Body;
        public string Text;
    }
}
