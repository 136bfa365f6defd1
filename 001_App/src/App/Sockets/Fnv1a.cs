/*
 * Computes a 32-bit FNV-1a hash over a string's UTF-16 chars, with uint multiplication wrapping. A
 * null string gives 0, and an empty string gives the offset basis.
 */
using System.IO.Compression;
using System.Windows.Forms;

namespace App.Sockets
{
    sealed class Fnv1a
    {
        internal static uint ComputeHash(string str)
        {
            uint num = 0;

            if (str != null)
            {
                num = 2166136261U;
                for (int i = 0; i < str.Length; ++i)
                    num = ((uint)str[i] ^ num) * 16777619U;
            }

            return num;
        }
    }
}
