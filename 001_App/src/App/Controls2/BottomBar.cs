/*
 * Shows one status bar row of labels fed by the owner through UpdateQuote, ShowTrade, ShowTime,
 * the Show*Delta methods and SetMessage. Colours for values come from the bound session via
 * GetStatusColor, so BindSource must be called before any update that takes a status. Hit tests on
 * the bar's own surface are reported as transparent. Clicking the message label reports the stored
 * session number to ActionDelegate.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using System.Drawing;
using App.Sockets;
using App.Strings;
using Screens;

namespace App.Controls2
{
    public partial class BottomBar : UserControl
    {
        /// <summary>
        /// Answering WM_NCHITTEST with HTTRANSPARENT sends mouse input on the bar's own surface to
        /// the window beneath. Child labels still get their own messages.
        /// </summary>
        private const int WM_NCHITTEST = 0x84;
        private const int HTTRANSPARENT = -1;

        private IQuoteActionListener _row;
        private TerminalSession _data;
        private ClickThroughLabel lNum;
        private ClickThroughLabel lResult;
        private System.Windows.Forms.PictureBox pbLine;
        private ClickThroughLabel lBalance;
        private ClickThroughLabel lComm;
        private ClickThroughLabel lTime;
        private ClickThroughLabel lStart;
        private ClickThroughLabel panel1;
        private ClickThroughLabel lAIC;
        private ClickThroughLabel lSymbol;
        private ClickThroughLabel lTag;
        private System.Windows.Forms.Label lPanel;
        /// <summary>
        /// A value of 0 means no message session has been set, and panel_Click ignores clicks then.
        /// </summary>
        private long _session = 0;
        private System.ComponentModel.IContainer components = null;

        public BottomBar()
        {
            InitializeComponent();
        }

        #region UI Updates

        public interface IQuoteActionListener
        {
            void ActionRequested(BottomBar obj, string query);
        }

        public IQuoteActionListener ActionDelegate
        {
            get
            {
                return _row;
            }
            set
            {
                _row = value;
            }
        }

        /// <summary>
        /// GetStatusColor reads _data, so this must run before UpdateQuote or ShowTrade.
        /// </summary>
        public void BindSource(TerminalSession data)
        {
            _data = data;
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_NCHITTEST)
            {
                m.Result = (IntPtr)HTTRANSPARENT;
            }
            else
            {
                base.WndProc(ref m);
            }
        }

        /// <summary>
        /// All three labels get the same colour for the status. Values use invariant culture with
        /// two decimals, so 3.456 shows as "3.46". The profit-or-loss and commission figures are
        /// shown as absolute values, so a sign can be read only from the status prefix.
        /// </summary>
        public void UpdateQuote(float result, int status, float pl, float comm)
        {
            lResult.Text = result.ToString("F2", CultureInfo.InvariantCulture);
            lResult.ForeColor = GetStatusColor(status);

            // For example, status 1 and pl = -12.5 give "W " followed by the table string and
            // "12.50".
            lBalance.Text = GetText(status) + StringTable.GetString186() + Math.Abs(pl).ToString("F2", CultureInfo.InvariantCulture);
            lBalance.ForeColor = GetStatusColor(status); ;

            lComm.Text = "C: " + Math.Abs(comm).ToString("F2", CultureInfo.InvariantCulture) + " pts.";
            lComm.ForeColor = GetStatusColor(status);
        }
        /// <summary>
        /// The three Show*Delta methods share lStart and panel1, so the last one called decides
        /// what is shown. The sign picks green, red or grey before scaling. Division by 1,000,000
        /// truncates toward zero: -12,345,678 becomes -12, then 12, shown as "00012 K". Any value
        /// from -999,999 to 999,999 shows "00000 K" but is still coloured by its sign.
        /// </summary>
        public void ShowVolumeDelta(long margin)
        {
            lStart.Text = "Margin";

            if (margin > 0)
            {
                panel1.BackColor = Color.FromArgb(56, 184, 12);
                lStart.BackColor = Color.FromArgb(19, 160, 8);
            }
            else if (margin < 0)
            {
                panel1.BackColor = Color.FromArgb(217, 69, 69);
                lStart.BackColor = Color.FromArgb(197, 49, 49);
            }
            else
            {
                panel1.BackColor = Color.FromArgb(121, 125, 132);
                lStart.BackColor = Color.FromArgb(101, 105, 112);
            }

            margin = Math.Abs(margin / 1000000);
            panel1.Text = margin.ToString("D5", CultureInfo.InvariantCulture) + " K";
        }
        /// <summary>
        /// This follows the same sign colouring and scaling as ShowVolumeDelta, under the caption
        /// "Close".
        /// </summary>
        public void ShowNetDelta(long close)
        {
            lStart.Text = "Close";

            if (close > 0)
            {
                panel1.BackColor = Color.FromArgb(56, 184, 12);
                lStart.BackColor = Color.FromArgb(19, 160, 8);
            }
            else if (close < 0)
            {
                panel1.BackColor = Color.FromArgb(217, 69, 69);
                lStart.BackColor = Color.FromArgb(197, 49, 49);
            }
            else
            {
                panel1.BackColor = Color.FromArgb(121, 125, 132);
                lStart.BackColor = Color.FromArgb(101, 105, 112);
            }

            close = Math.Abs(close / 1000000);
            panel1.Text = close.ToString("D5", CultureInfo.InvariantCulture) + " K";
        }
        /// <summary>
        /// This follows the same sign colouring and scaling as ShowVolumeDelta, under the caption
        /// "Start".
        /// </summary>
        public void ShowFlowDelta(long start)
        {
            lStart.Text = "Start";

            if (start > 0)
            {
                panel1.BackColor = Color.FromArgb(56, 184, 12);
                lStart.BackColor = Color.FromArgb(19, 160, 8);
            }
            else if (start < 0)
            {
                panel1.BackColor = Color.FromArgb(217, 69, 69);
                lStart.BackColor = Color.FromArgb(197, 49, 49);
            }
            else
            {
                panel1.BackColor = Color.FromArgb(121, 125, 132);
                lStart.BackColor = Color.FromArgb(101, 105, 112);
            }

            start = Math.Abs(start / 1000000);
            panel1.Text = start.ToString("D5", CultureInfo.InvariantCulture) + " K";
        }
        /// <summary>
        /// lAIC gets the symbol and lSymbol gets the formatted open value, coloured by status.
        /// </summary>
        public void ShowTrade(string symbol, float open, int status)
        {
            lAIC.Text = symbol;
            lSymbol.Text = open.ToString("F2", CultureInfo.InvariantCulture);
            lSymbol.ForeColor =GetStatusColor(status);
        }
        public void ShowTime(long stamp)
        {
            // stamp is taken as milliseconds before now; for example, 60000 gives one minute ago.
            // A fixed 7 hours is then added to UTC. The escaped colons stay literal instead of
            // becoming the culture's time separator.
            DateTime date = DateTime.UtcNow.AddMilliseconds(-stamp).AddHours(7);
            lTime.Text = date.ToString(@"MM/dd HH\:mm\:ss");
        }

        /// <summary>
        /// The stored session is what panel_Click later sends, so a click acts on the most recent
        /// message.
        /// </summary>
        public void SetMessage(string bet, long session)
        {
            lPanel.Text = bet + " Age";
            _session = session;
        }
        /// <summary>
        /// hColor goes to the bar, the time label and the message. tColor goes to the value cells,
        /// and lColor goes to the caption cells.
        /// </summary>
        public void ApplyTheme(Color hColor, Color tColor, Color lColor)
        {
            BackColor = hColor;
            lTime.BackColor = hColor;
            lResult.BackColor = tColor;
            lSymbol.BackColor = tColor;
            lComm.BackColor = tColor;
            lBalance.BackColor = tColor;
            lPanel.BackColor = hColor;
            lNum.BackColor = lColor;
            lAIC.BackColor = lColor;
            lTag.BackColor = lColor;
        }
        public void ApplyTextColors(System.Drawing.Color fColor, System.Drawing.Color hColor)
        {
            lNum.ForeColor = fColor;
            lAIC.ForeColor = fColor;
            lTag.ForeColor = fColor;
            lTime.ForeColor = fColor;
            lPanel.ForeColor = hColor;
        }
        #endregion

        /// <summary>
        /// For example, session 42 sends the query "session=42".
        /// </summary>
        private void panel_Click(object sender, EventArgs e)
        {
            if (_row != null && _session != 0)
            {
                _row.ActionRequested(this, @"session=" + _session);
            }
        }
        #region Universal

        /// <summary>
        /// Statuses 1 and 2 share one colour key, statuses 4 and 5 share another, and every other
        /// value, including 0 and 3, falls to a third.
        /// </summary>
        private Color GetStatusColor(int status)
        {
            if (status == 1) return _data.GetColor(StringTable.StringAt450());
            if (status == 2) return _data.GetColor(StringTable.StringAt450());
            if (status == 4) return _data.GetColor(StringTable.StringAt451());
            if (status == 5) return _data.GetColor(StringTable.StringAt451());
            return _data.GetColor(StringTable.StringAt452());
        }

        /// <summary>
        /// Each known status maps to a one-letter prefix with a trailing space. Any other value
        /// gives "R ".
        /// </summary>
        private string GetText(int status)
        {
            if (status == 1) return "W ";
            if (status == 2) return "L ";
            if (status == 4) return "P ";
            if (status == 5) return "T ";
            return "R ";
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Cells are laid out left to right at fixed x offsets from 0 to 950 across the 1276-pixel
        /// width, with a 1-pixel line at the top. AutoScaleMode.None keeps these positions from
        /// scaling. The line and the message label are anchored left and right, so they stretch
        /// when the bar is resized.
        /// </summary>
        private void InitializeComponent()
        {
            this.lNum = new ClickThroughLabel();
            this.lResult = new ClickThroughLabel();
            this.pbLine = new System.Windows.Forms.PictureBox();
            this.lBalance = new ClickThroughLabel();
            this.lComm = new ClickThroughLabel();
            this.lTime = new ClickThroughLabel();
            this.lStart = new ClickThroughLabel();
            this.panel1 = new ClickThroughLabel();
            this.lAIC = new ClickThroughLabel();
            this.lSymbol = new ClickThroughLabel();
            this.lTag = new ClickThroughLabel();
            this.lPanel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pbLine)).BeginInit();
            this.SuspendLayout();
            // 
            // lNum
            // 
            this.lNum.BackColor = System.Drawing.Color.FromArgb(85, 91, 102);
            this.lNum.Font = new System.Drawing.Font(StringTable.GetString11(), 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lNum.ForeColor = System.Drawing.Color.FromArgb(187, 187, 187);
            this.lNum.Location = new System.Drawing.Point(0, 1);
            this.lNum.Name = StringTable.StringAt460();
            this.lNum.Padding = new System.Windows.Forms.Padding(15, 0, 0, 0);
            this.lNum.Size = new System.Drawing.Size(100, 29);
            this.lNum.TabIndex = 6;
            this.lNum.Text = StringTable.StringAt461();
            this.lNum.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lResult
            // 
            this.lResult.BackColor = System.Drawing.Color.FromArgb(55, 58, 64);
            this.lResult.Font = new System.Drawing.Font(StringTable.GetString11(), 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lResult.ForeColor = System.Drawing.Color.FromArgb(66, 202, 36);
            this.lResult.Location = new System.Drawing.Point(100, 1);
            this.lResult.Name = StringTable.StringAt462();
            this.lResult.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.lResult.Size = new System.Drawing.Size(100, 29);
            this.lResult.TabIndex = 7;
            this.lResult.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pbLine
            // 
            this.pbLine.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.pbLine.BackColor = System.Drawing.Color.FromArgb(49, 49, 50);
            this.pbLine.Location = new System.Drawing.Point(0, 0);
            this.pbLine.Name = StringTable.StringAt463();
            this.pbLine.Size = new System.Drawing.Size(1276, 1);
            this.pbLine.TabIndex = 18;
            this.pbLine.TabStop = false;
            // 
            // lBalance
            // 
            this.lBalance.BackColor = System.Drawing.Color.FromArgb(55, 58, 64);
            this.lBalance.Font = new System.Drawing.Font(StringTable.GetString11(), 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lBalance.ForeColor = System.Drawing.Color.FromArgb(66, 202, 36);
            this.lBalance.Location = new System.Drawing.Point(200, 1);
            this.lBalance.Name = StringTable.StringAt464();
            this.lBalance.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.lBalance.Size = new System.Drawing.Size(80, 29);
            this.lBalance.TabIndex = 19;
            this.lBalance.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lComm
            // 
            this.lComm.BackColor = System.Drawing.Color.FromArgb(55, 58, 64);
            this.lComm.Font = new System.Drawing.Font(StringTable.GetString11(), 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lComm.ForeColor = System.Drawing.Color.FromArgb(66, 202, 36);
            this.lComm.Location = new System.Drawing.Point(280, 1);
            this.lComm.Name = StringTable.StringAt465();
            this.lComm.Padding = new System.Windows.Forms.Padding(0, 0, 10, 0);
            this.lComm.Size = new System.Drawing.Size(80, 29);
            this.lComm.TabIndex = 20;
            this.lComm.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lTime
            // 
            this.lTime.BackColor = System.Drawing.Color.FromArgb(32, 34, 39);
            this.lTime.Font = new System.Drawing.Font(StringTable.GetString11(), 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lTime.ForeColor = System.Drawing.Color.FromArgb(187, 187, 187);
            this.lTime.Location = new System.Drawing.Point(360, 1);
            this.lTime.Name = StringTable.StringAt466();
            this.lTime.Size = new System.Drawing.Size(100, 29);
            this.lTime.TabIndex = 21;
            this.lTime.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lStart
            // 
            this.lStart.BackColor = System.Drawing.Color.FromArgb(19, 160, 8);
            this.lStart.Font = new System.Drawing.Font(StringTable.GetString11(), 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lStart.ForeColor = System.Drawing.Color.White;
            this.lStart.Location = new System.Drawing.Point(460, 1);
            this.lStart.Name = StringTable.StringAt467();
            this.lStart.Size = new System.Drawing.Size(120, 29);
            this.lStart.TabIndex = 22;
            this.lStart.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.FromArgb(56, 184, 12);
            this.panel1.Font = new System.Drawing.Font(StringTable.GetString11(), 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.panel1.ForeColor = System.Drawing.Color.White;
            this.panel1.Location = new System.Drawing.Point(580, 1);
            this.panel1.Name = StringTable.StringAt468();
            this.panel1.Padding = new System.Windows.Forms.Padding(0, 0, 10, 0);
            this.panel1.Size = new System.Drawing.Size(110, 29);
            this.panel1.TabIndex = 23;
            this.panel1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lAIC
            // 
            this.lAIC.BackColor = System.Drawing.Color.FromArgb(85, 91, 102);
            this.lAIC.Font = new System.Drawing.Font(StringTable.GetString11(), 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lAIC.ForeColor = System.Drawing.Color.FromArgb(187, 187, 187);
            this.lAIC.Location = new System.Drawing.Point(690, 1);
            this.lAIC.Name = StringTable.StringAt469();
            this.lAIC.Size = new System.Drawing.Size(80, 29);
            this.lAIC.TabIndex = 24;
            this.lAIC.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lSymbol
            // 
            this.lSymbol.BackColor = System.Drawing.Color.FromArgb(55, 58, 64);
            this.lSymbol.Font = new System.Drawing.Font(StringTable.GetString11(), 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lSymbol.ForeColor = System.Drawing.Color.FromArgb(66, 202, 36);
            this.lSymbol.Location = new System.Drawing.Point(770, 1);
            this.lSymbol.Name = StringTable.StringAt470();
            this.lSymbol.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.lSymbol.Size = new System.Drawing.Size(100, 29);
            this.lSymbol.TabIndex = 25;
            this.lSymbol.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lTag
            // 
            this.lTag.BackColor = System.Drawing.Color.FromArgb(85, 91, 102);
            this.lTag.Font = new System.Drawing.Font(StringTable.GetString11(), 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lTag.ForeColor = System.Drawing.Color.FromArgb(187, 187, 187);
            this.lTag.Location = new System.Drawing.Point(870, 1);
            this.lTag.Name = StringTable.StringAt471();
            this.lTag.Padding = new System.Windows.Forms.Padding(15, 0, 0, 0);
            this.lTag.Size = new System.Drawing.Size(80, 29);
            this.lTag.TabIndex = 26;
            this.lTag.Text = StringTable.StringAt472();
            this.lTag.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lPanel
            // 
            this.lPanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.lPanel.AutoEllipsis = true;
            this.lPanel.BackColor = System.Drawing.Color.FromArgb(55, 58, 64);
            this.lPanel.Font = new System.Drawing.Font(StringTable.GetString11(), 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lPanel.ForeColor = System.Drawing.Color.White;
            this.lPanel.Location = new System.Drawing.Point(950, 9);
            this.lPanel.Name = StringTable.StringAt473();
            this.lPanel.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
            this.lPanel.Size = new System.Drawing.Size(320, 14);
            this.lPanel.TabIndex = 27;
            this.lPanel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lPanel.Click += new System.EventHandler(this.panel_Click);
            // 
            // BottomBar
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(55, 58, 64);
            this.Controls.Add(this.lPanel);
            this.Controls.Add(this.lTag);
            this.Controls.Add(this.lSymbol);
            this.Controls.Add(this.lAIC);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.lStart);
            this.Controls.Add(this.lTime);
            this.Controls.Add(this.lComm);
            this.Controls.Add(this.lBalance);
            this.Controls.Add(this.pbLine);
            this.Controls.Add(this.lResult);
            this.Controls.Add(this.lNum);
            this.DoubleBuffered = true;
            this.Name = StringTable.StringAt474();
            this.Size = new System.Drawing.Size(1276, 30);
            ((System.ComponentModel.ISupportInitialize)(this.pbLine)).EndInit();
            this.ResumeLayout(false);

        }
    }

}
