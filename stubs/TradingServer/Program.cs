// Stand-in for the trading server that the terminal's SocketClient talks to (the real server can't be had).
// It listens on 127.0.0.1 at the given port and speaks the client's frames: a 6-byte header (byte 0: 1 when the
// body is encrypted, bytes 1-4: body length as a big-endian int, byte 5: transaction id length), then the
// transaction id and the JSON message, AES-encrypted with the connection's session key when byte 0 is 1.
// Each request is kept in Requests and answered with its own JSON under its transaction id. A request of the
// key-exchange type (when the field names are given) is answered with a web key, its vector and a new session key for
// the connection.
// Usage: TradingServer <port> [head body type keyExchangeType keyField vectorField sessionKeyField]
// Each line typed on stdin is pushed as a JSON message to every connected client.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public class TradingServer
    {
        private readonly TcpListener listener;
        private readonly List<Connection> connections = new List<Connection>();
        private readonly string[] names;

        /// <summary>Every request read, in the order read.</summary>
        public readonly ConcurrentQueue<JObject> Requests = new ConcurrentQueue<JObject>();

        /// <summary>False: requests are read but left unanswered.</summary>
        public bool Answer = true;

        public TradingServer(int port, string[] names)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            this.names = names;
        }

        public static void Main(string[] args)
        {
            string[] names = args.Length >= 8 ? args.Skip(1).ToArray() : null;
            TradingServer server = new TradingServer(int.Parse(args[0]), names);
            server.Start();
            Console.WriteLine("listening on 127.0.0.1:" + args[0]);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                server.Push(JObject.Parse(line), false);
            }
            server.Stop();
        }

        public void Start()
        {
            listener.Start();
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
            DropClients();
        }

        public void DropClients()
        {
            lock (connections)
            {
                foreach (Connection c in connections)
                {
                    c.Socket.Close();
                }
                connections.Clear();
            }
        }

        /// <summary>Sends a message without transaction id to every client; split sends the frame in two writes.</summary>
        public void Push(JObject json, bool split)
        {
            lock (connections)
            {
                foreach (Connection c in connections)
                {
                    c.Send(null, json, false, split);
                }
            }
        }

        private void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    Connection c = new Connection(listener.AcceptTcpClient());
                    lock (connections)
                    {
                        connections.Add(c);
                    }
                    new Thread(() => Serve(c)) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
            }
        }

        private void Serve(Connection c)
        {
            try
            {
                while (true)
                {
                    byte[] header = c.Read(6);
                    int length = (header[1] << 24) | (header[2] << 16) | (header[3] << 8) | header[4];
                    byte[] body = c.Read(length);
                    string id = header[5] == 0 ? null : Encoding.ASCII.GetString(body, 0, header[5]);
                    bool encrypted = header[0] == 1;
                    byte[] payload = new byte[length - header[5]];
                    Array.Copy(body, header[5], payload, 0, payload.Length);
                    if (encrypted)
                    {
                        payload = Cipher(c.SessionKey, payload, false);
                    }
                    JObject json = JObject.Parse(Encoding.UTF8.GetString(payload));
                    Requests.Enqueue((JObject)json.DeepClone());
                    if (names != null && json[names[0]] is JObject head && names[3].Equals((string)head[names[2]]))
                    {
                        JObject reply = (JObject)json[names[1]];
                        reply[names[4]] = NewKey();
                        reply[names[5]] = NewKey();
                        string sessionKey = NewKey();
                        reply[names[6]] = sessionKey;
                        c.Send(id, json, false, false);
                        c.SessionKey = sessionKey;
                    }
                    else if (Answer)
                    {
                        c.Send(id, json, encrypted, false);
                    }
                }
            }
            catch (Exception)
            {
                lock (connections)
                {
                    connections.Remove(c);
                }
                c.Socket.Close();
            }
        }

        private static string NewKey()
        {
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>AES-128-CBC, PKCS7, zero vector, key from the first 16 UTF-8 bytes, as the client's AesCipher.</summary>
        public static byte[] Cipher(string key, byte[] input, bool encrypt)
        {
            using (RijndaelManaged aes = new RijndaelManaged())
            {
                byte[] realKey = new byte[16];
                Array.Copy(Encoding.UTF8.GetBytes(key), realKey, 16);
                aes.Key = realKey;
                aes.IV = new byte[16];
                ICryptoTransform transform = encrypt ? aes.CreateEncryptor() : aes.CreateDecryptor();
                return transform.TransformFinalBlock(input, 0, input.Length);
            }
        }

        private class Connection
        {
            public readonly Socket Socket;
            public string SessionKey;

            public Connection(TcpClient client)
            {
                Socket = client.Client;
                Socket.NoDelay = true;
            }

            public byte[] Read(int count)
            {
                byte[] buffer = new byte[count];
                int done = 0;
                while (done < count)
                {
                    int read = Socket.Receive(buffer, done, count - done, SocketFlags.None);
                    if (read <= 0)
                    {
                        throw new IOException("closed");
                    }
                    done += read;
                }
                return buffer;
            }

            public void Send(string id, JObject json, bool encrypt, bool split)
            {
                byte[] idBytes = id == null ? new byte[0] : Encoding.ASCII.GetBytes(id);
                byte[] payload = Encoding.UTF8.GetBytes(json.ToString(Formatting.None));
                if (encrypt)
                {
                    payload = Cipher(SessionKey, payload, true);
                }
                int length = idBytes.Length + payload.Length;
                byte[] frame = new byte[6 + length];
                frame[0] = (byte)(encrypt ? 1 : 0);
                frame[1] = (byte)(length >> 24);
                frame[2] = (byte)(length >> 16);
                frame[3] = (byte)(length >> 8);
                frame[4] = (byte)length;
                frame[5] = (byte)idBytes.Length;
                idBytes.CopyTo(frame, 6);
                payload.CopyTo(frame, 6 + idBytes.Length);
                lock (this)
                {
                    int first = split ? frame.Length / 2 : frame.Length;
                    Socket.Send(frame, 0, first, SocketFlags.None);
                    if (split)
                    {
                        Thread.Sleep(300);
                        Socket.Send(frame, first, frame.Length - first, SocketFlags.None);
                    }
                }
            }
        }
    }
}
