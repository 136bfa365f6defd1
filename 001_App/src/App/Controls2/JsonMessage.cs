using System;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace App.Controls2
{
    /// <summary>
    /// JSON { head, body } 프로토콜.
    /// 프레임: 6 바이트 헤더 (0: 암호화 여부, 1-4: 본문 길이 big-endian int, 5: 트랜잭션 아이디 길이),
    /// 본문: 트랜잭션 아이디 (ASCII) + JSON (UTF-8, 암호화 시 세션 키로 AES)
    /// </summary>
    public class JsonMessage : IMessage
    {
        protected JObject json = new JObject();

        protected bool encrypted;

        protected ClientIdentity protocol;

        public JObject GetJson()
        {
            return json;
        }

        public void SetJson(JObject json)
        {
            this.json = json;
        }

        public void SetEncrypted(bool encrypted)
        {
            this.encrypted = encrypted;
        }

        public void SetProtocol(ClientIdentity protocol)
        {
            this.protocol = protocol;
        }

        public override byte[] Encode()
        {
            byte[] idBytes = id == null ? new byte[0] : Encoding.ASCII.GetBytes(id);
            byte[] payload = Encoding.UTF8.GetBytes(json.ToString(Formatting.None));
            bool secure = encrypted && protocol != null;
            if (secure)
            {
                payload = protocol.Encrypt(payload);
            }
            int length = idBytes.Length + payload.Length;
            byte[] frame = new byte[6 + length];
            frame[0] = (byte)(secure ? 1 : 0);
            frame[1] = (byte)(length >> 24);
            frame[2] = (byte)(length >> 16);
            frame[3] = (byte)(length >> 8);
            frame[4] = (byte)length;
            frame[5] = (byte)idBytes.Length;
            Array.Copy(idBytes, 0, frame, 6, idBytes.Length);
            Array.Copy(payload, 0, frame, 6 + idBytes.Length, payload.Length);
            return frame;
        }

        public override void Decode(byte[] bytes)
        {
            Decode(bytes, 0, bytes.Length);
        }

        public override void Decode(byte[] bytes, int offset, int count)
        {
            int idLength = bytes[offset + 5];
            id = idLength == 0 ? null : Encoding.ASCII.GetString(bytes, offset + 6, idLength);
            encrypted = (bytes[offset] & 1) != 0;
            byte[] payload = new byte[count - 6 - idLength];
            Array.Copy(bytes, offset + 6 + idLength, payload, 0, payload.Length);
            try
            {
                if (encrypted)
                {
                    payload = protocol.Decrypt(payload);
                }
                json = JObject.Parse(Encoding.UTF8.GetString(payload));
            }
            catch (Exception e)
            {
                throw new ErrorInfo(e);
            }
        }
    }

    /// <summary>
    /// JsonMessage의 다른 이름
    /// </summary>
    public class TransactionArgs : JsonMessage
    {
    }
}
