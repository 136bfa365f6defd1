/*
 * Holds the visual resources and small helpers that the controls use. PadRenderer keeps one object
 * for each of five view states. These are filled from a comma-separated resource string through
 * the given context, or from bitmaps or colours. GetFrame hands back the one that matches a
 * ViewStatus, and GetMinWidth/GetMinHeight report the smallest bitmap size among them. Vector4 is
 * a float rectangle. AesCipher keeps a key string and builds a fresh CBC cipher from it and a
 * static IV for every Encrypt or Decrypt call.
 */
using App.Strings;
using System;
using System.Text;

namespace App.Controls2
{
    /// <summary>
    /// 그래픽 리소스를 하나로 뭉친 객체입니다.
    /// </summary>
    public class PadRenderer
    {
        /// <summary>
        /// Slot meaning follows GetFrame: frame1 Normal, frame2 Hover, frame3 Pressed, frame4
        /// Disabled, frame5 Focused. A slot may hold a Bitmap, a Color, or whatever the context
        /// loaders return, so readers must type-test it.
        /// </summary>
        protected object frame1;
        protected object frame2;
        protected object frame3;
        protected object frame4;
        protected object frame5;

        /// <summary>
        /// 지정된 리소스 스트링으로부터 생성
        /// </summary>
        /// <param name="context">리소스를 읽어올 context</param>
        /// <param name="charStream">리소스 스트링</param>
        public PadRenderer(AppContext context, string charStream)
        {
            // LoadFrames throws ArgumentException unless the string splits into exactly one or
            // five parts.
            LoadFrames(context, charStream);
        }

        /// <summary>
        /// 지정된 리소스 스트링으로부터 생성
        /// </summary>
        /// <param name="context">리소스를 읽어올 context</param>
        /// <param name="charStream">리소스 스트링</param>
        /// <param name="width">리소스의 너비</param>
        /// <param name="height">리소스의 높이</param>
        public PadRenderer(AppContext context, string charStream, int width, int height)
        {
            // One call result is stored in all five slots, so every state renders the same object.
            frame1 = frame2 = frame3 = frame4 = frame5 = context.__nabfbd10daf8965c8860b3582(charStream, width, height);
        }

        /// <summary>
        /// 지정된 리소스 스트링으로부터 생성
        /// </summary>
        /// <param name="context">리소스를 읽어올 context</param>
        /// <param name="charStream">리소스 스트링</param>
        public void LoadFrames(AppContext context, string charStream)
        {
            // The part count picks the layout. One part is shared by all states, five parts give
            // one per state, and any other count throws. For example, "a,b" gives 2 parts and
            // throws.
            string[] textArray1 = charStream.Split(new char[] { ',' });

            switch (textArray1.Length)
            {
                case 1:
                    string element2 = textArray1[0].Trim();
                    // An element with the GetString60() prefix is first rewritten by the
                    // one-argument __nabfbd10daf8965c8860b3582. The prefix tests below then run on
                    // the rewritten string, not on the original one.
                    if (element2.StartsWith(StringTable.GetString60()))
                    {
                        element2 = context.__nabfbd10daf8965c8860b3582(element2);
                    }
                    // The tests run in order: GetString61/62 prefixes go to
                    // __n21c067dc6baf8054608a6d16, then GetString63 goes to
                    // __n5b09f1760f9afd982528ff0e. Anything else falls through to
                    // __n52971bcba71a75792dbd36ac.
                    if (element2.StartsWith(StringTable.GetString61()) || element2.StartsWith(StringTable.GetString62()))
                    {
                        frame1 = frame2 = frame3 = frame4 = frame5 = context.__n21c067dc6baf8054608a6d16(element2);
                    }
                    else if (element2.StartsWith(StringTable.GetString63()))
                    {
                        frame5 = frame1 = frame3 = frame2 = frame4 = (object)context.__n5b09f1760f9afd982528ff0e(element2);
                    }
                    else
                    {
                        string element1 = element2;
                        frame1 = frame2 = frame3 = frame4 = frame5 = context.__n52971bcba71a75792dbd36ac(element1);
                    }
                    break;

                case 5:
                    // Part i fills frame i+1. The parts are therefore read as default, hover,
                    // clicked, disabled, focused, and the third part is what GetFrame returns for
                    // Pressed. Trimming each part lets "a, b, c, d, e" work with spaces.
                    for (int i = 0; i < 5; i++)
                    {
                        string element = textArray1[i].Trim();
                        if (element.StartsWith(StringTable.GetString60()))
                        {
                            element = context.__nabfbd10daf8965c8860b3582(element);
                        }
                        object data = null;
                        if (element.StartsWith(StringTable.GetString61()) || element.StartsWith(StringTable.GetString62()))
                        {
                            data = context.__n21c067dc6baf8054608a6d16(element);
                        }
                        else if (element.StartsWith(StringTable.GetString63()))
                        {
                            data = context.__n5b09f1760f9afd982528ff0e(element);
                        }
                        else
                        {
                            data = context.__n52971bcba71a75792dbd36ac(element);
                        }
                        switch (i)
                        {

                            case 0:
                                frame1 = data; break;

                            case 1:
                                frame2 = data; break;

                            case 2:
                                frame3 = data; break;

                            case 3:
                                frame4 = data; break;

                            case 4:
                                frame5 = data; break;
                        }
                    }
                    break;

                default:
                    // The message carries the whole input string, which helps spot a wrong
                    // separator count.
                    throw new ArgumentException(StringTable.GetString64() + charStream);
            }
        }

