/*
 * Shows a small non-modal, always-on-top window that counts down the remaining power-cycle wait.
 * ShowDialog must be called first: it stores the minimum delay, builds the controls and shows the
 * form. After that, UpdateIndicators can be called repeatedly with the elapsed delay, and
 * CloseDialog closes the window.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace TSPlugin
{
    public class PowerCycleDialog : Form
    {
        private decimal _delayMinimum;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PowerCycleDialog));
            this.label6 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.countdownIndicator = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label6.Location = new System.Drawing.Point(373, 29);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(0, 13);
            this.label6.TabIndex = 17;
            // 
            // label3
            // 
            this.label3.Dock = System.Windows.Forms.DockStyle.Top;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 16F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(0, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(360, 62);
            this.label3.TabIndex = 24;
            this.label3.Text = "Power Cycle\r\nDown Time";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // countdownIndicator
            // 
            this.countdownIndicator.Dock = System.Windows.Forms.DockStyle.Fill;
            this.countdownIndicator.Font = new System.Drawing.Font("Microsoft Sans Serif", 24F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.countdownIndicator.Location = new System.Drawing.Point(0, 62);
            this.countdownIndicator.Name = "countdownIndicator";
            this.countdownIndicator.Size = new System.Drawing.Size(360, 68);
            this.countdownIndicator.TabIndex = 19;
            this.countdownIndicator.Text = "00:00.0";
            this.countdownIndicator.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // PowerCycleDialog
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(360, 130);
            this.ControlBox = false;
            this.Controls.Add(this.countdownIndicator);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label6);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PowerCycleDialog";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Power Cycle Wait";
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        public void ShowDialog(decimal delayTime, decimal delayMinimum, int numberOfSockets, int socketIndex)
        {
            _delayMinimum = delayMinimum;
            RunDialog(numberOfSockets, socketIndex);
            UpdateIndicators(delayTime);
        }

        public void UpdateIndicators(decimal delayTime)
        {
            countdownIndicator.Text = FormatTime(delayTime);
        }

        /// <summary>
        /// Shows the remaining time as mm:ss. With a minimum of 90 and an elapsed 15.5, diff is
        /// 74.5, minutes is 1 and seconds is 14.5, giving "01:14.5".
        /// </summary>
        private string FormatTime(decimal delayTime)
        {
            decimal diff = Math.Round(_delayMinimum - delayTime, 2);
            decimal minutes = Math.Floor((diff / 60));
            decimal seconds = diff - (minutes * 60);
            return (minutes < 10 ? "0" : "") + minutes.ToString() + ":" + (seconds < 10 ? "0" : "") + seconds.ToString();
        }

        public void CloseDialog()
        {
            Close();
        }

        /// <summary>
        /// InitializeComponent runs here, so the labels exist only after ShowDialog has been
        /// called. With several sockets, the title names the socket index.
        /// </summary>
        private void RunDialog(int NumberOfSockets, int SocketIndex)
        {
            InitializeComponent();
            if (NumberOfSockets > 1)
            {
                Text = $"Power Cycle Wait Test Socket - {SocketIndex}";
            }
            else
            {
                Text = "Power Cycle Wait";
            }
            Show();
        }

        private void UpdateCountdownDisplay(decimal delayTime, decimal delayMinimum)
        {
            string elapsedTime = Math.Round(delayMinimum - delayTime, 2).ToString();
            countdownIndicator.Text = elapsedTime ?? "";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private IContainer components;
        private Label label6;
        private Label label3;
        private Label countdownIndicator;
    }
}
