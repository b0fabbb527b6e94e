/*
 * Two track bars, each 0 to 100 and starting at 50, push their values to the ReportingDirector
 * singleton: one as PlaybackSpeed, the other as Tone. Every part carries a context menu whose
 * Reset Values item puts both back to 50.
 */
using Velneto.RISr2.Lib.util;
using Velneto.RISr2.ReportingController;
using Velneto.RISr2.r2Common.Controls;
using Velneto.RISr2.r2Common.Event_Handlers.EventHandlers;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace r2ReportingController.Controls
{
  public class PlayBackSpeed : UserControl, IComponents
  {
    private Label lblTone;

    private Label label1;

    private System.Windows.Forms.TrackBar trackBar2;

    private System.Windows.Forms.TrackBar tbPlayBackSpeed;

    private System.Windows.Forms.Panel panel1;

    private System.Windows.Forms.Panel panel2;

    private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;

    private System.Windows.Forms.ToolStripMenuItem resetToolStripMenuItem;

    private IContainer components = null;

    public IContainer Components
    {
      get
      {
        return this.components;
      }
    }

    public PlayBackSpeed()
    {
      InitializeComponent();
    }

    /// <summary>
    /// From another thread it queues itself with BeginInvoke and returns without waiting; resetting
    /// a bar that was not at 50 raises ValueChanged, so the director also receives 50.
    /// </summary>
    public void ResetValues()
    {
      if (this.InvokeRequired)
      {
        this.BeginInvoke(new VoidEventHandler(ResetValues));
      }
      else
      {
        tbPlayBackSpeed.Value = 50;
        trackBar2.Value = 50;
      }
    }

    private void tbPlayBackSpeed_ValueChanged(object sender, EventArgs e)
    {
      // Every change, by drag or reset, is forwarded at once.
      ReportingDirector.getInstance().PlaybackSpeed = tbPlayBackSpeed.Value;
    }

    private void trackBar2_ValueChanged(object sender, EventArgs e)
    {
      ReportingDirector.getInstance().Tone = trackBar2.Value;
    }

    private void resetToolStripMenuItem_Click(object sender, EventArgs e)
    {
      ResetValues();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
      lblTone = new System.Windows.Forms.Label();
      contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(components);
      resetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      label1 = new System.Windows.Forms.Label();
      trackBar2 = new System.Windows.Forms.TrackBar();
      tbPlayBackSpeed = new System.Windows.Forms.TrackBar();
      panel1 = new System.Windows.Forms.Panel();
      panel2 = new System.Windows.Forms.Panel();
      contextMenuStrip1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(trackBar2)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(tbPlayBackSpeed)).BeginInit();
      panel1.SuspendLayout();
      panel2.SuspendLayout();
      SuspendLayout();
      // 
      // lblTone
      // 
      lblTone.AccessibleName = "UI";
      lblTone.Anchor = System.Windows.Forms.AnchorStyles.Left;
      lblTone.AutoSize = true;
      lblTone.ContextMenuStrip = contextMenuStrip1;
      lblTone.Location = new System.Drawing.Point(3, 25);
      lblTone.Name = "lblTone";
      lblTone.Size = new System.Drawing.Size(35, 13);
      lblTone.TabIndex = 4;
      lblTone.Text = "Tone:";
      // 
      // contextMenuStrip1
      // 
      contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            resetToolStripMenuItem});
      contextMenuStrip1.Name = "contextMenuStrip1";
      contextMenuStrip1.Size = new System.Drawing.Size(148, 26);
      // 
      // resetToolStripMenuItem
      // 
      resetToolStripMenuItem.Name = "resetToolStripMenuItem";
      resetToolStripMenuItem.Size = new System.Drawing.Size(147, 22);
      resetToolStripMenuItem.Text = "Reset Values";
      resetToolStripMenuItem.Click += new System.EventHandler(resetToolStripMenuItem_Click);
      // 
      // label1
      // 
      label1.AccessibleName = "UI";
      label1.Anchor = System.Windows.Forms.AnchorStyles.Left;
      label1.AutoSize = true;
      label1.ContextMenuStrip = contextMenuStrip1;
      label1.Location = new System.Drawing.Point(3, 3);
      label1.Name = "label1";
      label1.Size = new System.Drawing.Size(41, 13);
      label1.TabIndex = 5;
      label1.Text = "Speed:";
      // 
      // trackBar2
      // 
      trackBar2.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      trackBar2.AutoSize = false;
      trackBar2.ContextMenuStrip = contextMenuStrip1;
      trackBar2.LargeChange = 10;
      trackBar2.Location = new System.Drawing.Point(3, 25);
      trackBar2.Maximum = 100;
      trackBar2.Name = "trackBar2";
      trackBar2.Size = new System.Drawing.Size(124, 19);
      trackBar2.TabIndex = 2;
      trackBar2.TickFrequency = 10;
      trackBar2.Value = 50;
      trackBar2.ValueChanged += new System.EventHandler(trackBar2_ValueChanged);
      // 
      // tbPlayBackSpeed
      // 
      tbPlayBackSpeed.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      tbPlayBackSpeed.AutoSize = false;
      tbPlayBackSpeed.ContextMenuStrip = contextMenuStrip1;
      tbPlayBackSpeed.LargeChange = 10;
      tbPlayBackSpeed.Location = new System.Drawing.Point(3, 3);
      tbPlayBackSpeed.Maximum = 100;
      tbPlayBackSpeed.Name = "tbPlayBackSpeed";
      tbPlayBackSpeed.Size = new System.Drawing.Size(124, 19);
      tbPlayBackSpeed.TabIndex = 3;
      tbPlayBackSpeed.TickFrequency = 10;
      tbPlayBackSpeed.Value = 50;
      tbPlayBackSpeed.ValueChanged += new System.EventHandler(tbPlayBackSpeed_ValueChanged);
      // 
      // panel1
      // 
      panel1.ContextMenuStrip = contextMenuStrip1;
      panel1.Controls.Add(tbPlayBackSpeed);
      panel1.Controls.Add(trackBar2);
      panel1.Dock = System.Windows.Forms.DockStyle.Fill;
      panel1.Location = new System.Drawing.Point(49, 0);
      panel1.Name = "panel1";
      panel1.Size = new System.Drawing.Size(133, 47);
      panel1.TabIndex = 6;
      // 
      // panel2
      // 
      panel2.ContextMenuStrip = contextMenuStrip1;
      panel2.Controls.Add(label1);
      panel2.Controls.Add(lblTone);
      panel2.Dock = System.Windows.Forms.DockStyle.Left;
      panel2.Location = new System.Drawing.Point(0, 0);
      panel2.Name = "panel2";
      panel2.Size = new System.Drawing.Size(49, 47);
      panel2.TabIndex = 4;
      // 
      // PlayBackSpeed
      // 
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      Controls.Add(panel1);
      Controls.Add(panel2);
      MaximumSize = new System.Drawing.Size(9000, 47);
      MinimumSize = new System.Drawing.Size(0, 47);
      Name = nameof(PlayBackSpeed);
      Size = new System.Drawing.Size(182, 47);
      contextMenuStrip1.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(trackBar2)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(tbPlayBackSpeed)).EndInit();
      panel1.ResumeLayout(false);
      panel2.ResumeLayout(false);
      panel2.PerformLayout();
      ResumeLayout(false);

    }
  }
}
