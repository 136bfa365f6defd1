using System;
using Newtonsoft.Json.Linq;
using App.Sockets;

namespace MotionTrade.com.dravano.api
{
    /// <summary>
    /// Wakaf web calls: each posts its request to the wakaf service (Labels title address) and returns the JSON reply.
    /// </summary>
    public class Wakaf
    {
        public JObject getHistory(JObject request)
        {
            return Send(nameof(getHistory), request.ToString());
        }

        public JObject getHistoryWakafNabung(JObject request)
        {
            return Send(nameof(getHistoryWakafNabung), request.ToString());
        }

        public JObject cancel(JObject request)
        {
            return Send(nameof(cancel), request.ToString());
        }

        public JObject cancelWakafNabung(JObject request)
        {
            return Send(nameof(cancelWakafNabung), request.ToString());
        }

        public JObject submit(string json)
        {
            return Send(nameof(submit), json);
        }

        private JObject Send(string path, string body)
        {
            string reply = new ApiClient().SendPost(Labels.GetTitle(), path, body, false);
            return reply == null ? null : JObject.Parse(reply);
        }
    }

    public class WakafRequest
    {
        public string accountId;
        public DateTime dateFrom;
        public DateTime dateTo;
        public int regId;
    }
}