        /// <summary>
        /// 지정된 그림으로 생성
        /// </summary>
        /// <param name="bitmap">그림</param>
        public PadRenderer(System.Drawing.Bitmap bitmap)
        {
            // All five slots point to the same Bitmap instance, so disposing it affects every
            // state.
            frame1 = frame2 = frame3 = frame4 = frame5 = bitmap;
        }

        /// <summary>
        /// 지정된 그림으로 생성
        /// </summary>
        /// <param name="defaultBmp">기본 비트맵</param>
        /// <param name="hoverBmp">mouse hover시 비트맵</param>
        /// <param name="clickedBmp">mouse onclick시 비트맵</param>
        /// <param name="disabledBmp">disabled시 비트맵</param>
        /// <param name="focusedBmp">keyboard focused 된 비트맵</param>
        public PadRenderer(System.Drawing.Bitmap defaultBmp, System.Drawing.Bitmap hoverBmp, System.Drawing.Bitmap clickedBmp, System.Drawing.Bitmap disabledBmp, System.Drawing.Bitmap focusedBmp)
        {
            frame1 = defaultBmp;
            frame2 = hoverBmp;
            frame3 = clickedBmp;
            frame4 = disabledBmp;
            frame5 = focusedBmp;
        }

        /// <summary>
        /// 지정된 색상으로 생성
        /// </summary>
        /// <param name="color">색상</param>
        public PadRenderer(System.Drawing.Color color)
        {
            // The colour is boxed as object. GetMinWidth and GetMinHeight skip it because it is
            // not a Bitmap.
            frame1 = frame2 = frame3 = frame4 = frame5 = color;
        }

        /// <summary>
        /// 지정된 색상으로 생성
        /// </summary>
        /// <param name="defaultColor">기본 색상</param>
        /// <param name="hoverColor">mouse hover시 색상</param>
        /// <param name="clickedColor">mouse onclick시 색상</param>
        /// <param name="disabledColor">disabled시 색상</param>
        /// <param name="focusedColor">keyboard focused 된 색상</param>
        public PadRenderer(System.Drawing.Color defaultColor, System.Drawing.Color hoverColor, System.Drawing.Color clickedColor, System.Drawing.Color disabledColor, System.Drawing.Color focusedColor)
        {
            frame1 = defaultColor;
            frame2 = hoverColor;
            frame3 = clickedColor;
            frame4 = disabledColor;
            frame5 = focusedColor;
        }

        /// <summary>
        /// 이 리소스의 너비를 리턴합니다
        /// </summary>
        /// <returns></returns>
        public int GetMinWidth()
        {
            // Only slots holding a Bitmap take part; colours and nulls are ignored. The width
            // starts at int.MaxValue and each smaller bitmap width replaces it, so bitmaps 40 and
            // 32 wide beside a Color give 32.
            int width = int.MaxValue;
            bool nullFlag = false;

            if (frame1 is System.Drawing.Bitmap)
            {
                int defaultWidth = ((System.Drawing.Bitmap)frame1).Size.Width;
                if (width > defaultWidth)
                {
                    width = defaultWidth;
                    nullFlag = true;
                }
            }
            if (frame2 is System.Drawing.Bitmap)
            {
                int hoverWidth = ((System.Drawing.Bitmap)frame2).Size.Width;
                if (width > hoverWidth)
                {
                    width = hoverWidth;
                    nullFlag = true;
                }
            }
            if (frame3 is System.Drawing.Bitmap)
            {
                int clickedWidth = ((System.Drawing.Bitmap)frame3).Size.Width;
                if (width > clickedWidth)
                {
                    width = clickedWidth;
                    nullFlag = true;
                }
            }
            if (frame4 is System.Drawing.Bitmap)
            {
                int disabledWidth = ((System.Drawing.Bitmap)frame4).Size.Width;
                if (width > disabledWidth)
                {
                    width = disabledWidth;
                    nullFlag = true;
                }
            }
            if (frame5 is System.Drawing.Bitmap)
            {
                int focusedWidth = ((System.Drawing.Bitmap)frame5).Size.Width;
                if (width > focusedWidth)
                {
                    width = focusedWidth;
                    nullFlag = true;
                }
            }

            // With no bitmap in any slot the method returns 0 instead of leaking the int.MaxValue
            // start value.
            if (!nullFlag)
            {
                return 0;
            }

            return width;
        }

