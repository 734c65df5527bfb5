using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using CalvaNex.TransferServer;
using CalvaNex.Utility;
using SuperSocket.SocketBase.Config;
using Xunit;

namespace CalvaNex.Tests
{
    public class ServerTests : IDisposable
    {
        private class RecordingServer : K12SocketServer
        {
            public readonly BlockingCollection<K12RequestInfo> Requests = new BlockingCollection<K12RequestInfo>();

            protected override void ExecuteCommand(K12SocketSession session, K12RequestInfo requestInfo)
            {
                Requests.Add(requestInfo);
                base.ExecuteCommand(session, requestInfo);
            }
        }

        private readonly RecordingServer server = new RecordingServer();
        private readonly int port = Pad.FreePort();

        public ServerTests()
        {
            Assert.True(server.Setup(new ServerConfig
            {
                Ip = "Any",
                Port = port,
                ReceiveBufferSize = 70000,
                MaxRequestLength = 70000,
                TextEncoding = "utf-8",
                MaxConnectionNumber = 1,
                CommandAssemblies = new List<ICommandAssemblyConfig> { new CommandAssemblyConfig { Assembly = "CalvaNex.TransferServer" } }
            }));
            Assert.True(server.Start());
        }

        public void Dispose()
        {
            server.Stop();
        }

        [Fact]
        public void APadThatConnectsIsToldConnected()
        {
            using (var pad = new Pad(port))
            {
                var packet = pad.Read();
                Assert.Equal("00", packet.Key);
                Assert.Equal("Connected", packet.Text);
                Assert.Equal(1, packet.PageNumber);
            }
        }

        [Fact]
        public void ABodySplitOverPagesReachesTheFilterPageByPage()
        {
            var body = Enumerable.Range(0, 25000).Select(i => (byte)i).ToArray();
            var packets = PackageHelper.BuildPackage("77", body);
            Assert.Equal(3, packets.Count);
            using (var pad = new Pad(port))
            {
                pad.Read("00");
                pad.SendRaw(packets.SelectMany(p => p).ToArray());
                var received = Enumerable.Range(0, 3).Select(_ => Take()).ToList();
                Assert.Equal(new[] { 1, 2, 3 }, received.Select(r => r.CurrentBlockNo));
                Assert.All(received, r => Assert.Equal(3, r.TotalBlockCount));
                var joined = received.SelectMany(r => r.Body.Take(r.Body.Length - 9)).ToArray();
                Assert.Equal(body, joined);
                Assert.Equal("＊．＊", Encoding.UTF8.GetString(received[2].Body.Skip(received[2].Body.Length - 9).ToArray()));
            }
        }

        [Fact]
        public void AKeyWithoutACommandIsAnsweredWithAnError()
        {
            using (var pad = new Pad(port))
            {
                pad.Read("00");
                pad.Send("7X", "{}");
                Assert.Equal("Error:7X", pad.ReadText("Error:7X".Length));
            }
        }

        [Fact]
        public void AnEmptyBodyStillMakesOnePacket()
        {
            var packets = PackageHelper.BuildPackage("34", new byte[0]);
            var packet = Assert.Single(packets);
            Assert.Equal("34", Encoding.UTF8.GetString(packet, 0, 2));
            Assert.Equal(9, BitConverter.ToInt32(packet, 2));
            Assert.Equal(1, BitConverter.ToInt32(packet, 10));
        }

        private K12RequestInfo Take()
        {
            Assert.True(server.Requests.TryTake(out var request, 10000));
            return request;
        }
    }
}
