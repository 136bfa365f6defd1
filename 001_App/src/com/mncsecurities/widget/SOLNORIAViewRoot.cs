/*
 * The view root of a layout screen (Screens.LayoutScreenForm): the IDStockViewRoot that holds the
 * screen's layout, plus what the screen asks of it beyond the shared view root: the close prompt, the
 * result a child screen hands back, pushed messages for the layout's script, the quick-menu refresh
 * and the login information.
 */
using System;
using System.Collections.Generic;
using App.Controls2;
using idstockcore.widget;
using Newtonsoft.Json.Linq;

namespace MotionTrade.com.mncsecurities.widget
{
    public class SOLNORIAViewRoot : IDStockViewRoot
    {
        public interface OnSOLNORIAScreenDelegate
        {
            void setFontSize(SOLNORIAViewRoot b, float size);
        }

        public bool closeAlert = false;
        public string closeMessage;

        public void OnResult(JObject result)
        {
        }

        public void onTransactionReceived(ClientBase client, IMessage message)
        {
        }

        public void updateQuickMenu()
        {
        }

        public JObject getLoginInfo()
        {
            return null;
        }
    }
}
