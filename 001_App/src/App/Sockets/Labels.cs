/*
 * Loads string-table entries into static fields when the class is first used, and exposes five of
 * them through getters plus the public Version field.
 */
using System;

namespace App.Sockets
{
    class Labels
    {
        static String header = App.Strings.StringTable.StringAt853();
        static String caption = App.Strings.StringTable.StringAt854();
        static String title = App.Strings.StringTable.StringAt855();
        static String altFooter = App.Strings.StringTable.StringAt856();
        /// <summary>
        /// footer and altFooter read the same entry, as do message and altMessage, so GetFooter and
        /// GetMessage return the same text those other fields hold.
        /// </summary>
        static String footer = App.Strings.StringTable.StringAt856();
        static String extra = App.Strings.StringTable.StringAt857();
        public static String Version = App.Strings.StringTable.StringAt858();
        static String altMessage = App.Strings.StringTable.StringAt859();
        static String message = App.Strings.StringTable.StringAt859();

        public static String GetTitle()
        {
            return title;
        }

        public static String GetCaption()
        {
            return caption;
        }

        public static String GetFooter()
        {
            return footer;
        }

        public static String GetHeader()
        {
            return header;
        }

        public static String GetMessage()
        {
            return message;
        }
    }
}
