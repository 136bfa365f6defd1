/*
 * Shows a single time-sync warning window whose middle line reports the offset passed to
 * ShowSingle. The static _instans field makes it a single instance: ShowSingle creates and shows
 * the form only when none is open, and OnClosed clears the field so a later call can open it
 * again.
 */
using System;
using System.Windows.Forms;

namespace App.Controls2
{
    public class Delayer : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button button1;
        /// <summary>
        /// Show is used, not ShowDialog, so the call returns at once. A second call while the
        /// window is open does nothing, even with a different t.
        /// </summary>
        public static void ShowSingle(int t)
        {
            if (_instans == null)
            {
                _instans = new Delayer(t);
                _instans.Show();
            }
        }
        private System.ComponentModel.IContainer components = null;
        public Delayer(int t)
        {
            this.InitializeComponent();
            // This uses integer division by 100, so t = 250 shows as 2 and any t below 100 shows
            // as 0.
            label2.Text = "The timer is off by " + (t / 100) + " seconds. Buttons and data might be delayed or out of synch.";
        }
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Without this reset, ShowSingle would never open the window again after the first one
            // closes.
            _instans = null;
        }
        private void button1_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(14, 18);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(391, 15);
            this.label1.TabIndex = 0;
            this.label1.Text = "Your device’s system clock is out of sync and buttons may not work as expected:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(14, 38);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(272, 15);
            this.label2.TabIndex = 1;
            this.label2.Text = "The timer is off by 0 seconds. Please sync your system clock.";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(14, 58);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(348, 15);
            this.label3.TabIndex = 2;
            this.label3.Text = "Set your Automatic Date & Time in Windows Time & Language settings";
            // 
            // button1
            // 
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button1.Location = new System.Drawing.Point(166, 89);
            this.button1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(86, 29);
            this.button1.TabIndex = 3;
            this.button1.Text = "OK";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // Delayer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(415, 132);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Warning";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Time Sync Error";
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        static Delayer _instans = null;
    }
}