        /// <summary>
        /// 이 리소스의 높이를 리턴합니다
        /// </summary>
        /// <returns></returns>
        public int GetMinHeight()
        {
            // Same scan as GetMinWidth, using Size.Height. For example, bitmap heights 20, 18 and
            // 24 give 18, and only colours give 0.
            int height = int.MaxValue;
            bool nullFlag = false;

            if (frame1 is System.Drawing.Bitmap)
            {
                int defaultHeight = ((System.Drawing.Bitmap)frame1).Size.Height;
                if (height > defaultHeight)
                {
                    height = defaultHeight;
                    nullFlag = true;
                }
            }
            if (frame2 is System.Drawing.Bitmap)
            {
                int hoverHeight = ((System.Drawing.Bitmap)frame2).Size.Height;
                if (height > hoverHeight)
                {
                    height = hoverHeight;
                    nullFlag = true;
                }
            }
            if (frame3 is System.Drawing.Bitmap)
            {
                int clickedHeight = ((System.Drawing.Bitmap)frame3).Size.Height;
                if (height > clickedHeight)
                {
                    height = clickedHeight;
                    nullFlag = true;
                }
            }
            if (frame4 is System.Drawing.Bitmap)
            {
                int disabledHeight = ((System.Drawing.Bitmap)frame4).Size.Height;
                if (height > disabledHeight)
                {
                    height = disabledHeight;
                    nullFlag = true;
                }
            }
            if (frame5 is System.Drawing.Bitmap)
            {
                int focusedHeight = ((System.Drawing.Bitmap)frame5).Size.Height;
                if (height > focusedHeight)
                {
                    height = focusedHeight;
                    nullFlag = true;
                }
            }

            if (!nullFlag)
            {
                return 0;
            }

            return height;
        }

        /// <summary>
        /// 이 리소스의 이미지를 리턴합니다
        /// </summary>
        /// <param name="status">리소스의 상태</param>
        /// <returns></returns>
        public object GetFrame(ViewStatus status)
        {
            // Pressed maps to frame3 and Disabled to frame4, so the slot order differs from the
            // case order here. A status not listed returns null.
            switch (status) {
                case ViewStatus.Normal:
                    return frame1;
                case ViewStatus.Hover:
                    return frame2;
                case ViewStatus.Disabled:
                    return frame4;
                case ViewStatus.Pressed:
                    return frame3;
                case ViewStatus.Focused:
                    return frame5;
                default:
                    return null;
            }
        }
    }

    /// <summary>
    /// float형 rectangle 구조체
    /// </summary>
    public class Vector4
    {
        /// <summary>
        /// The constructors store X and Y as the position, Z as the width and W as the height.
        /// </summary>
        public float X, Y, Z, W;

        /// <summary>
        /// 빈 rectangle을 생성
        /// </summary>
        public Vector4()
        {
            X = 0;
            Y = 0;
            Z = 0;
            W = 0;
        }

        /// <summary>
        /// 지정된 rectangle을 생성
        /// </summary>
        /// <param name="x">x좌표</param>
        /// <param name="y">y좌표</param>
        /// <param name="width">너비</param>
        /// <param name="height">높이</param>
        public Vector4(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Z = width;
            W = height;
        }

        /// <summary>
        /// 지정된 rectangle로부터 복사하여 생성
        /// </summary>
        /// <param name="floatRt">rect</param>
        public Vector4(Vector4 floatRt)
        {
            // The fields are copied, so later changes to floatRt do not affect this instance. A
            // null argument throws NullReferenceException.
            X = floatRt.X;
            Y = floatRt.Y;
            Z = floatRt.Z;
            W = floatRt.W;
        }

