namespace App.Controls2
{
    /// <summary>
    /// 키 교환: 클라이언트 키를 서버에 보내고, 서버가 준 세션 키로 메시지를 암호화합니다.
    /// </summary>
    public class ClientIdentity
    {
        private AesCipher cipher = new AesCipher();

        public string GetKey()
        {
            return cipher.GetKey();
        }

        public void SetKey(string key)
        {
            cipher = new AesCipher(key);
        }

        public byte[] Encrypt(byte[] input)
        {
            return cipher.Encrypt(input);
        }

        public byte[] Decrypt(byte[] input)
        {
            return cipher.Decrypt(input);
        }
    }

    /// <summary>
    /// 키 교환에서 받은 웹 파라미터 키
    /// </summary>
    public static class PayloadEncoder
    {
        public static string Key;

        public static string Vector;

        public static byte[] Encrypt(byte[] input)
        {
            return new AesCipher(Key).Encrypt(input);
        }
    }
}
