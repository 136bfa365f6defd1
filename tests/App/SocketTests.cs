using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using App.Controls2;
using App.Sockets;
using Newtonsoft.Json.Linq;
using Stubs;
using Xunit;
using static Tests.App.Helpers;

namespace Tests.App
{
    public class SocketTests : SocketClient.IConnectionListener, IRequestHandler, System.IDisposable
    {
        private readonly BlockingCollection<string> events = new BlockingCollection<string>();
        private readonly BlockingCollection<IMessage> received = new BlockingCollection<IMessage>();
        private readonly BlockingCollection<object> replies = new BlockingCollection<object>();
        private readonly int port = FreePort();
        private readonly TradingServer server;
        private readonly SocketClient client = new SocketClient();
        private System.Action whenReceived = () => { };

        public SocketTests()
        {
            server = new TradingServer(port, null);
            server.Start();
            client.AddListener(this);
        }

        public void Dispose()
        {
            client.Reset();
            server.Stop();
        }

        private TransactionArgs Request(TransactionArgs m, string address)
        {
            m.SetAddress(address);
            m.SetJson(new JObject { ["head"] = new JObject { ["type"] = "quote" }, ["body"] = new JObject { ["code"] = "BBCA" } });
            m.SetHandler(this);
            client.Post(m);
            return m;
        }

        private T Next<T>(BlockingCollection<T> c)
        {
            Assert.True(c.TryTake(out T item, 15000), "nothing arrived");
            return item;
        }

        private void WaitFor(string e)
        {
            while (Next(events) != e) { }
        }

        [Fact]
        public void RequestIsAnsweredToItsHandlerAfterTryingEachEndpoint()
        {
            TransactionArgs request = Request(new TransactionArgs(), "127.0.0.1:" + FreePort() + "|127.0.0.1:" + port);

            JsonMessage reply = Assert.IsType<TransactionArgs>(Next(replies));
            Assert.Equal(request.GetTransactionId(), reply.GetTransactionId());
            Assert.Same(request, reply.GetParent());
            Assert.Equal("BBCA", (string)reply.GetJson()["body"]["code"]);
            Assert.Equal(new[] { "onStarted", "Resubscribe", "OnSocketOpened", "OnStatus 127.0.0.1:" + port, "onEnded" }, new[] { Next(events), Next(events), Next(events), Next(events), Next(events) });
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void PushIsDeliveredToListenersEvenWhenSplitAcrossReads(bool split)
        {
            Request(new TransactionArgs(), "127.0.0.1:" + port);
            Next(replies);
            Next(received);
            server.Push(new JObject { ["head"] = new JObject { ["type"] = "#news" } }, split);

            IMessage push = Next(received);
            Assert.Null(push.GetTransactionId());
            Assert.Equal("#news", (string)((JsonMessage)push).GetJson()["head"]["type"]);
        }

        private class QuickArgs : TransactionArgs
        {
            public QuickArgs() { timeoutMs = 100; }
        }

        [Fact]
        public void UnansweredRequestIsReportedAsTimedOut()
        {
            server.Answer = false;
            TransactionArgs request = Request(new QuickArgs(), "127.0.0.1:" + port);

            ErrorInfo e = Assert.IsType<ErrorInfo>(Next(replies));
            Assert.EndsWith("TimeoutException", e.GetExceptionType());
            Assert.Same(request, e.GetRequest());
            WaitFor("OnDisconnected");
        }

        [Fact]
        public void DroppedConnectionIsReportedAndReopenedOnNextSend()
        {
            Request(new TransactionArgs(), "127.0.0.1:" + port);
            Next(replies);
            server.DropClients();
            WaitFor("OnDisconnected");

            // sent at once: the old connection's send loop must not take it
            TransactionArgs again = Request(new TransactionArgs(), "127.0.0.1:" + port);

            WaitFor("OnSocketOpened");
            Assert.Equal(again.GetTransactionId(), ((IMessage)Next(replies)).GetTransactionId());
        }

        [Fact]
        public void ListenerThatLeavesWhileAMessageIsDispatchedKeepsTheConnection()
        {
            whenReceived = () => client.RemoveListener(this);
            TransactionArgs request = Request(new TransactionArgs(), "127.0.0.1:" + port);

            Assert.Same(request, Assert.IsType<TransactionArgs>(Next(replies)).GetParent());
        }

        [Fact]
        public void IdleConnectionIsReportedAfterTheIdleTimeout()
        {
            client.SetIdleTimeout(5000);
            Request(new TransactionArgs(), "127.0.0.1:" + port);
            Next(replies);

            WaitFor("OnSocketClosed");   // within Next's 15 s
        }

        // a reply whose transaction id is not pending is passed over; the connection stays
        [Fact]
        public void ReplyToNoPendingRequestIsPassedOver()
        {
            TcpListener fake = new TcpListener(IPAddress.Loopback, 0);
            fake.Start();
            new Thread(() =>
            {
                using (Socket s = fake.AcceptSocket())
                {
                    byte[] frame = Read(s, 6);
                    frame = frame.Concat(Read(s, (frame[1] << 24) | (frame[2] << 16) | (frame[3] << 8) | frame[4])).ToArray();
                    byte[] stray = (byte[])frame.Clone();
                    for (int k = 6; k < 6 + frame[5]; k++)
                    {
                        stray[k] = (byte)'z';
                    }
                    s.Send(stray);
                    s.Send(frame);   // the request's own frame echoed back is its reply
                    Thread.Sleep(1000);
                }
                fake.Stop();
            }) { IsBackground = true }.Start();
            TransactionArgs request = Request(new TransactionArgs(), "127.0.0.1:" + ((IPEndPoint)fake.LocalEndpoint).Port);

            Assert.Same(request, Assert.IsType<TransactionArgs>(Next(replies)).GetParent());
        }

        private static byte[] Read(Socket s, int count)
        {
            byte[] buffer = new byte[count];
            for (int done = 0; done < count; done += s.Receive(buffer, done, count - done, SocketFlags.None)) { }
            return buffer;
        }

        public void Resubscribe(SocketClient c) { events.Add("Resubscribe"); }
        public void OnSocketOpened(SocketClient c, Socket s) { events.Add("OnSocketOpened"); }
        public void OnStatus(SocketClient c, string status) { events.Add("OnStatus " + status); }
        public void OnSocketClosed(SocketClient c, Socket s) { events.Add("OnSocketClosed"); }
        public void OnDisconnected(SocketClient c) { events.Add("OnDisconnected"); }
        public void OnReceived(SocketClient c, IMessage m) { received.Add(m); whenReceived(); }
        public void onStarted(ClientBase c) { events.Add("onStarted"); }
        public void onEnded(ClientBase c) { events.Add("onEnded"); }
        public void onExceptionThrown(ClientBase c, ErrorInfo e) { replies.Add(e); }
        public void onTransactionReceived(ClientBase c, IMessage m) { replies.Add(m); }
    }
}
