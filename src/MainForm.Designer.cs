namespace GarvoBex
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // mSerialPort and toolTip1 were created with this components container, so they are
            // disposed here.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.groupBox_Connection = new System.Windows.Forms.GroupBox();
            this.comboBox_BaudRate = new System.Windows.Forms.ComboBox();
            this.label_BaudRate = new System.Windows.Forms.Label();
            this.comboBox_ComPort = new System.Windows.Forms.ComboBox();
            this.label_ComPort = new System.Windows.Forms.Label();
            this.groupBox_Sources = new System.Windows.Forms.GroupBox();
            this.audioChannelControl8 = new GarvoBex.AudioChannelControl();
            this.audioChannelControl7 = new GarvoBex.AudioChannelControl();
            this.audioChannelControl6 = new GarvoBex.AudioChannelControl();
            this.audioChannelControl5 = new GarvoBex.AudioChannelControl();
            this.audioChannelControl4 = new GarvoBex.AudioChannelControl();
            this.audioChannelControl3 = new GarvoBex.AudioChannelControl();
            this.audioChannelControl2 = new GarvoBex.AudioChannelControl();
            this.audioChannelControl1 = new GarvoBex.AudioChannelControl();
            this.label_REF = new System.Windows.Forms.Label();
            this.label_Source = new System.Windows.Forms.Label();
            this.label_Channel = new System.Windows.Forms.Label();
            this.groupBox_Settings = new System.Windows.Forms.GroupBox();
            this.previewControl = new GarvoBex.PreviewControl();
            this.label13 = new System.Windows.Forms.Label();
            this.comboBox_SampleRate = new System.Windows.Forms.ComboBox();
            this.textBox_DataRate = new System.Windows.Forms.TextBox();
            this.label_DataRate = new System.Windows.Forms.Label();
            this.label_Preview = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.comboBox_Format = new System.Windows.Forms.ComboBox();
            this.label_Format = new System.Windows.Forms.Label();
            this.label_SampleRate = new System.Windows.Forms.Label();
            this.numericUpDown_Channels = new System.Windows.Forms.NumericUpDown();
            this.label_Channels = new System.Windows.Forms.Label();
            this.button_Record = new System.Windows.Forms.Button();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.label_TimeElapsed = new System.Windows.Forms.Label();
            this.richTextBox = new System.Windows.Forms.RichTextBox();
            this.mBackgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.mSerialPort = new System.IO.Ports.SerialPort(this.components);
            this.mBackgroundWorker_Process = new System.ComponentModel.BackgroundWorker();
            this.checkBox_Playback = new System.Windows.Forms.CheckBox();
            this.button_Browse = new System.Windows.Forms.Button();
            this.textBox_AudioFile = new System.Windows.Forms.TextBox();
            this.backgroundWorker_FileCopy = new System.ComponentModel.BackgroundWorker();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.trackBar_Volume = new System.Windows.Forms.TrackBar();
            this.label_Volume = new System.Windows.Forms.Label();
            this.pictureBox_Volume = new System.Windows.Forms.PictureBox();
            this.groupBox_Connection.SuspendLayout();
            this.groupBox_Sources.SuspendLayout();
            this.groupBox_Settings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_Channels)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar_Volume)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Volume)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox_Connection
            // 
            this.groupBox_Connection.Controls.Add(this.comboBox_BaudRate);
            this.groupBox_Connection.Controls.Add(this.label_BaudRate);
            this.groupBox_Connection.Controls.Add(this.comboBox_ComPort);
            this.groupBox_Connection.Controls.Add(this.label_ComPort);
            this.groupBox_Connection.Location = new System.Drawing.Point(13, 13);
            this.groupBox_Connection.Name = "groupBox_Connection";
            this.groupBox_Connection.Size = new System.Drawing.Size(685, 58);
            this.groupBox_Connection.TabIndex = 0;
            this.groupBox_Connection.TabStop = false;
            this.groupBox_Connection.Text = "Connection";
            // 
            // comboBox_BaudRate
            // 
            this.comboBox_BaudRate.FormattingEnabled = true;
            this.comboBox_BaudRate.Items.AddRange(new object[] {
            "19200",
            "28800",
            "38400",
            "57600",
            "76800",
            "115200",
            "128000",
            "153600",
            "230400",
            "380400",
            "460800",
            "500000",
            "921600",
            "1000000",
            "1382400",
            "1444400",
            "1500000",
            "1843200",
            "2000000",
            "2100000",
            "2764800",
            "3000000",
            "3250000",
            "3692300",
            "3750000",
            "4000000",
            "6000000"});
            this.comboBox_BaudRate.Location = new System.Drawing.Point(529, 22);
            this.comboBox_BaudRate.Name = "comboBox_BaudRate";
            this.comboBox_BaudRate.Size = new System.Drawing.Size(123, 20);
            this.comboBox_BaudRate.TabIndex = 3;
            this.comboBox_BaudRate.Text = "2000000";
            // 
            // label_BaudRate
            // 
            this.label_BaudRate.AutoSize = true;
            this.label_BaudRate.Location = new System.Drawing.Point(464, 26);
            this.label_BaudRate.Name = "label_BaudRate";
            this.label_BaudRate.Size = new System.Drawing.Size(59, 12);
            this.label_BaudRate.TabIndex = 2;
            this.label_BaudRate.Text = "Baud Rate";
            // 
            // comboBox_ComPort
            // 
            this.comboBox_ComPort.FormattingEnabled = true;
            this.comboBox_ComPort.Location = new System.Drawing.Point(107, 22);
            this.comboBox_ComPort.Name = "comboBox_ComPort";
            this.comboBox_ComPort.Size = new System.Drawing.Size(305, 20);
            this.comboBox_ComPort.TabIndex = 1;
            this.comboBox_ComPort.DropDownClosed += new System.EventHandler(this.comboBox_ComPort_DropDownClosed);
            // 
            // label_ComPort
            // 
            this.label_ComPort.AutoSize = true;
            this.label_ComPort.Location = new System.Drawing.Point(30, 26);
            this.label_ComPort.Name = "label_ComPort";
            this.label_ComPort.Size = new System.Drawing.Size(71, 12);
            this.label_ComPort.TabIndex = 0;
            this.label_ComPort.Text = "Serial Port";
            // 
            // groupBox_Sources
            // 
            this.groupBox_Sources.Controls.Add(this.audioChannelControl8);
            this.groupBox_Sources.Controls.Add(this.audioChannelControl7);
            this.groupBox_Sources.Controls.Add(this.audioChannelControl6);
            this.groupBox_Sources.Controls.Add(this.audioChannelControl5);
            this.groupBox_Sources.Controls.Add(this.audioChannelControl4);
            this.groupBox_Sources.Controls.Add(this.audioChannelControl3);
            this.groupBox_Sources.Controls.Add(this.audioChannelControl2);
            this.groupBox_Sources.Controls.Add(this.audioChannelControl1);
            this.groupBox_Sources.Controls.Add(this.label_REF);
            this.groupBox_Sources.Controls.Add(this.label_Source);
            this.groupBox_Sources.Controls.Add(this.label_Channel);
            this.groupBox_Sources.Location = new System.Drawing.Point(383, 20);
            this.groupBox_Sources.Name = "groupBox_Sources";
            this.groupBox_Sources.Size = new System.Drawing.Size(288, 249);
            this.groupBox_Sources.TabIndex = 29;
            this.groupBox_Sources.TabStop = false;
            // 
            // audioChannelControl8
            // 
            this.audioChannelControl8.Channel = 8;
            this.audioChannelControl8.Location = new System.Drawing.Point(26, 214);
            this.audioChannelControl8.Name = "audioChannelControl8";
            this.audioChannelControl8.Size = new System.Drawing.Size(247, 26);
            this.audioChannelControl8.Source = 65535U;
            this.audioChannelControl8.TabIndex = 40;
            this.audioChannelControl8.Tag = "0";
            // 
            // audioChannelControl7
            // 
            this.audioChannelControl7.Channel = 7;
            this.audioChannelControl7.Location = new System.Drawing.Point(26, 188);
            this.audioChannelControl7.Name = "audioChannelControl7";
            this.audioChannelControl7.Size = new System.Drawing.Size(247, 26);
            this.audioChannelControl7.Source = 65535U;
            this.audioChannelControl7.TabIndex = 39;
            this.audioChannelControl7.Tag = "0";
            // 
            // audioChannelControl6
            // 
            this.audioChannelControl6.Channel = 6;
            this.audioChannelControl6.Location = new System.Drawing.Point(26, 162);
            this.audioChannelControl6.Name = "audioChannelControl6";
            this.audioChannelControl6.Size = new System.Drawing.Size(247, 26);
            this.audioChannelControl6.Source = 65535U;
            this.audioChannelControl6.TabIndex = 38;
            this.audioChannelControl6.Tag = "0";
            // 
            // audioChannelControl5
            // 
            this.audioChannelControl5.Channel = 5;
            this.audioChannelControl5.Location = new System.Drawing.Point(26, 136);
            this.audioChannelControl5.Name = "audioChannelControl5";
            this.audioChannelControl5.Size = new System.Drawing.Size(247, 26);
            this.audioChannelControl5.Source = 65535U;
            this.audioChannelControl5.TabIndex = 37;
            this.audioChannelControl5.Tag = "0";
            // 
            // audioChannelControl4
            // 
            this.audioChannelControl4.Channel = 4;
            this.audioChannelControl4.Location = new System.Drawing.Point(26, 110);
            this.audioChannelControl4.Name = "audioChannelControl4";
            this.audioChannelControl4.Size = new System.Drawing.Size(247, 26);
            this.audioChannelControl4.Source = 65535U;
            this.audioChannelControl4.TabIndex = 36;
            this.audioChannelControl4.Tag = "0";
            // 
            // audioChannelControl3
            // 
            this.audioChannelControl3.Channel = 3;
            this.audioChannelControl3.Location = new System.Drawing.Point(26, 84);
            this.audioChannelControl3.Name = "audioChannelControl3";
            this.audioChannelControl3.Size = new System.Drawing.Size(247, 26);
            this.audioChannelControl3.Source = 65535U;
            this.audioChannelControl3.TabIndex = 35;
            this.audioChannelControl3.Tag = "";
            // 
            // audioChannelControl2
            // 
            this.audioChannelControl2.Channel = 2;
            this.audioChannelControl2.Location = new System.Drawing.Point(26, 58);
            this.audioChannelControl2.Name = "audioChannelControl2";
            this.audioChannelControl2.Size = new System.Drawing.Size(247, 26);
            this.audioChannelControl2.Source = 65535U;
            this.audioChannelControl2.TabIndex = 34;
            this.audioChannelControl2.Tag = "";
            // 
            // audioChannelControl1
            // 
            this.audioChannelControl1.Channel = 1;
            this.audioChannelControl1.Location = new System.Drawing.Point(26, 32);
            this.audioChannelControl1.Name = "audioChannelControl1";
            this.audioChannelControl1.Size = new System.Drawing.Size(247, 26);
            this.audioChannelControl1.Source = 65535U;
            this.audioChannelControl1.TabIndex = 33;
            this.audioChannelControl1.Tag = "";
            // 
            // label_REF
            // 
            this.label_REF.AutoSize = true;
            this.label_REF.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label_REF.Location = new System.Drawing.Point(252, 16);
            this.label_REF.Name = "label_REF";
            this.label_REF.Size = new System.Drawing.Size(23, 12);
            this.label_REF.TabIndex = 32;
            this.label_REF.Text = "REF";
            // 
            // label_Source
            // 
            this.label_Source.AutoSize = true;
            this.label_Source.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label_Source.Location = new System.Drawing.Point(126, 16);
            this.label_Source.Name = "label_Source";
            this.label_Source.Size = new System.Drawing.Size(41, 12);
            this.label_Source.TabIndex = 31;
            this.label_Source.Text = "Source";
            // 
            // label_Channel
            // 
            this.label_Channel.AutoSize = true;
            this.label_Channel.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label_Channel.Location = new System.Drawing.Point(12, 16);
            this.label_Channel.Name = "label_Channel";
            this.label_Channel.Size = new System.Drawing.Size(47, 12);
            this.label_Channel.TabIndex = 30;
            this.label_Channel.Text = "Channel";
            // 
            // groupBox_Settings
            // 
            this.groupBox_Settings.Controls.Add(this.previewControl);
            this.groupBox_Settings.Controls.Add(this.label13);
            this.groupBox_Settings.Controls.Add(this.comboBox_SampleRate);
            this.groupBox_Settings.Controls.Add(this.textBox_DataRate);
            this.groupBox_Settings.Controls.Add(this.label_DataRate);
            this.groupBox_Settings.Controls.Add(this.label_Preview);
            this.groupBox_Settings.Controls.Add(this.label6);
            this.groupBox_Settings.Controls.Add(this.label5);
            this.groupBox_Settings.Controls.Add(this.label4);
            this.groupBox_Settings.Controls.Add(this.comboBox_Format);
            this.groupBox_Settings.Controls.Add(this.label_Format);
            this.groupBox_Settings.Controls.Add(this.label_SampleRate);
            this.groupBox_Settings.Controls.Add(this.numericUpDown_Channels);
            this.groupBox_Settings.Controls.Add(this.label_Channels);
            this.groupBox_Settings.Controls.Add(this.groupBox_Sources);
            this.groupBox_Settings.Location = new System.Drawing.Point(13, 79);
            this.groupBox_Settings.Name = "groupBox_Settings";
            this.groupBox_Settings.Size = new System.Drawing.Size(685, 283);
            this.groupBox_Settings.TabIndex = 30;
            this.groupBox_Settings.TabStop = false;
            this.groupBox_Settings.Text = "Settings";
            // 
            // previewControl
            // 
            this.previewControl.Location = new System.Drawing.Point(30, 235);
            this.previewControl.Name = "previewControl";
            this.previewControl.Size = new System.Drawing.Size(335, 36);
            this.previewControl.TabIndex = 63;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(28, 160);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(323, 12);
            this.label13.TabIndex = 62;
            this.label13.Text = "One channel is reserved for OUT source, therefore the";
            // 
            // comboBox_SampleRate
            // 
            this.comboBox_SampleRate.AutoCompleteCustomSource.AddRange(new string[] {
            "PCM_16_BIT",
            "PCM_32_BIT",
            "PCM_8_24_BIT"});
            this.comboBox_SampleRate.FormattingEnabled = true;
            this.comboBox_SampleRate.Items.AddRange(new object[] {
            "8000",
            "11025",
            "16000",
            "22050",
            "24000",
            "32000",
            "44100",
            "48000",
            "88200",
            "96000",
            "176400",
            "192000"});
            this.comboBox_SampleRate.Location = new System.Drawing.Point(140, 27);
            this.comboBox_SampleRate.Name = "comboBox_SampleRate";
            this.comboBox_SampleRate.Size = new System.Drawing.Size(225, 20);
            this.comboBox_SampleRate.TabIndex = 61;
            this.comboBox_SampleRate.Text = "48000";
            this.comboBox_SampleRate.SelectedIndexChanged += new System.EventHandler(this.comboBox_SampleRate_SelectedIndexChanged);
            // 
            // textBox_DataRate
            // 
            this.textBox_DataRate.Location = new System.Drawing.Point(140, 109);
            this.textBox_DataRate.Name = "textBox_DataRate";
            this.textBox_DataRate.ReadOnly = true;
            this.textBox_DataRate.Size = new System.Drawing.Size(225, 21);
            this.textBox_DataRate.TabIndex = 60;
            this.textBox_DataRate.Text = "4608000";
            // 
            // label_DataRate
            // 
            this.label_DataRate.AutoSize = true;
            this.label_DataRate.Location = new System.Drawing.Point(28, 113);
            this.label_DataRate.Name = "label_DataRate";
            this.label_DataRate.Size = new System.Drawing.Size(101, 12);
            this.label_DataRate.TabIndex = 59;
            this.label_DataRate.Text = "Data Rate (KB/s)";
            // 
            // label_Preview
            // 
            this.label_Preview.AutoSize = true;
            this.label_Preview.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label_Preview.Location = new System.Drawing.Point(28, 218);
            this.label_Preview.Name = "label_Preview";
            this.label_Preview.Size = new System.Drawing.Size(61, 12);
            this.label_Preview.TabIndex = 58;
            this.label_Preview.Text = "Preview:";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(28, 194);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(215, 12);
            this.label6.TabIndex = 38;
            this.label6.Text = "- 1), including the REF channel(s).";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(28, 177);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(323, 12);
            this.label5.TabIndex = 37;
            this.label5.Text = "number of the configurable channels will be (Channels";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label4.Location = new System.Drawing.Point(28, 142);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(47, 12);
            this.label4.TabIndex = 36;
            this.label4.Text = "NOTE: ";
            // 
            // comboBox_Format
            // 
            this.comboBox_Format.FormattingEnabled = true;
            this.comboBox_Format.Items.AddRange(new object[] {
            "PCM_8_BIT",
            "PCM_16_BIT",
            "PCM_32_BIT",
            "PCM_FLOAT",
            "PCM_24_BIT_PACKED",
            "PCM_8_24_BIT"});
            this.comboBox_Format.Location = new System.Drawing.Point(140, 54);
            this.comboBox_Format.Name = "comboBox_Format";
            this.comboBox_Format.Size = new System.Drawing.Size(225, 20);
            this.comboBox_Format.TabIndex = 35;
            this.comboBox_Format.Text = "PCM_16_BIT";
            this.comboBox_Format.SelectedIndexChanged += new System.EventHandler(this.comboBox_Format_SelectedIndexChanged);
            // 
            // label_Format
            // 
            this.label_Format.AutoSize = true;
            this.label_Format.Location = new System.Drawing.Point(28, 57);
            this.label_Format.Name = "label_Format";
            this.label_Format.Size = new System.Drawing.Size(41, 12);
            this.label_Format.TabIndex = 34;
            this.label_Format.Text = "Format";
            // 
            // label_SampleRate
            // 
            this.label_SampleRate.AutoSize = true;
            this.label_SampleRate.Location = new System.Drawing.Point(28, 29);
            this.label_SampleRate.Name = "label_SampleRate";
            this.label_SampleRate.Size = new System.Drawing.Size(71, 12);
            this.label_SampleRate.TabIndex = 32;
            this.label_SampleRate.Text = "Sample Rate";
            // 
            // numericUpDown_Channels
            // 
            this.numericUpDown_Channels.Location = new System.Drawing.Point(140, 81);
            this.numericUpDown_Channels.Maximum = new decimal(new int[] {
            9,
            0,
            0,
            0});
            this.numericUpDown_Channels.Minimum = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this.numericUpDown_Channels.Name = "numericUpDown_Channels";
            this.numericUpDown_Channels.Size = new System.Drawing.Size(225, 21);
            this.numericUpDown_Channels.TabIndex = 31;
            this.numericUpDown_Channels.Value = new decimal(new int[] {
            9,
            0,
            0,
            0});
            this.numericUpDown_Channels.ValueChanged += new System.EventHandler(this.numericUpDown_Channels_ValueChanged);
            // 
            // label_Channels
            // 
            this.label_Channels.AutoSize = true;
            this.label_Channels.Location = new System.Drawing.Point(28, 85);
            this.label_Channels.Name = "label_Channels";
            this.label_Channels.Size = new System.Drawing.Size(53, 12);
            this.label_Channels.TabIndex = 30;
            this.label_Channels.Text = "Channels";
            // 
            // button_Record
            // 
            this.button_Record.Enabled = false;
            this.button_Record.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.button_Record.Location = new System.Drawing.Point(13, 378);
            this.button_Record.Name = "button_Record";
            this.button_Record.Size = new System.Drawing.Size(106, 23);
            this.button_Record.TabIndex = 31;
            this.button_Record.Text = "Record";
            this.button_Record.UseVisualStyleBackColor = true;
            this.button_Record.Click += new System.EventHandler(this.button_Record_Click);
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(142, 378);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(479, 23);
            this.progressBar.TabIndex = 32;
            this.progressBar.Value = 50;
            // 
            // label_TimeElapsed
            // 
            this.label_TimeElapsed.AutoSize = true;
            this.label_TimeElapsed.Location = new System.Drawing.Point(645, 383);
            this.label_TimeElapsed.Name = "label_TimeElapsed";
            this.label_TimeElapsed.Size = new System.Drawing.Size(53, 12);
            this.label_TimeElapsed.TabIndex = 33;
            this.label_TimeElapsed.Text = "03:48:20";
            // 
            // richTextBox
            // 
            this.richTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.richTextBox.Location = new System.Drawing.Point(13, 458);
            this.richTextBox.Name = "richTextBox";
            this.richTextBox.Size = new System.Drawing.Size(685, 218);
            this.richTextBox.TabIndex = 34;
            this.richTextBox.Text = "Record start at Jun 20, 22:00:00\nSequence 101# missed";
            this.richTextBox.TextChanged += new System.EventHandler(this.richTextBox_TextChanged);
            // 
            // mBackgroundWorker
            // 
            this.mBackgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.mBackgroundWorkerDoWork);
            this.mBackgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.mBackgroundWorkerRunWorkerCompleted);
            // 
            // mSerialPort
            // 
            this.mSerialPort.ReadBufferSize = 32768;
            // 
            // mBackgroundWorker_Process
            // 
            this.mBackgroundWorker_Process.WorkerSupportsCancellation = true;
            this.mBackgroundWorker_Process.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_Process_DoWork);
            // 
            // checkBox_Playback
            // 
            this.checkBox_Playback.AutoSize = true;
            this.checkBox_Playback.Location = new System.Drawing.Point(14, 417);
            this.checkBox_Playback.Name = "checkBox_Playback";
            this.checkBox_Playback.Size = new System.Drawing.Size(72, 16);
            this.checkBox_Playback.TabIndex = 35;
            this.checkBox_Playback.Text = "Playback";
            this.checkBox_Playback.UseVisualStyleBackColor = true;
            // 
            // button_Browse
            // 
            this.button_Browse.Location = new System.Drawing.Point(378, 414);
            this.button_Browse.Name = "button_Browse";
            this.button_Browse.Size = new System.Drawing.Size(75, 23);
            this.button_Browse.TabIndex = 36;
            this.button_Browse.Text = "Browse";
            this.button_Browse.UseVisualStyleBackColor = true;
            this.button_Browse.Click += new System.EventHandler(this.button_Browse_Click);
            // 
            // textBox_AudioFile
            // 
            this.textBox_AudioFile.Location = new System.Drawing.Point(92, 415);
            this.textBox_AudioFile.Name = "textBox_AudioFile";
            this.textBox_AudioFile.Size = new System.Drawing.Size(272, 21);
            this.textBox_AudioFile.TabIndex = 37;
            // 
            // backgroundWorker_FileCopy
            // 
            this.backgroundWorker_FileCopy.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_FileCopy_DoWork);
            this.backgroundWorker_FileCopy.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker_FileCopy_RunWorkerCompleted);
            // 
            // trackBar_Volume
            // 
            this.trackBar_Volume.LargeChange = 10;
            this.trackBar_Volume.Location = new System.Drawing.Point(518, 413);
            this.trackBar_Volume.Maximum = 100;
            this.trackBar_Volume.Name = "trackBar_Volume";
            this.trackBar_Volume.Size = new System.Drawing.Size(137, 45);
            this.trackBar_Volume.TabIndex = 38;
            this.trackBar_Volume.TabStop = false;
            this.trackBar_Volume.TickStyle = System.Windows.Forms.TickStyle.None;
            this.toolTip1.SetToolTip(this.trackBar_Volume, "Volume");
            this.trackBar_Volume.Scroll += new System.EventHandler(this.trackBar_Volume_Scroll);
            this.trackBar_Volume.MouseUp += new System.Windows.Forms.MouseEventHandler(this.trackBar_Volume_MouseUp);
            // 
            // label_Volume
            // 
            this.label_Volume.AutoSize = true;
            this.label_Volume.Location = new System.Drawing.Point(664, 418);
            this.label_Volume.Name = "label_Volume";
            this.label_Volume.Size = new System.Drawing.Size(11, 12);
            this.label_Volume.TabIndex = 40;
            this.label_Volume.Text = "0";
            // 
            // pictureBox_Volume
            // 
            this.pictureBox_Volume.BackgroundImage = global::GarvoBex.Properties.Resources.VolumeLow;
            this.pictureBox_Volume.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.pictureBox_Volume.Location = new System.Drawing.Point(490, 413);
            this.pictureBox_Volume.Name = "pictureBox_Volume";
            this.pictureBox_Volume.Size = new System.Drawing.Size(23, 23);
            this.pictureBox_Volume.TabIndex = 41;
            this.pictureBox_Volume.TabStop = false;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(712, 681);
            this.Controls.Add(this.pictureBox_Volume);
            this.Controls.Add(this.label_Volume);
            this.Controls.Add(this.trackBar_Volume);
            this.Controls.Add(this.textBox_AudioFile);
            this.Controls.Add(this.button_Browse);
            this.Controls.Add(this.checkBox_Playback);
            this.Controls.Add(this.richTextBox);
            this.Controls.Add(this.label_TimeElapsed);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.button_Record);
            this.Controls.Add(this.groupBox_Settings);
            this.Controls.Add(this.groupBox_Connection);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(728, 1080);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(728, 39);
            this.Name = "MainForm";
            this.Text = "Daltazo Audio Test Tool";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.groupBox_Connection.ResumeLayout(false);
            this.groupBox_Connection.PerformLayout();
            this.groupBox_Sources.ResumeLayout(false);
            this.groupBox_Sources.PerformLayout();
            this.groupBox_Settings.ResumeLayout(false);
            this.groupBox_Settings.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_Channels)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar_Volume)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Volume)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox_Connection;
        private System.Windows.Forms.GroupBox groupBox_Sources;
        private System.Windows.Forms.Label label_REF;
        private System.Windows.Forms.Label label_Source;
        private System.Windows.Forms.Label label_Channel;
        private System.Windows.Forms.GroupBox groupBox_Settings;
        private System.Windows.Forms.Label label_Channels;
        /// <summary>
        /// The designer range is 3 to 9, default 9. One channel is reserved for OUT, which leaves
        /// at most eight configurable channels, one per AudioChannelControl field.
        /// </summary>
        private System.Windows.Forms.NumericUpDown numericUpDown_Channels;
        private System.Windows.Forms.Label label_SampleRate;
        private System.Windows.Forms.Label label_Format;
        private System.Windows.Forms.ComboBox comboBox_Format;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label_Preview;
        /// <summary>
        /// Created disabled. PostUpdate enables it only when the chip settings load and the ChipID
        /// is found.
        /// </summary>
        private System.Windows.Forms.Button button_Record;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Label label_TimeElapsed;
        private System.Windows.Forms.RichTextBox richTextBox;
        private System.Windows.Forms.ComboBox comboBox_ComPort;
        private System.Windows.Forms.Label label_ComPort;
        private System.Windows.Forms.Label label_BaudRate;
        private System.Windows.Forms.ComboBox comboBox_BaudRate;
        private System.Windows.Forms.Label label_DataRate;
        private System.Windows.Forms.TextBox textBox_DataRate;
        private System.Windows.Forms.ComboBox comboBox_SampleRate;
        private AudioChannelControl audioChannelControl1;
        private AudioChannelControl audioChannelControl8;
        private AudioChannelControl audioChannelControl7;
        private AudioChannelControl audioChannelControl6;
        private AudioChannelControl audioChannelControl5;
        private AudioChannelControl audioChannelControl4;
        private AudioChannelControl audioChannelControl3;
        private AudioChannelControl audioChannelControl2;
        private System.Windows.Forms.Label label13;
        private PreviewControl previewControl;
        /// <summary>
        /// Has no cancellation support. A recording is ended through mSerialRecorder.StopRecord
        /// instead of CancelAsync.
        /// </summary>
        private System.ComponentModel.BackgroundWorker mBackgroundWorker;
        /// <summary>
        /// The designer sets ReadBufferSize to 32768. PostUpdate replaces it with
        /// SerialRxBufferLength.
        /// </summary>
        private System.IO.Ports.SerialPort mSerialPort;
        /// <summary>
        /// WorkerSupportsCancellation is set in the designer. CancelAsync on this worker would
        /// throw without it.
        /// </summary>
        private System.ComponentModel.BackgroundWorker mBackgroundWorker_Process;
        private System.Windows.Forms.CheckBox checkBox_Playback;
        private System.Windows.Forms.Button button_Browse;
        private System.Windows.Forms.TextBox textBox_AudioFile;
        private System.ComponentModel.BackgroundWorker backgroundWorker_FileCopy;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.TrackBar trackBar_Volume;
        private System.Windows.Forms.Label label_Volume;
        private System.Windows.Forms.PictureBox pictureBox_Volume;
    }
}
