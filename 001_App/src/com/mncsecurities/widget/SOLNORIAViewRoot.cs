/*
 * The view root of a layout screen (Screens.LayoutScreenForm): an IDStockViewRoot that also gives the
 * screen the close prompt its layout asks for (mpe:closeAlert, mpe:closeMessage on the layout's root
 * element) and hands the layout's script what reaches the screen: the result a child screen returns
 * and the quick-menu refresh (transactions, through MPEViewRoot.onTransactionReceived). Each goes to
 * the script function of the member's name; a layout whose script lacks the function ignores it.
 */
using App.Controls2;
using App.Strings;
using idstockcore.widget;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Screens;

namespace MotionTrade.com.mncsecurities.widget
{
    public class SOLNORIAViewRoot : IDStockViewRoot
    {
        public interface OnSOLNORIAScreenDelegate
        {
            void setFontSize(SOLNORIAViewRoot b, float size);
        }

        /// <summary>
        /// Whether closing the screen asks first (mpe:closeAlert="true").
        /// </summary>
        public bool closeAlert
        {
            get { return "true".Equals(GetRootAttribute("closeAlert")); }
        }

        /// <summary>
        /// The question asked before closing (mpe:closeMessage).
        /// </summary>
        public string closeMessage
        {
            get { return GetRootAttribute("closeMessage"); }
        }

        private string GetRootAttribute(string name)
        {
            return layoutDocument != null ? AttributeReader.GetAttribute(layoutDocument.DocumentElement.Attributes, "mpe", name) : null;
        }

        public void OnResult(JObject result)
        {
            executeScript("OnResult(" + JsonConvert.SerializeObject(result) + ")");
        }

        public void updateQuickMenu()
        {
            executeScript("updateQuickMenu()");
        }

        /// <summary>
        /// The account the session logs in with, under the keys of the login request.
        /// </summary>
        public JObject getLoginInfo()
        {
            TerminalSession session = (TerminalSession)getMPEContext();
            JObject info = new JObject();
            info[StringTable.GetString351()] = session.GetAccountCode();
            info[StringTable.StringAt590()] = session.GetAccountLabel();
            return info;
        }
    }
}
