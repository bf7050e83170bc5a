namespace GarvoBex
{
    partial class ChannelPreviewControl
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label_REF;
        private System.Windows.Forms.Label label_CH;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label_REF = new System.Windows.Forms.Label();
            this.label_CH = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            //
            // label_REF
            //
            this.label_REF.AutoSize = true;
            this.label_REF.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label_REF.Location = new System.Drawing.Point(3, 18);
            this.label_REF.MaximumSize = new System.Drawing.Size(26, 14);
            this.label_REF.MinimumSize = new System.Drawing.Size(26, 14);
            this.label_REF.Name = "label_REF";
            this.label_REF.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.label_REF.Size = new System.Drawing.Size(26, 14);
            this.label_REF.TabIndex = 69;
            this.label_REF.Text = "REF";
            this.label_REF.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            //
            // label_CH
            //
            this.label_CH.AutoSize = true;
            this.label_CH.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label_CH.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label_CH.Location = new System.Drawing.Point(0, 0);
            this.label_CH.Margin = new System.Windows.Forms.Padding(0);
            this.label_CH.Name = "label_CH";
            this.label_CH.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.label_CH.Size = new System.Drawing.Size(32, 18);
            this.label_CH.TabIndex = 68;
            this.label_CH.Text = "DMIC1";
            this.label_CH.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            //
            // tableLayoutPanel1
            //
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this.label_CH, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.label_REF, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(32, 36);
            this.tableLayoutPanel1.TabIndex = 70;
            //
            // ChannelPreviewControl
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "ChannelPreviewControl";
            this.Size = new System.Drawing.Size(32, 36);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