        /// <summary>
        /// String으로 변환
        /// </summary>
        /// <returns>문자열</returns>
        public override string ToString()
        {
            // The four numbers are joined with the GetString65() separator. Float-to-string
            // conversion in concatenation uses the current culture, so the decimal mark can vary
            // between machines.
            return X + StringTable.GetString65() + Y + StringTable.GetString65() + Z + StringTable.GetString65() + W;
        }
    }

    /// <summary>
    /// AES 암호화기
    /// </summary>
    public class AesCipher
    {
        /// <summary>
        /// Only the first 16 UTF-8 bytes of this string reach the cipher key. Two keys that differ
        /// only after that point encrypt identically.
        /// </summary>
        private string key;

        /// <summary>
        /// 키 스트림으로부터 암호화 개체 각컴포넌트 생성
        /// </summary>
        /// <param name="keystream">키 스트림</param>
        public AesCipher(string keystream)
        {
            // The string is stored unchanged. A 20-character ASCII key is cut to its first 16
            // characters in CreateCipher.
            key = keystream;
        }

        /// <summary>
        /// 랜덤으로부터 암호화 개체 각컴포넌트 생성
        /// </summary>
        public AesCipher()
        {
            // Eight random bytes are drawn, and the key is built from GetString3(), then
            // GetString66() in position 0. Bytes 1 to 7 follow, each formatted with GetString67(),
            // so byte 0's value does not appear in the key.
            var b = new byte[8];

            using (var r = new System.Security.Cryptography.RNGCryptoServiceProvider())
            {
                r.GetBytes(b);
            }

            key = StringTable.GetString3();
            for (int i = 0; i < b.Length; i++)
            {
                if (i == 0)
                {
                    key += StringTable.GetString66();
                }
                else
                {
                    key += String.Format(StringTable.GetString67(), (b[i] & 0xff));
                }
            }
        }

        /// <summary>
        /// 키 스트림을 리턴
        /// </summary>
        /// <returns></returns>
        public string GetKey()
        {
            return key;
        }

        /// <summary>
        /// AES-128 in CBC mode with PKCS7 padding, keyed with the first 16 UTF-8 bytes of the key
        /// (zero-padded when shorter) and the first 16 bytes of the IV.
        /// </summary>
        private System.Security.Cryptography.RijndaelManaged CreateCipher()
        {
            var aes = new System.Security.Cryptography.RijndaelManaged();
            aes.BlockSize = 128;
            aes.KeySize = 128;
            aes.Mode = System.Security.Cryptography.CipherMode.CBC;
            aes.Padding = System.Security.Cryptography.PaddingMode.PKCS7;

            // Array.Copy copies at most 16 bytes, so a longer UTF-8 key is truncated to fit the
            // 128-bit key size set above.
            byte[] shaKey = System.Text.Encoding.UTF8.GetBytes(key);
            byte[] realKey = new byte[16];
            Array.Copy(shaKey, realKey, Math.Min(shaKey.Length, 16));

            byte[] realIv = new byte[16];
            // The IV comes from the static iv field, which every instance shares. Encrypt and
            // Decrypt round-trip only when both sides use the same key string.
            Array.Copy(iv, realIv, 16);
            aes.Key = realKey;
            aes.IV = realIv;
            return aes;
        }

        /// <summary>
        /// 암호화 실시
        /// </summary>
        /// <param name="input">byte input</param>
        /// <returns>암호화 결과</returns>
        public byte[] Encrypt(byte[] input)
        {
            // Each call builds and disposes its own cipher and transform, and TransformFinalBlock
            // handles the whole input at once. PKCS7 padding rounds the output up to the next
            // multiple of 16: 20 bytes give 32, and 16 bytes also give 32.
            using (var aes = CreateCipher())
            using (var transform = aes.CreateEncryptor())
            {
                return transform.TransformFinalBlock(input, 0, input.Length);
            }
        }

        /// <summary>
        /// 복호화 실시
        /// </summary>
        /// <param name="input">byte input</param>
        /// <returns>복호화 결과</returns>
        public byte[] Decrypt(byte[] input)
        {
            // The input must be a whole number of 16-byte blocks with valid PKCS7 padding under
            // the same key, or the library throws CryptographicException. The padding is removed,
            // so 32 bytes from a 20-byte plaintext return 20.
            using (var aes = CreateCipher())
            using (var transform = aes.CreateDecryptor())
            {
                return transform.TransformFinalBlock(input, 0, input.Length);
            }
        }

        /// <summary>
        /// This field is static, so it is set up once and shared by every AesCipher; CreateCipher
        /// copies all 16 of its bytes.
        /// </summary>
        private static byte[] iv = new byte[16];
    }

}
