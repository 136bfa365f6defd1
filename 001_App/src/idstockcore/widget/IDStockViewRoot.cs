using System.Collections.Generic;
using dravirex.widget;

namespace idstockcore.widget {
    /// <summary>
    /// A root view that keeps its running-trade views by id, so pushed trades can be routed to
    /// them.
    /// </summary>
    public class IDStockViewRoot : MPEViewRoot {
        protected Dictionary<string, IDStockRunningTrade> runnings = new Dictionary<string, IDStockRunningTrade>();

        public void addRunning(IDStockRunningTrade running) {
            lock (runnings) {
                runnings[running.get_id()] = running;
            }
        }

        public void removeRunning(string id) {
            lock (runnings) {
                runnings.Remove(id);
            }
        }

        public Dictionary<string, IDStockRunningTrade> getRunning() {
            return runnings;
        }
    }
}
