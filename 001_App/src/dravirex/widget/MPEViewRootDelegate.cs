using System.Drawing;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace dravirex.widget {
    /// <summary>
    /// Root-level services every view of a tree reaches through its rootViewDelegate: scripts,
    /// repaint and layout requests, z-order registration for hit testing, a Graphics to measure
    /// with, native controls laid over the root, and lookups by id.
    /// </summary>
    public interface MPEViewRootDelegate {
        void executeScript(string script);
        string ExecuteCommand(string command);
        void invalidate(Rectangle rect);
        void performLayout();
        void addToZOrder(MPEView view);
        Graphics getGraphics();
        void addOriginalView(Control control);
        void removeOriginalView(Control control);
        JObject getClientSize();
        MPEView findViewById(string id);
        void closeFloatingView();
        MPEViewRoot getViewRoot();
    }
}
