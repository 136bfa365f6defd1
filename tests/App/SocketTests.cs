using System.Collections.Concurrent;
using System.Net.Sockets;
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

        public void Resubscribe(SocketClient c) { events.Add("Resubscribe"); }
        public void OnSocketOpened(SocketClient c, Socket s) { events.Add("OnSocketOpened"); }
        public void OnStatus(SocketClient c, string status) { events.Add("OnStatus " + status); }
        public void OnSocketClosed(SocketClient c, Socket s) { events.Add("OnSocketClosed"); }
        public void OnDisconnected(SocketClient c) { events.Add("OnDisconnected"); }
        public void OnReceived(SocketClient c, IMessage m) { received.Add(m); }
        public void onStarted(ClientBase c) { events.Add("onStarted"); }
        public void onEnded(ClientBase c) { events.Add("onEnded"); }
        public void onExceptionThrown(ClientBase c, ErrorInfo e) { replies.Add(e); }
        public void onTransactionReceived(ClientBase c, IMessage m) { replies.Add(m); }
    }
}
