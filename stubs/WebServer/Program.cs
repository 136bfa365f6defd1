// Stand-in for the web services the terminal's ApiClient, Wakaf, MPEJavaScript and SignaturePad call (the real ones
// can't be had). A small HTTP/1.1 server on 127.0.0.1 at the given port (on a TcpListener: Mono's HttpListener answers a
// POST without body with 411 before it can be seen). A request without body (the GET JSON calls post nothing) carries
// its parameter at the end of the address, AES-encrypted with the web key from the key exchange and base64/URL-escaped;
// it is answered with {"path", "param"} (the parameter decrypted), or with HTTP 400 and the reason as text when it
// can't be decrypted. A posted multipart form stores its file in the given folder and is acknowledged with
// "stored <name> <bytes>". Any other post is answered with {"path", "body"} (the posted text).
// Usage: WebServer <port> <web key> <folder>
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public class WebServer
    {
        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
        private readonly TcpListener listener;
        private readonly string key;
        private readonly string folder;

        public WebServer(int port, string key, string folder)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            this.key = key;
            this.folder = folder;
        }

        public static void Main(string[] args)
        {
            WebServer server = new WebServer(int.Parse(args[0]), args[1], args[2]);
            server.Start();
            Console.WriteLine("listening on http://127.0.0.1:" + args[0] + "/");
            Console.ReadLine();
            server.Stop();
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient client = listener.AcceptTcpClient();
                        new Thread(() => Serve(client)) { IsBackground = true }.Start();
                    }
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                string head = "";
                while (!head.EndsWith("\r\n\r\n"))
                {
                    int b = stream.ReadByte();
                    if (b < 0)
                    {
                        return;
                    }
                    head += (char)b;
                }
                string[] lines = head.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                string target = lines[0].Split(' ')[1];
                int length = 0;
                string contentType = "";
                foreach (string line in lines)
                {
                    string lower = line.ToLowerInvariant();
                    if (lower.StartsWith("content-length:"))
                    {
                        length = int.Parse(line.Substring(15).Trim());
                    }
                    else if (lower.StartsWith("content-type:"))
                    {
                        contentType = line.Substring(13).Trim();
                    }
                    else if (lower.StartsWith("expect: 100-continue"))
                    {
                        stream.Write(Latin1.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"), 0, 25);
                    }
                }
                byte[] body = new byte[length];
                for (int done = 0; done < length;)
                {
                    done += stream.Read(body, done, length - done);
                }
                int status = 200;
                string reply = Answer(target, contentType, body, ref status);
                byte[] bytes = Encoding.UTF8.GetBytes(reply);
                byte[] response = Latin1.GetBytes("HTTP/1.1 " + status + (status == 200 ? " OK" : " Bad Request")
                    + "\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n");
                stream.Write(response, 0, response.Length);
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        private string Answer(string target, string contentType, byte[] body, ref int status)
        {
            string path = target.Split('?')[0];
            if (contentType.StartsWith("multipart/form-data"))
            {
                return StoreFile(body, contentType.Substring(contentType.IndexOf("boundary=") + 9).Trim('"'));
            }
            if (body.Length > 0)
            {
                return new JObject { ["path"] = path, ["body"] = Encoding.UTF8.GetString(body) }.ToString();
            }
            string param = Uri.UnescapeDataString(target.Substring(target.LastIndexOfAny(new[] { '/', '?', '=' }) + 1));
            try
            {
                using (RijndaelManaged aes = new RijndaelManaged())
                {
                    byte[] realKey = new byte[16];
                    Array.Copy(Encoding.UTF8.GetBytes(key), realKey, 16);
                    aes.Key = realKey;
                    aes.IV = new byte[16];
                    byte[] input = Convert.FromBase64String(param);
                    param = Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(input, 0, input.Length));
                }
                return new JObject { ["path"] = path, ["param"] = param }.ToString();
            }
            catch (Exception e)
            {
                status = 400;
                return "bad parameter: " + e.Message;
            }
        }

        /// <summary>Saves the form's file part (the part that has a filename) and returns the acknowledgement.</summary>
        private string StoreFile(byte[] body, string boundary)
        {
            string text = Latin1.GetString(body);
            foreach (string part in text.Split(new[] { "--" + boundary }, StringSplitOptions.None))
            {
                int end = part.IndexOf("\r\n\r\n");
                int name = part.IndexOf("filename=");
                if (end < 0 || name < 0 || name > end)
                {
                    continue;
                }
                string fileName = part.Substring(name + 9, part.IndexOfAny(new[] { ';', '\r' }, name) - name - 9).Trim('"');
                byte[] content = Latin1.GetBytes(part.Substring(end + 4, part.Length - end - 6));
                File.WriteAllBytes(Path.Combine(folder, Path.GetFileName(fileName)), content);
                return "stored " + fileName + " " + content.Length;
            }
            return "no file";
        }
    }
}
