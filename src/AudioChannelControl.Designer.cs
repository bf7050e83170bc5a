namespace GarvoBex
{
    partial class AudioChannelControl
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.CheckBox checkBox_REF;
        private System.Windows.Forms.ComboBox comboBox_Source;
        private System.Windows.Forms.Label label_Channel;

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
            this.checkBox_REF = new System.Windows.Forms.CheckBox();
            this.comboBox_Source = new System.Windows.Forms.ComboBox();
            this.label_Channel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            //
            // checkBox_REF
            //
            this.checkBox_REF.AutoSize = true;
            this.checkBox_REF.Location = new System.Drawing.Point(229, 6);
            this.checkBox_REF.Name = "checkBox_REF";
            this.checkBox_REF.Size = new System.Drawing.Size(15, 14);
            this.checkBox_REF.TabIndex = 36;
            this.checkBox_REF.UseVisualStyleBackColor = true;
            this.checkBox_REF.Click += new System.EventHandler(this.checkBox_REF_Click);
            //
            // comboBox_Source
            //
            this.comboBox_Source.FormattingEnabled = true;
            this.comboBox_Source.Items.AddRange(new object[] {
            "AMIC0",
            "AMIC1",
            "AMIC2",
            "AMIC3",
            "DMIC0",
            "DMIC1",
            "DMIC2",
            "DMIC3"});
            this.comboBox_Source.Location = new System.Drawing.Point(53, 3);
            this.comboBox_Source.Name = "comboBox_Source";
            this.comboBox_Source.Size = new System.Drawing.Size(138, 20);
            this.comboBox_Source.TabIndex = 35;
            this.comboBox_Source.Text = "UNUSED";
            this.comboBox_Source.SelectedIndexChanged += new System.EventHandler(this.comboBox_Source_SelectedIndexChanged);
            //
            // label_Channel
            //
            this.label_Channel.AutoSize = true;
            this.label_Channel.Location = new System.Drawing.Point(3, 6);
            this.label_Channel.Name = "label_Channel";
            this.label_Channel.Size = new System.Drawing.Size(17, 12);
            this.label_Channel.TabIndex = 34;
            this.label_Channel.Text = "1#";
            //
            // AudioChannelControl
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.checkBox_REF);
            this.Controls.Add(this.comboBox_Source);
            this.Controls.Add(this.label_Channel);
            this.Name = "AudioChannelControl";
            this.Size = new System.Drawing.Size(247, 26);
            this.Tag = "0";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
