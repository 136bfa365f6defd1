/*
 * Holds shared static values: a string-table prefix and eight integer codes from 0 to 7, each
 * equal to its suffix. The fields are not readonly, so any code can reassign them.
 */
using System;

namespace App.Sockets
{
    class Constants
    {
        public static String Prefix = App.Strings.StringTable.StringAt852();
        public static int Code0 = 0;
        public static int Code1 = 1;
        public static int Code2 = 2;
        public static int Code3 = 3;
        public static int Code4 = 4;
        public static int Code5 = 5;
        public static int Code6 = 6;
        public static int Code7 = 7;

        public Constants()
        {

        }
    }
}
