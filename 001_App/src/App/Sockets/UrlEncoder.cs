using System;
using System.Text;
using App.Controls2;

namespace App.Sockets
{
    /// <summary>
    /// 웹 파라미터를 PayloadEncoder 키로 암호화해 URL에 넣을 수 있게 만듭니다.
    /// </summary>
    public static class UrlEncoder
    {
        public static string encrypt(string text)
        {
            return Uri.EscapeDataString(Convert.ToBase64String(PayloadEncoder.Encrypt(Encoding.UTF8.GetBytes(text))));
        }
    }
}
