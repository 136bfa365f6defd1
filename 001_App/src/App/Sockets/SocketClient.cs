/*
 * Keeps a TCP connection to one of several host:port endpoints, sends queued messages over it and
 * matches replies to requests by transaction id. Post records the target address, queues the
 * message and starts a connection thread. RunConnection tries the endpoints in order, notifies
 * listeners, starts a send thread and a receive thread, then stays on as a watchdog that checks
 * idle time and timed-out requests every 5 seconds. SendLoop files each message that has a
 * transaction id in pending before writing it, and ReceiveLoop splits incoming bytes into
 * length-prefixed frames, decodes them and hands each reply to the handler of its matching
 * request. A failure in any of these loops reports the error to the handlers of queued and pending
 * messages and closes the socket, which empties both collections and tells listeners.
 */
using App.Strings;
using App.Controls2;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
namespace App.Sockets
{
	public partial class SocketClient : ClientBase
	{
		public interface IConnectionListener
		{
			void Resubscribe(SocketClient client);
			void OnSocketOpened(SocketClient client, Socket socket);
			void OnStatus(SocketClient client, string status);
			void OnSocketClosed(SocketClient client, Socket socket);
			void OnDisconnected(SocketClient client);
			void OnReceived(SocketClient client, IMessage message);
		}
		/// <summary>
		/// Address string from the posted messages; it may list several host:port endpoints
		/// separated by '|'.
		/// </summary>
		internal string endpoints;
		internal Socket socket;
		/// <summary>
		/// Signalled by the connect and disconnect callbacks; RunConnection waits on it for up to
		/// connectTimeout milliseconds.
		/// </summary>
		internal ManualResetEvent connectDone;
		internal List<SocketClient.IConnectionListener> listeners;
		internal int connectTimeout;
		internal bool connected;
		internal Exception connectError;
		internal Thread sendThread;
		internal Thread receiveThread;
		/// <summary>
		/// Milliseconds; the watchdog counts idle time in 5000 ms steps against it.
		/// </summary>
		internal int idleTimeout;
		internal ClientIdentity protocol;
		internal ConcurrentQueue<IMessage> outgoing;
		/// <summary>
		/// Sent messages awaiting replies, keyed by transaction id; a later message with the same
		/// id replaces the earlier entry.
		/// </summary>
		internal ConcurrentDictionary<string, IMessage> pending;
		/// <summary>
		/// The watchdog's scan state for pending is kept in these fields, not in locals.
		/// </summary>
		internal KeyValuePair<string, IMessage> pendingEntry;
		internal IMessage pendingMessage;
		internal IEnumerator<KeyValuePair<string, IMessage>> pendingEnumerator;
		/// <summary>
		/// Receive loop working values, set back to null after each reply that carries a
		/// transaction id.
		/// </summary>
		internal IMessage requestMessage;
		internal IMessage responseMessage;
		internal IRequestHandler responseHandler;
		/// <summary>
		/// Milliseconds, default 15000; it only affects connection attempts that start afterwards.
		/// </summary>
		public void SetConnectTimeout(int timeout)
		{
			connectTimeout = timeout;
		}
		/// <summary>
		/// Listener notifications iterate over a copy of this list, so a listener may add or remove
		/// listeners from inside a callback.
		/// </summary>
		public void AddListener(SocketClient.IConnectionListener listener)
		{
			listeners.Add(listener);
		}
		public void RemoveListener(SocketClient.IConnectionListener listener)
		{
			listeners.Remove(listener);
		}
		/// <summary>
		/// Default 30000: idle grows 5000, 10000 … 30000, so OnSocketClosed fires on the sixth
		/// consecutive check with nothing pending, about 30 seconds in.
		/// </summary>
		public void SetIdleTimeout(int timeout)
		{
			idleTimeout = timeout;
		}
		/// <summary>
		/// Returns the same table string for any message and data.
		/// </summary>
		public override string GetTypeSuffix(IMessage message, byte[] data)
		{
			return StringTable.StringAt869();
		}
		/// <summary>
		/// A message for a different address first drops the current connection, including its
		/// queued and pending messages, without calling their handlers, and waits 500 ms before
		/// switching.
		/// </summary>
		public override void Post(IMessage message)
		{
			string address = message.GetAddress();
			if (endpoints == null)
			{
				endpoints = address;
			}
			else
			{
				if (!address.Equals(endpoints))
				{
					Disconnect();
					Thread.Sleep(500);
					endpoints = address;
				}
			}
			if (!(message is TransactionArgs))
			{
				throw new ArgumentException(StringTable.StringAt870());
			}
			string transactionId = message.GetTransactionId();
			// onStarted is only called for messages that have a transaction id and are not silent;
			// an exception from the handler is ignored so the message is still queued.
			if (transactionId != null)
			{
				IRequestHandler handler = message.GetHandler();
				if (handler != null && !message.IsSilent())
				{
					try
					{
						handler.onStarted(this);
					}
					catch (Exception)
					{
					}
				}
			}
			// Each post starts a new connection thread; if the socket is already connected, that
			// thread returns at once.
			outgoing.Enqueue(message);
			StartWorker();
		}
		/// <summary>
		/// Synchronous exchange on the current socket: it bypasses the queue and pending, so no
		/// handler is called, and it needs socket to be open already.
		/// </summary>
		public IMessage SendAndReceive(IMessage message)
		{
			if (message is TransactionArgs)
			{
				((TransactionArgs)message).SetProtocol(protocol);
			}
			byte[] buffer = message.Encode();
			int total = buffer.Length;
			int done = 0;
			while (true)
			{
				// Send may write only part of the buffer, so it repeats from offset done until all
				// total bytes are written.
				int sent = socket.Send(buffer, done, total - done, SocketFlags.None);
				if (sent < 0)
				{
					throw new Exception(StringTable.StringAt871() + sent);
				}
				done += sent;
				if (done >= total)
				{
					break;
				}
			}
			message.MarkSent();
			// First reads the 6-byte header; the body length at byte 1 then sets total to 6 + body
			// length. With a body of 10, total becomes 16, the header is copied into a 16-byte
			// array and reading resumes at offset 6.
			buffer = new byte[6];
			total = buffer.Length;
			done = 0;
			int bodyLength = 0;
			while (true)
			{
				int read = socket.Receive(buffer, done, total - done, SocketFlags.None);
				// A result of 0 means the peer closed the connection.
				if (read <= 0)
				{
					throw new Exception(StringTable.StringAt872() + read);
				}
				done += read;
				if (bodyLength == 0)
				{
					if (done < 6)
					{
						continue;
					}
					bodyLength = AttributeReader.ReadInt(buffer, 1);
					total = 6 + bodyLength;
					// Rejects a body length of zero or less, and any total that wraps to 6 or
					// below.
					if (buffer.Length >= total)
					{
						throw new Exception(StringTable.StringAt873() + bodyLength);
					}
					byte[] destinationArray = new byte[total];
					Array.Copy(buffer, 0, destinationArray, 0, buffer.Length);
					buffer = destinationArray;
				}
				if (done >= total)
				{
					break;
				}
			}
			IMessage response = null;
			try
			{
				response = new TransactionArgs();
				if (response is TransactionArgs)
				{
					((TransactionArgs)response).SetProtocol(protocol);
				}
				response.Decode(buffer);
				return response;
			}
			catch (ErrorInfo ex)
			{
				throw ex;
			}
		}
		/// <summary>
		/// Listeners are cleared first, so the disconnect that follows notifies no one.
		/// </summary>
		public override void Reset()
		{
			listeners.Clear();
			Disconnect();
		}
		internal void StartWorker()
		{
			new Thread(RunConnection).Start();
		}
		/// <summary>
		/// Drops queued and pending messages without calling their handlers, then closes the socket
		/// and tells listeners; a close error is ignored.
		/// </summary>
		internal void Disconnect()
		{
			if (socket == null)
			{
				return;
			}
			IMessage queued;
			while (outgoing.TryDequeue(out queued))
			{
			}
			pending.Clear();
			try
			{
				socket.Close();
			}
			catch (Exception)
			{
			}
			// Clearing socket ends the watchdog and receive loops, and ends SendLoop because
			// socket no longer equals its own connection.
			socket = null;
			connected = false;
			foreach (SocketClient.IConnectionListener listener in listeners.ToList())
			{
				try
				{
					listener.OnDisconnected(this);
				}
				catch (Exception)
				{
				}
			}
		}
		/// <summary>
		/// Same as Disconnect, but it also starts an asynchronous disconnect; an error from either
		/// call is ignored.
		/// </summary>
		internal void CloseSocket()
		{
			if (socket == null)
			{
				return;
			}
			IMessage queued;
			while (outgoing.TryDequeue(out queued))
			{
			}
			pending.Clear();
			try
			{
				socket.Close();
				socket.BeginDisconnect(true, OnDisconnectCompleted, socket);
			}
			catch (Exception)
			{
			}
			socket = null;
			connected = false;
			foreach (SocketClient.IConnectionListener listener in listeners.ToList())
			{
				try
				{
					listener.OnDisconnected(this);
				}
				catch (Exception)
				{
				}
			}
		}
		/// <summary>
		/// Reports one error to the handler of each queued and pending message. Queued messages are
		/// dequeued; pending entries are only read and stay until the socket is closed. An error
		/// that is already an ErrorInfo is reused for every message, and SetTransaction points it
		/// at the message being reported.
		/// </summary>
		private void NotifyFailure(Exception error)
		{
			lock (this)
			{
				IMessage message;
				IRequestHandler handler;
				ErrorInfo ex;
				while (outgoing.TryDequeue(out message))
				{
					handler = message.GetHandler();
					if (handler != null)
					{
						try
						{
							ex = null;
							if (error is ErrorInfo)
							{
								ex = (ErrorInfo)error;
							}
							else
							{
								ex = new ErrorInfo(error);
							}
							ex.SetTransaction(message);
							handler.onExceptionThrown(this, ex);
						}
						catch (Exception)
						{
						}
					}
				}
				IEnumerator<KeyValuePair<string, IMessage>> enumerator = pending.GetEnumerator();
				while (enumerator.MoveNext())
				{
					message = enumerator.Current.Value;
					if (message == null)
					{
						continue;
					}
					IRequestHandler pendingHandler = message.GetHandler();
					if (pendingHandler == null)
					{
						continue;
					}
					try
					{
						ErrorInfo ex2 = null;
						if (error is ErrorInfo)
						{
							ex2 = (ErrorInfo)error;
						}
						else
						{
							ex2 = new ErrorInfo(error);
						}
						ex2.SetTransaction(message);
						pendingHandler.onExceptionThrown(this, ex2);
					}
					catch (Exception)
					{
					}
				}
			}
		}
		private void RunConnection()
		{
			Console.WriteLine(StringTable.StringAt874());
			// The same lock NotifyFailure takes; C# locks are reentrant, so the failure path
			// inside this block can call it.
			lock (this)
			{
				if (socket != null)
				{
					if (socket.Connected)
					{
						return;
					}
					CloseSocket();
				}
				// Endpoints are tried in order. For "a:1|b:2", if a:1 fails, b:2 is tried; if b:2
				// fails too, handlers get the last error and the client disconnects.
				List<string> addresses = endpoints.Split('|').ToList();
				bool established = false;
				for (int i = 0; i < addresses.Count; i++)
				{
					string endpoint = addresses[i];
					try
					{
						socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
						socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontLinger, false);
						connectDone = new ManualResetEvent(initialState: false);
						string[] parts = endpoint.Split(':');
						if (parts.Length != 2)
						{
							throw new Exception(StringTable.StringAt875() + endpoint);
						}
						string host = parts[0];
						int port = 0;
						try
						{
							port = int.Parse(parts[1], CultureInfo.InvariantCulture);
						}
						catch (Exception)
						{
							throw new Exception(StringTable.StringAt876() + parts[1]);
						}
						socket.BeginConnect(host, port, OnConnectCompleted, socket);
						// OnConnectCompleted sets connected or connectError before signalling, so
						// both are already set when the wait returns.
						if (connectDone.WaitOne(connectTimeout, exitContext: false))
						{
							if (!connected)
							{
								throw connectError;
							}
						}
						else
						{
							throw new TimeoutException(StringTable.StringAt877());
						}
						// Listeners are called in three full passes over one snapshot:
						// Resubscribe, then OnSocketOpened, then OnStatus with the endpoint. An
						// exception in any of them counts as a failed attempt for this endpoint.
						List<SocketClient.IConnectionListener> snapshot = new List<SocketClient.IConnectionListener>();
						snapshot.AddRange(listeners);
						foreach (SocketClient.IConnectionListener item in snapshot)
						{
							item.Resubscribe(this);
						}
						foreach (SocketClient.IConnectionListener item2 in snapshot)
						{
							item2.OnSocketOpened(this, socket);
						}
						foreach (SocketClient.IConnectionListener item3 in snapshot)
						{
							item3.OnStatus(this, endpoint);
						}
						established = true;
						socket.NoDelay = true;
					}
					catch (Exception ex2)
					{
						if (i == addresses.Count - 1)
						{
							NotifyFailure(ex2);
							Disconnect();
							return;
						}
					}
					if (established)
					{
						break;
					}
				}
				// Both threads are background threads, so they do not keep the process alive; the
				// receive thread runs at higher priority.
				sendThread = new Thread(SendLoop);
				sendThread.IsBackground = true;
				sendThread.Priority = ThreadPriority.Normal;
				sendThread.Start();
				receiveThread = new Thread(ReceiveLoop);
				receiveThread.IsBackground = true;
				receiveThread.Priority = ThreadPriority.AboveNormal;
				receiveThread.Start();
			}
			// The watchdog runs outside the lock until socket is cleared.
			int idle = 0;
			while (socket != null)
			{
				Thread.Sleep(5000);
				// Idle time only counts while nothing is pending. When it reaches idleTimeout,
				// listeners get OnSocketClosed; a listener that throws causes the socket to be
				// closed here.
				if (pending.Count == 0)
				{
					idle += 5000;
					if (idle < idleTimeout)
					{
						continue;
					}
					foreach (SocketClient.IConnectionListener listener in listeners.ToList())
					{
						try
						{
							listener.OnSocketClosed(this, socket);
						}
						catch (Exception)
						{
							CloseSocket();
						}
					}
					idle = 0;
					continue;
				}
				idle = 0;
				bool expired = false;
				// A single timed-out pending request fails every queued and pending request with a
				// TimeoutException and closes the connection.
				pendingEnumerator = pending.GetEnumerator();
				while (pendingEnumerator.MoveNext())
				{
					pendingEntry = pendingEnumerator.Current;
					pendingMessage = pendingEntry.Value;
					if (pendingMessage != null && pendingMessage.IsTimedOut())
					{
						expired = true;
						break;
					}
				}
				if (expired)
				{
					NotifyFailure(new TimeoutException());
					CloseSocket();
				}
			}
			Thread.Sleep(4);
			Console.WriteLine(StringTable.StringAt878());
		}
		/// <summary>
		/// Callback for BeginConnect; the finally block releases RunConnection's wait whether
		/// EndConnect succeeded or not.
		/// </summary>
		private void OnConnectCompleted(IAsyncResult result)
		{
			try
			{
				connected = false;
				Socket target = result.AsyncState as Socket;
				if (target != null)
				{
					target.EndConnect(result);
					connected = true;
				}
			}
			catch (Exception ex)
			{
				connected = false;
				connectError = ex;
			}
			finally
			{
				connectDone.Set();
			}
		}
		/// <summary>
		/// Follows the connect callback's pattern for BeginDisconnect and signals the same event.
		/// </summary>
		private void OnDisconnectCompleted(IAsyncResult result)
		{
			try
			{
				connected = false;
				Socket target = result.AsyncState as Socket;
				if (target != null)
				{
					target.EndDisconnect(result);
					connected = false;
				}
			}
			catch (Exception ex)
			{
				connected = false;
				connectError = ex;
			}
			finally
			{
				connectDone.Set();
			}
		}
		/// <summary>
		/// Polls the queue every 2 ms; a send error reports to handlers, closes the socket and ends
		/// this loop.
		/// </summary>
		private void SendLoop()
		{
			Console.WriteLine(StringTable.StringAt879());
			// a loop sends on its own connection only: it ends once that one is closed, even if a new one is open by then
			Socket own = socket;
			while (socket != null && socket == own)
			{
				try
				{
					IMessage message = null;
					if (outgoing.TryDequeue(out message))
					{
						// The protocol is applied when the message is sent, not when it is posted,
						// so a SetProtocol call affects messages already in the queue.
						if (message is TransactionArgs)
						{
							((TransactionArgs)message).SetProtocol(protocol);
						}
						byte[] buffer = message.Encode();
						int total = buffer.Length;
						int done = 0;
						// kept before sending: on a near server the reply can arrive before the send returns
						string transactionId = message.GetTransactionId();
						if (transactionId != null)
						{
							pending[transactionId] = message;
						}
						while (true)
						{
							int sent = own.Send(buffer, done, total - done, SocketFlags.None);
							if (sent < 0)
							{
								throw new Exception(StringTable.StringAt871() + sent);
							}
							done += sent;
							if (done >= total)
							{
								break;
							}
						}
						message.MarkSent();
					}
				}
				catch (Exception ex)
				{
					NotifyFailure(ex);
					CloseSocket();
					return;
				}
				Thread.Sleep(2);
			}
			Console.WriteLine(StringTable.StringAt880());
		}
		/// <summary>
		/// memoryStream holds bytes not yet used. If it holds 20 bytes and the first header gives a
		/// body of 10, one 16-byte frame is processed; the remaining 4 bytes are fewer than 6, so
		/// they are carried into a new stream for the next read.
		/// </summary>
		private void ReceiveLoop()
		{
			Console.WriteLine(StringTable.StringAt881());
			int received = 0;
			byte[] buffer = new byte[65536];
			int offset = 0;
			int remaining = 0;
			MemoryStream memoryStream = new MemoryStream();
			while (socket != null)
			{
				try
				{
					received = socket.Receive(buffer, 0, 65536, SocketFlags.None);
					if (received <= 0)
					{
						throw new Exception(StringTable.StringAt872() + received);
					}
					memoryStream.Write(buffer, 0, received);
					remaining = (int)memoryStream.Length;
					offset = 0;
					byte[] data = memoryStream.ToArray();
					while (remaining > 0)
					{
						if (remaining < 6)
						{
							break;
						}
						int bodyLength = AttributeReader.ReadInt(data, offset + 1);
						// Rejects negative lengths and lengths where 6 + length would overflow
						// int.
						if (bodyLength < 0 || bodyLength > int.MaxValue - 6)
						{
							throw new Exception(StringTable.StringAt873() + bodyLength);
						}
						if (remaining < 6 + bodyLength)
						{
							break;
						}
						int frameLength = 6 + bodyLength;
						ErrorInfo error = null;
						try
						{
							responseMessage = new TransactionArgs();
							if (responseMessage is TransactionArgs)
							{
								((TransactionArgs)responseMessage).SetProtocol(protocol);
							}
							responseMessage.Decode(data, offset, frameLength);
							// Listeners see every decoded frame, including frames that match no
							// pending request; an exception from a listener is only logged.
							foreach (SocketClient.IConnectionListener item in listeners.ToList())
							{
								try
								{
									item.OnReceived(this, responseMessage);
								}
								catch (Exception ex2)
								{
									Console.WriteLine(StringTable.StringAt882() + ex2.Message);
								}
							}
						}
						catch (ErrorInfo ex3)
						{
							error = ex3;
						}
						if (responseMessage != null)
						{
							string transactionId = responseMessage.GetTransactionId();
							if (transactionId != null)
							{
								// No matching entry leaves requestMessage and handler null, so
								// nothing more happens. With a match, onEnded runs first unless
								// the reply is silent, then either onExceptionThrown or
								// onTransactionReceived with the request attached.
								pending.TryRemove(transactionId, out requestMessage);
								responseHandler = requestMessage?.GetHandler();
								if (responseHandler != null && !responseMessage.IsSilent())
								{
									try
									{
										responseHandler.onEnded(this);
									}
									catch (Exception ex4)
									{
										Console.WriteLine(StringTable.StringAt883() + ex4.Message);
									}
								}
								if (responseHandler != null)
								{
									if (error != null)
									{
										error.SetTransaction(requestMessage);
										responseHandler.onExceptionThrown(this, error);
									}
									else
									{
										responseMessage.SetRequest(requestMessage);
										responseHandler.onTransactionReceived(this, responseMessage);
									}
								}
								requestMessage = null;
								responseMessage = null;
								responseHandler = null;
							}
						}
						remaining -= frameLength;
						offset += frameLength;
						Thread.Sleep(2);
					}
					// After each read the stream is replaced, keeping only the unprocessed tail
					// from offset.
					memoryStream.Close();
					memoryStream.Dispose();
					if (remaining > 0)
					{
						memoryStream = new MemoryStream();
						memoryStream.Write(data, offset, remaining);
					}
					else
					{
						memoryStream = new MemoryStream();
					}
				}
				catch (Exception ex5)
				{
					Console.WriteLine(StringTable.StringAt884() + ex5.Message);
					NotifyFailure(ex5);
					CloseSocket();
					return;
				}
				Thread.Sleep(2);
			}
			Console.WriteLine(StringTable.StringAt885());
		}
		/// <summary>
		/// The identity set on every TransactionArgs before it is encoded or decoded.
		/// </summary>
		public ClientIdentity GetProtocol()
		{
			return protocol;
		}
		public void SetProtocol(ClientIdentity identity)
		{
			protocol = identity;
		}
		/// <summary>
		/// Defaults: 15000 ms connect timeout and 30000 ms idle timeout, with no address until the
		/// first Post.
		/// </summary>
		public SocketClient()
		{
			endpoints = null;
			socket = null;
			listeners = new List<SocketClient.IConnectionListener>();
			connectTimeout = 15000;
			connected = false;
			idleTimeout = 30000;
			outgoing = new ConcurrentQueue<IMessage>();
			pending = new ConcurrentDictionary<string, IMessage>();
		}
	}
}
