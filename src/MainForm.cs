/*
 * Drives a serial audio capture tool. At load it reads runtime and chip settings from JSON, fills
 * the form, watches for serial device hot-plug, and starts a local HTTPD that can serve playback
 * files. Pressing Record checks the port and audio settings and starts two BackgroundWorkers.
 * mBackgroundWorker drives the SerialRecorder, and PushRecordData lets incoming packets fill the
 * ring buffer. backgroundWorker_Process_DoWork drains that buffer, checks each packet's checksum,
 * length and sequence number, and writes the good payloads to a file. The two workers share
 * mRecordStarted and mRingBufferManager, and on close the current UI state is saved back to
 * Settings.json.
 */
using GarvoBex.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Timers;
using System.Windows.Forms;

namespace GarvoBex
{
    public partial class MainForm : Form, AudioInterface, AlarmInterface
    {
        /// <summary>
        /// Replaced as a whole, never edited in place, by LoadRtSettings and
        /// RebuildAndSaveRtSettings, so other code holding the old reference keeps a consistent
        /// snapshot.
        /// </summary>
        private RtSettings mSettings;               // runtime settings

        private ChipSettings mChipSettings;         // chip settings
        /// <summary>
        /// Stays false unless Chip.json parsed to a non-null object. PostUpdate then keeps the
        /// source group and the Record button disabled, and UpdateTitle leaves out the chip ID.
        /// </summary>
        private bool mChipSettingsLoaded;           // whether chip settings load successfully

        /// <summary>
        /// Looked up once in PostUpdate from the configured ChipID. ValidateSampleConfig reads its
        /// REF limits, which is safe because Record is only enabled when this is non-null.
        /// </summary>
        private ChipInfo mChipInfo;

        /// <summary>
        /// Started by the record worker once StartRecord succeeds. It is stopped, read one last
        /// time and reset in mBackgroundWorkerRunWorkerCompleted.
        /// </summary>
        private Stopwatch mStopwatch;               // to update record time

        /// <summary>
        /// Copy of the validated configuration, written by ValidateSampleConfig on the UI thread
        /// before the record worker starts and passed to Setup on that worker.
        /// </summary>
        private SampleConfig mSampleConfig;         // audio sample configuration

        /// <summary>
        /// Set when a hot-plug refresh arrives while the port list is open or disabled. The refresh
        /// then runs later, on DropDownClosed or in HandleRecordCleanUp.
        /// </summary>
        private bool mUpdateComListLater;           // flag of updating serial port list when drop down box is closed

        /// <summary>
        /// Volatile because the record worker writes it and the processing worker, the volume
        /// handlers and the UI read it without a lock. It is true only between a successful
        /// StartRecord and the return of Record.
        /// </summary>
        private volatile bool mRecordStarted;       // flag of record start

        /// <summary>
        /// Result of StartHttpd at load. If false, playback is dropped from a record after the user
        /// confirms.
        /// </summary>
        private bool mHttpdStarted;                 // flag of HTTPD start

        /// <summary>
        /// Created once with this form as its callback target and the designer's SerialPort.
        /// ValidateConnections must configure that port before each record.
        /// </summary>
        private SerialRecorder mSerialRecorder;

        /// <summary>
        /// Created in PostUpdate with the configured buffer length. Until then PushRecordData,
        /// PopRecordData and ClearRecordData would dereference null.
        /// </summary>
        private RingBufferManager mRingBufferManager;

        /// <summary>
        /// Next sequence number the processing worker expects. It is reset to 1 at the start of
        /// each record, and minus one it gives the "Total packets" in the summary.
        /// </summary>
        private uint mCurrentRecordSequenceNumber = 1;

        /// <summary>
        /// A System.Timers.Timer, so Elapsed runs on a thread-pool thread and must marshal to the
        /// UI through UpdateRecordTime.
        /// </summary>
        private System.Timers.Timer mProgressTimer;

        /// <summary>
        /// WMI watchers for PnP device arrival and removal. They are stopped in
        /// MainForm_FormClosing.
        /// </summary>
        private ManagementEventWatcher mComPortAttachWatcher;

        private ManagementEventWatcher mComPortDetachWatcher;

        /// <summary>
        /// Relative paths like this one and Chip.json resolve against the process current
        /// directory, not the executable's folder.
        /// </summary>
        private const string RtSettingsPath = "Settings.json";

        private const string ChipSettingsPath = "Chip.json";

        /// <summary>
        /// Folder under the current directory holding bin\httpd.exe, conf\httpd.conf and
        /// htdocs\media. StartHttpd, StopHttpd and the file-publishing code all build their paths
        /// from it.
        /// </summary>
        private const string ApachePath = "Apache24";

        /// <summary>
        /// Prefix of the httpd.conf line that StartHttpd rewrites so the server root points at the
        /// absolute Apache24 folder.
        /// </summary>
        private const string ApacheRootDef = "Define SRVROOT";

        /// <summary>
        /// Falls back to the form's current Text when the assembly has no title attribute or an
        /// empty one.
        /// </summary>
        public String AssemblyTitle
        {
            get
            {
                // Get all Title attributes on this assembly
                string title = Text;
                object[] attributes =
                    Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
                // If there is at least one Title attribute
                if (attributes.Length > 0)
                {
                    // Select the first one
                    AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)attributes[0];
                    // If it is not an empty string, return it
                    if (titleAttribute.Title != "")
                    {
                        title = titleAttribute.Title;
                    }
                }
                return title;
            }
        }

        public String AssemblyVersion
        {
            get
            {
                Version version = Assembly.GetExecutingAssembly().GetName().Version;
                return string.Format("v{0}.{1}.{2}", version.Major, version.Minor, version.Build);
            }
        }

        #region Delegates

        /// <summary>
        /// Delegate types used with Invoke/BeginInvoke to run these handlers on the UI thread when
        /// they are called from a worker, WMI or timer thread.
        /// </summary>
        private delegate SampleConfig HandleGetSampleConfigDelegate();

        private delegate void HandleRecordCleanUpDelegate();

        private delegate bool HandleRecordPrepareDelegate();

        private delegate void HandleUpdateLogDelegate(String log);

        private delegate void HandleUpdateRecordTimeDelegate();

        private delegate void HandleUpdateSerialPortComboBoxDelegate();

        #endregion

        #region Inits

        /// <summary>
        /// Builds the controls first, then the helper objects. Settings are loaded later, in
        /// MainForm_Load, because they need the handles and combo boxes to exist.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();

            InitializeProperties();
        }

        private void InitializeProperties()
        {
            // The one-second tick only refreshes the elapsed-time label and progress bar. Timing
            // itself comes from mStopwatch, so missed ticks do not skew the time shown.
            mProgressTimer = new System.Timers.Timer();
            mProgressTimer.Interval = 1000;
            mProgressTimer.Elapsed += mProgressTimerTick;

            mStopwatch = new Stopwatch();

            // The recorder receives the SerialPort instance, not its settings, so later changes
            // made by ValidateConnections are seen by the recorder.
            mSerialRecorder = new SerialRecorder(this, mSerialPort);

            // disable mouse wheel change combo box value
            ControlUtils.DisableMouseWheel(comboBox_ComPort);
            ControlUtils.DisableMouseWheel(comboBox_BaudRate);
            ControlUtils.DisableMouseWheel(comboBox_SampleRate);
            ControlUtils.DisableMouseWheel(comboBox_Format);
            ControlUtils.DisableMouseWheel(numericUpDown_Channels);

            // reset record progress
            progressBar.Value = 0;
            // Overrides the progress value and time text assigned in InitializeComponent, so the
            // form opens showing zero progress.
            label_TimeElapsed.Text = "00:00:00";
        }

        /// <summary>
        /// Loads Settings.json into mSettings. If the file is missing or fails to parse, defaults
        /// are used and written back, so the next start finds a file to edit. A failed save is only
        /// logged to the console.
        /// </summary>
        private void LoadRtSettings()
        {
            bool default_used = false;
            RtSettings json = null;

            if (File.Exists(RtSettingsPath))
            {
                try
                {
                    json = JsonUtils.LoadFromFile(RtSettingsPath, typeof(RtSettings)) as RtSettings;
                }
                catch (Exception e)
                {
                    default_used = true;
                    Console.WriteLine("Fail to load runtime setting file: {0}\n{1}\nUse default settings.", RtSettingsPath, e.Message);
                }
            }
            else
            {
                default_used = true;
                Console.WriteLine("No runtime setting file found, use default settings.");
            }

            // The default path stores a fresh default object, so the file on disk matches what the
            // form then uses.
            if (default_used)
            {
                json = new RtSettings();
                try
                {
                    JsonUtils.SaveToFile(RtSettingsPath, json);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Fail to save runtime setting file: {0}\n{1}", RtSettingsPath, e.Message);
                }
            }

            // The copy constructor leaves mSettings as a separate object from whatever the JSON
            // helper returned.
            mSettings = new RtSettings(json);
        }

        /// <summary>
        /// Writes mSettings to Settings.json, falling back to defaults if nothing was loaded yet.
        /// Failures go to the console only and never reach the user.
        /// </summary>
        private void SaveRtSettings()
        {
            if (mSettings == null)
            {
                mSettings = new RtSettings();
            }

            try
            {
                JsonUtils.SaveToFile(RtSettingsPath, mSettings);
            }
            catch (Exception e)
            {
                Console.WriteLine("Fail to save runtime setting file: {0}\n{1}", RtSettingsPath, e.Message);
            }
        }

        /// <summary>
        /// Reads Chip.json as a whole list of chip descriptions. A null result and an exception are
        /// both reported in the log and as an error alarm, and both leave mChipSettingsLoaded
        /// false.
        /// </summary>
        private void LoadChipSettings()
        {
            ChipSettings json = null;

            try
            {
                json = JsonUtils.LoadFromFile(ChipSettingsPath, typeof(ChipSettings)) as ChipSettings;
                if (json != null)
                {
                    mChipSettings = new ChipSettings(json);

                    mChipSettingsLoaded = true;
                }
                else
                {
                    UpdateLog("[ERROR] Fail to load chip settings {0}!\n", ChipSettingsPath);

                    HandleAlarm(AlarmLevel.Error, string.Format("Fail to load chip settings: {0}, please check it.", ChipSettingsPath));
                }
            }
            catch (Exception ex)
            {
                UpdateLog("[ERROR] Fail to load chip settings {0}!\n", ChipSettingsPath);

                HandleAlarm(AlarmLevel.Error, string.Format("Fail to load chip settings: {0}\n{1}\nPlease check it.", ChipSettingsPath, ex.Message));
            }
        }

        #endregion

        /// <summary>
        /// Builds "&lt;title&gt;_&lt;version&gt;", with " (&lt;ChipID&gt;)" appended once chip
        /// settings are loaded.
        /// </summary>
        private void UpdateTitle()
        {
            // Called from PreUpdate before mSettings exists. The && below short-circuits on
            // mChipSettingsLoaded, so mSettings is not dereferenced in that early call.
            string title = string.Format("{0}_{1}", AssemblyTitle, AssemblyVersion);

            // append chip ID if available
            if (mChipSettingsLoaded && !string.IsNullOrEmpty(mSettings.ChipID))
            {
                title = string.Format("{0} ({1})", title, mSettings.ChipID);
            }

            this.Text = title;
        }

        // pre setup, do it before settings are loaded
        private void PreUpdate()
        {
            UpdateTitle();

            this.Icon = Resources.Daltazo;

            richTextBox.Text = "";
        }

        /// <summary>
        /// Picks the IPv4 address used in published media links. Runs on the file-copy worker
        /// thread.
        /// </summary>
        private string GetIpAddress()
        {
            string ip_address = null;
            List<String> candidates = new List<String>();

            // collect local IPv4 addresses
            foreach (IPAddress address in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
            {
                if (address.AddressFamily == AddressFamily.InterNetwork)
                {
                    candidates.Add(address.ToString());
                }
            }

            // With one IPv4 address it is used directly. With several, the one saved last time
            // wins if it is still present, otherwise the first one in the DNS list.
            if (candidates.Count == 1)
            {
                ip_address = candidates[0];
            }
            else if (candidates.Count > 1)
            {
                // prefer the address used last time
                foreach (string candidate in candidates)
                {
                    if (string.Equals(candidate, mSettings.IpAddress))
                    {
                        ip_address = candidate;
                        break;
                    }
                }

                if (ip_address == null)
                {
                    ip_address = candidates[0];
                }
            }
            else
            {
                HandleAlarm(AlarmLevel.Error, "Fail to get local IP address!");
            }

            // Only a real address is stored in mSettings, so the loopback fallback below is never
            // persisted; with no address at all the links point at 127.0.0.1.
            if (ip_address != null)
            {
                mSettings.IpAddress = ip_address;
            }
            else
            {
                ip_address = "127.0.0.1";
            }

            return ip_address;
        }

        // post setup, do it after initialization, i.e. all members are created
        private void PostUpdate()
        {
            // Needs mSettings and mChipSettings, so it must run after LoadRtSettings and
            // LoadChipSettings. Setting combo selections and the channel count here fires their
            // change handlers, which recompute the data rate, sources and preview.
            SampleConfig config = mSettings.Config;

            // tune playback volume
            trackBar_Volume.Value = mSettings.PlaybackVolume;
            label_Volume.Text = trackBar_Volume.Value.ToString();

            // The ring buffer and serial RX buffer sizes come from settings and replace the
            // designer's fixed 32768-byte read buffer.
            mRingBufferManager = new RingBufferManager(mSettings.DataBufferLength);

            mSerialPort.ReadBufferSize = mSettings.SerialRxBufferLength;

            checkBox_Playback.Checked = (mSettings.TestMode == AudioTestMode.RecordAndPlay);
            textBox_AudioFile.Text = mSettings.PlaybackURL;

            // update title
            UpdateTitle();

            // get serial port list
            HandleUpdateSerialPortComboBox();
            // A saved port that is no longer attached falls back to the first listed port. With no
            // ports at all, nothing is selected and ValidateConnections later refuses to record.
            if (comboBox_ComPort.Items.Contains(mSettings.SerialPort))
            {
                comboBox_ComPort.SelectedItem = mSettings.SerialPort;
            }
            else
            {
                if (comboBox_ComPort.Items.Count > 0)
                {
                    comboBox_ComPort.SelectedIndex = 0;
                }
            }

            // register COM port detect event
            RegisterComPortDetectEvent();

            // Combo items are strings, so numeric settings are compared through ToString. An
            // unlisted saved value falls back to the first item, for example 19200 for the baud
            // rate.
            if (comboBox_BaudRate.Items.Contains(mSettings.SerialBaudRate.ToString()))
            {
                comboBox_BaudRate.SelectedItem = mSettings.SerialBaudRate.ToString();
            }
            else
            {
                comboBox_BaudRate.SelectedIndex = 0;
            }

            if (comboBox_SampleRate.Items.Contains(config.SampleRate.ToString()))
            {
                comboBox_SampleRate.SelectedItem = config.SampleRate.ToString();
            }
            else
            {
                comboBox_SampleRate.SelectedIndex = 0;
            }

            if (comboBox_Format.Items.Contains(config.Format.ToString()))
            {
                comboBox_Format.SelectedItem = config.Format.ToString();
            }
            else
            {
                comboBox_Format.SelectedIndex = 0;
            }

            // The channel spinner allows 3 to 9. A saved count outside that range, say 12, resets
            // to the minimum of 3 instead of being clamped to 9.
            if (config.ChannelCount >= numericUpDown_Channels.Minimum && config.ChannelCount <= numericUpDown_Channels.Maximum)
            {
                numericUpDown_Channels.Value = config.ChannelCount;
            }
            else
            {
                numericUpDown_Channels.Value = numericUpDown_Channels.Minimum;
            }

            // The Record button only becomes enabled in the branch below, where both the chip list
            // loaded and the configured ChipID was found in it.
            if (mChipSettingsLoaded)
            {
                mChipInfo = HandleGetChipInfo();
                if (mChipInfo != null)
                {
                    // All eight channel controls get a source from config.Channels[0..7], whatever
                    // the channel count, so Channels must hold at least eight entries.
                    int count = (int)this.numericUpDown_Channels.Value;
                    this.audioChannelControl1.Initialize(this, config.Channels[0], count);
                    this.audioChannelControl2.Initialize(this, config.Channels[1], count);
                    this.audioChannelControl3.Initialize(this, config.Channels[2], count);
                    this.audioChannelControl4.Initialize(this, config.Channels[3], count);
                    this.audioChannelControl5.Initialize(this, config.Channels[4], count);
                    this.audioChannelControl6.Initialize(this, config.Channels[5], count);
                    this.audioChannelControl7.Initialize(this, config.Channels[6], count);
                    this.audioChannelControl8.Initialize(this, config.Channels[7], count);

                    // enable UIs
                    this.groupBox_Sources.Enabled = true;
                    this.button_Record.Enabled = true;
                }
                else
                {
                    // An unknown ChipID leaves Record disabled, as set in the designer, so
                    // recording is impossible until Settings.json names a chip from Chip.json.
                    HandleAlarm(AlarmLevel.Fatal, "Invalid ChipID '{0}' in {1}, please check it.", mSettings.ChipID, RtSettingsPath);
                }
            }
            else
            {
                // disable UIs
                this.groupBox_Sources.Enabled = false;
                this.button_Record.Enabled = false;
            }
        }

        /// <summary>
        /// Rebuilds the serial port list from HwInfoUtils, keeping the current selection when it is
        /// still present. It runs on the UI thread only.
        /// </summary>
        private void HandleUpdateSerialPortComboBox()
        {
            ComboBox cmb = this.comboBox_ComPort;
            // The list is not touched while it is open or disabled. Disabled includes recording,
            // because the parent group box is then disabled. The refresh is deferred through
            // mUpdateComListLater.
            if (cmb.DroppedDown || !cmb.Enabled)
            {
                mUpdateComListLater = true;
                return;
            }

            bool found = false;
            string selected = (string)cmb.SelectedItem;

            // get COM port info
            List<String> portInfo = HwInfoUtils.GetSerialPortInfo();

            //
            // Suspend and Resume is to fix display issue after ComboBox item changed.
            //
            cmb.SuspendLayout();
            // An empty port list leaves the old items in place rather than clearing them, yet the
            // deferred flag is still cleared below.
            if (portInfo.Count > 0)
            {
                cmb.Items.Clear();
                foreach (string item in portInfo)
                {
                    cmb.Items.Add(item);

                    if (item.Equals(selected))
                    {
                        found = true;
                    }
                }

                if (found)
                {
                    cmb.SelectedItem = selected;
                }
                else
                {
                    cmb.SelectedIndex = 0;
                }
            }
            cmb.ResumeLayout();

            mUpdateComListLater = false;
        }

        /// <summary>
        /// WMI raises EventArrived on its own thread, so the refresh is marshalled synchronously
        /// onto the UI thread.
        /// </summary>
        private void ComPortDetectEvent(Object sender, EventArrivedEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new HandleUpdateSerialPortComboBoxDelegate(HandleUpdateSerialPortComboBox));
            }
            else
            {
                HandleUpdateSerialPortComboBox();
            }
        }

        /// <summary>
        /// Both watchers fire on any PnP device arrival or removal, not just serial ports, and
        /// every event triggers a full list refresh.
        /// </summary>
        private void RegisterComPortDetectEvent()
        {
            // attach
            mComPortAttachWatcher = new ManagementEventWatcher();
            // WITHIN 2 makes WMI poll every two seconds, so a newly plugged port can take up to
            // about two seconds to appear.
            WqlEventQuery attach_query = new WqlEventQuery("SELECT * FROM __InstanceCreationEvent WITHIN 2 WHERE TargetInstance ISA 'Win32_PnPEntity'");
            mComPortAttachWatcher.EventArrived += new EventArrivedEventHandler(this.ComPortDetectEvent);
            mComPortAttachWatcher.Query = attach_query;
            mComPortAttachWatcher.Start();

            // detach
            mComPortDetachWatcher = new ManagementEventWatcher();
            WqlEventQuery detach_query = new WqlEventQuery("SELECT * FROM __InstanceDeletionEvent WITHIN 2 WHERE TargetInstance ISA 'Win32_PnPEntity'");
            mComPortDetachWatcher.EventArrived += new EventArrivedEventHandler(this.ComPortDetectEvent);
            mComPortDetachWatcher.Query = detach_query;
            mComPortDetachWatcher.Start();
        }

        /// <summary>
        /// Copies the UI's port and baud choice into mSerialPort. It must run before the record
        /// worker starts, because the recorder uses the same port object.
        /// </summary>
        private bool ValidateConnections()
        {
            bool valid = true;

            if (comboBox_ComPort.SelectedItem != null)
            {
                int baud_rate;
                // Parses the combo's Text rather than its selection, so a typed baud rate not in
                // the list is accepted here.
                if (int.TryParse(comboBox_BaudRate.Text, out baud_rate))
                {
                    // get actual COM port number
                    string selected = comboBox_ComPort.SelectedItem.ToString();
                    // The combo shows a descriptive string. HwInfoUtils maps it back to the actual
                    // port name assigned to SerialPort.PortName.
                    mSerialPort.PortName = HwInfoUtils.GetSerialPortName(selected);
                    mSerialPort.BaudRate = baud_rate;

                    // use fixed configurations
                    mSerialPort.DataBits = mSettings.SerialDataBits;
                    mSerialPort.StopBits = mSettings.SerialStopBits;
                    mSerialPort.Parity = mSettings.SerialParity;

                    // RTS handshake is only ever switched on here. When the setting is off, the
                    // port keeps whatever handshake it already had.
                    if (mSettings.SerialHwFlowCtrl)
                    {
                        mSerialPort.Handshake = Handshake.RequestToSend;
                    }
                }
                else
                {
                    valid = false;

                    HandleAlarm(AlarmLevel.Warning, "Invalid baudrate, please check it.");
                }
            }
            else
            {
                valid = false;

                HandleAlarm(AlarmLevel.Warning, "Please select serial port first.");
            }

            return valid;
        }

        /// <summary>
        /// Builds a SampleConfig from the UI and rejects it if it cannot be parsed, would exceed
        /// the usable serial bandwidth, or has bad sources. Only a config that passes every check
        /// is copied into mSampleConfig for the record worker.
        /// </summary>
        private bool ValidateSampleConfig()
        {
            long baudrate;

            // The baud rate is parsed again here, as a long, because this check can be reached
            // with a value ValidateConnections never saw.
            if (!long.TryParse(comboBox_BaudRate.Text, out baudrate))
            {
                HandleAlarm(AlarmLevel.Error, "Invalid baudrate, please check it.");
                return false;
            }

            // parse sample configuration
            SampleConfig config = new SampleConfig();
            try
            {
                config.DeviceType = mSettings.Config.DeviceType;
                // Sample rate comes from the typed Text, but Format uses SelectedItem. A null
                // selection throws, and the catch turns that into an error alarm.
                config.SampleRate = uint.Parse(comboBox_SampleRate.Text);
                config.Format = (PcmFormat)Enum.Parse(typeof(PcmFormat), comboBox_Format.SelectedItem.ToString());
                config.ChannelCount = (ushort)numericUpDown_Channels.Value;
            }
            catch (Exception ex)
            {
                HandleAlarm(AlarmLevel.Error, "Invalid audio parameters: " + ex.Message);
                return false;
            }

            // calculate with the data rate threshold
            float stop = 0;
            // Stop bits other than One, OnePointFive and Two (for example None) add no stop time
            // to the frame.
            switch (mSettings.SerialStopBits)
            {
                case StopBits.One:
                    stop = 1.0f;
                    break;
                case StopBits.OnePointFive:
                    stop = 1.5f;
                    break;
                case StopBits.Two:
                    stop = 2.0f;
                    break;
                default: break;
            }

            // Each frame is one start bit plus data bits plus stop bits, and only the data bits
            // carry payload. At 2000000 baud with 8 data bits and 1 stop bit: 2000000*8/10/8/1000
            // = 200 bytes per ms, i.e. 200 KB/s with KB = 1000 bytes. A threshold of 80 would then
            // cap the data rate at 160.
            double baud_byte_per_ms = baudrate * mSettings.SerialDataBits / (1.0f + mSettings.SerialDataBits + stop) / 8.0f / 1000.0f;
            double baud_byte_per_ms_limit = baud_byte_per_ms * mSettings.DataRateThreshold / 100.0f;

            uint data_rate = AudioUtils.GetDataRate(config.Format, config.ChannelCount, config.SampleRate);
            // Integer division truncates, so 160999 bytes/s counts as 160 KB/s and just passes a
            // limit of 160.0.
            uint data_rate_kb = data_rate / 1000;
            if (data_rate_kb > baud_byte_per_ms_limit)
            {
                HandleAlarm(AlarmLevel.Warning, "Data rate exceeds the baudrate limit ({0} KB/s), please adjust the settings.", Math.Round(baud_byte_per_ms_limit, 1));
                return false;
            }

            // parse sampling source
            switch (config.ChannelCount)
            {
                // With N channels only the first N-1 sources are read from the controls. The
                // remaining entry keeps whatever new SampleConfig() put there.
                case 3:
                    config.Channels[0] = (uint)this.audioChannelControl1.Source;
                    config.Channels[1] = (uint)this.audioChannelControl2.Source;
                    break;
                case 4:
                    config.Channels[0] = (uint)this.audioChannelControl1.Source;
                    config.Channels[1] = (uint)this.audioChannelControl2.Source;
                    config.Channels[2] = (uint)this.audioChannelControl3.Source;
                    break;
                case 5:
                    config.Channels[0] = (uint)this.audioChannelControl1.Source;
                    config.Channels[1] = (uint)this.audioChannelControl2.Source;
                    config.Channels[2] = (uint)this.audioChannelControl3.Source;
                    config.Channels[3] = (uint)this.audioChannelControl4.Source;
                    break;
                case 6:
                    config.Channels[0] = (uint)this.audioChannelControl1.Source;
                    config.Channels[1] = (uint)this.audioChannelControl2.Source;
                    config.Channels[2] = (uint)this.audioChannelControl3.Source;
                    config.Channels[3] = (uint)this.audioChannelControl4.Source;
                    config.Channels[4] = (uint)this.audioChannelControl5.Source;
                    break;
                case 7:
                    config.Channels[0] = (uint)this.audioChannelControl1.Source;
                    config.Channels[1] = (uint)this.audioChannelControl2.Source;
                    config.Channels[2] = (uint)this.audioChannelControl3.Source;
                    config.Channels[3] = (uint)this.audioChannelControl4.Source;
                    config.Channels[4] = (uint)this.audioChannelControl5.Source;
                    config.Channels[5] = (uint)this.audioChannelControl6.Source;
                    break;
                case 8:
                    config.Channels[0] = (uint)this.audioChannelControl1.Source;
                    config.Channels[1] = (uint)this.audioChannelControl2.Source;
                    config.Channels[2] = (uint)this.audioChannelControl3.Source;
                    config.Channels[3] = (uint)this.audioChannelControl4.Source;
                    config.Channels[4] = (uint)this.audioChannelControl5.Source;
                    config.Channels[5] = (uint)this.audioChannelControl6.Source;
                    config.Channels[6] = (uint)this.audioChannelControl7.Source;
                    break;
                case 9:
                    config.Channels[0] = (uint)this.audioChannelControl1.Source;
                    config.Channels[1] = (uint)this.audioChannelControl2.Source;
                    config.Channels[2] = (uint)this.audioChannelControl3.Source;
                    config.Channels[3] = (uint)this.audioChannelControl4.Source;
                    config.Channels[4] = (uint)this.audioChannelControl5.Source;
                    config.Channels[5] = (uint)this.audioChannelControl6.Source;
                    config.Channels[6] = (uint)this.audioChannelControl7.Source;
                    config.Channels[7] = (uint)this.audioChannelControl8.Source;
                    break;
                default: break;
            }

            // validate source configuration
            int ref_count = 0;
            List<uint> srcs = new List<uint>();
            // Checks the N-1 configurable channels in order and stops at the first channel with no
            // valid source; the alarm numbers channels from 1. REF sources are counted, and all
            // sources are collected for the duplicate test that follows.
            for (int channel = 0; channel < (config.ChannelCount - 1); channel++)
            {
                uint src = config.Channels[channel];

                // check 'none' source
                if (!AudioUtils.IsSourceValid(src))
                {
                    HandleAlarm(AlarmLevel.Warning, "Please specify audio source for channel {0}#", channel + 1);

                    return false;
                }

                // check REF count
                if (AudioUtils.IsRef(src))
                {
                    ref_count++;
                }

                // check duplicate source within normal audio channels
                srcs.Add(src);
            }

            // check duplicate source
            if (srcs.GroupBy(i => i).Where(g => g.Count() > 1).Count() > 0)
            {
                // Any source appearing on two or more channels fails, REF sources included, since
                // every checked channel went into srcs.
                HandleAlarm(AlarmLevel.Warning, "Unsupported redundant audio source for multiple channels.");
                return false;
            }

            // check REF count
            if (ref_count < mChipInfo.MinRefNum ||
                ref_count > mChipInfo.MaxRefNum)
            {
                // For example, with MinRefNum 1 and MaxRefNum 2, zero or three REF channels are
                // rejected.
                HandleAlarm(AlarmLevel.Warning, "Unsupported REF channel count {0}, valid count ranges from {1} to {2}.",
                            ref_count, mChipInfo.MinRefNum, mChipInfo.MaxRefNum);
                return false;
            }

            // Stored as a copy, so later edits to the local config cannot reach the worker.
            mSampleConfig = new SampleConfig(config);

            return true;
        }

        /// <summary>
        /// Linear search of the loaded chip list for the first entry whose ChipID equals the
        /// configured one exactly (case-sensitive). Returns null when none matches.
        /// </summary>
        public ChipInfo HandleGetChipInfo()
        {
            ChipInfo info = null;

            string chip_id = mSettings.ChipID;
            for (int i = 0; i < mChipSettings.Count; ++i)
            {
                if (string.Equals(chip_id, mChipSettings[i].ChipID))
                {
                    info = mChipSettings[i];
                    break;
                }
            }

            return info;
        }

        public ChipInfo GetChipInfo()
        {
            return mChipInfo;
        }

        /// <summary>
        /// Reads the current UI state without validation. Unlike ValidateSampleConfig it copies all
        /// eight sources whatever the channel count, and it throws if no sample rate or format item
        /// is selected.
        /// </summary>
        public SampleConfig HandleGetSampleConfig()
        {
            // parse sample configuration
            SampleConfig config = new SampleConfig
            {
                DeviceType = mSettings.Config.DeviceType,
                SampleRate = uint.Parse(comboBox_SampleRate.SelectedItem.ToString()),
                Format = (PcmFormat)Enum.Parse(typeof(PcmFormat), comboBox_Format.SelectedItem.ToString()),
                ChannelCount = (ushort)numericUpDown_Channels.Value
            };

            // parse sampling source
            config.Channels[0] = (uint)this.audioChannelControl1.Source;
            config.Channels[1] = (uint)this.audioChannelControl2.Source;
            config.Channels[2] = (uint)this.audioChannelControl3.Source;
            config.Channels[3] = (uint)this.audioChannelControl4.Source;
            config.Channels[4] = (uint)this.audioChannelControl5.Source;
            config.Channels[5] = (uint)this.audioChannelControl6.Source;
            config.Channels[6] = (uint)this.audioChannelControl7.Source;
            config.Channels[7] = (uint)this.audioChannelControl8.Source;

            return config;
        }

        /// <summary>
        /// Callers on worker threads, such as the processing worker, get the config built
        /// synchronously on the UI thread.
        /// </summary>
        public SampleConfig GetSampleConfig()
        {
            if (this.InvokeRequired)
            {
                return Invoke(new HandleGetSampleConfigDelegate(HandleGetSampleConfig)) as SampleConfig;
            }

            return HandleGetSampleConfig();
        }

        public RtSettings GetRtSettings()
        {
            return mSettings;
        }

        /// <summary>
        /// Gives the preview control the current UI configuration. Called whenever the channel
        /// count changes.
        /// </summary>
        public void UpdatePreview()
        {
            SampleConfig config = GetSampleConfig();

            previewControl.UpdatePreview(config);
        }

        /// <summary>
        /// Shows the data rate in units of 1000 bytes per second and keeps the exact value in the
        /// text box's Tag. A parse failure raises an error alarm and leaves the old text.
        /// </summary>
        public void UpdateDataRate()
        {
            try
            {
                // calculate data rate
                uint sample_rate = uint.Parse(comboBox_SampleRate.SelectedItem.ToString());
                ushort channels = (ushort)numericUpDown_Channels.Value;
                long data_rate = AudioUtils.GetDataRate((PcmFormat)Enum.Parse(typeof(PcmFormat), comboBox_Format.SelectedItem.ToString()), channels, sample_rate);

                textBox_DataRate.Text = (data_rate / 1000).ToString();
                textBox_DataRate.Tag = data_rate;
            }
            catch (Exception ex)
            {
                HandleAlarm(AlarmLevel.Error, "Invalid audio parameters: " + ex.Message);
            }
        }

        /// <summary>
        /// Uses BeginInvoke, so a worker calling this overload does not wait for the text to be
        /// appended.
        /// </summary>
        public void UpdateLog(String log)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new HandleUpdateLogDelegate(HandleUpdateLog), log);
            }
            else
            {
                HandleUpdateLog(log);
            }
        }

        /// <summary>
        /// The formatting overload uses a blocking Invoke and swallows any exception, so logging
        /// from a worker cannot fail the caller, even during shutdown.
        /// </summary>
        public void UpdateLog(String format, params object[] objects)
        {
            string log = string.Format(format, objects);
            try
            {
                if (this.InvokeRequired)
                {
                    Invoke(new HandleUpdateLogDelegate(HandleUpdateLog), log);
                }
                else
                {
                    HandleUpdateLog(log);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Always reports success. RecordPrepare only marshals this call onto the UI thread.
        /// </summary>
        private bool HandleRecordPrepare()
        {
            return true;
        }

        /// <summary>
        /// Runs the serial port refresh that was deferred while recording had the connection
        /// controls disabled.
        /// </summary>
        private void HandleRecordCleanUp()
        {
            // update com list when drop down list closed
            if (mUpdateComListLater)
            {
                HandleUpdateSerialPortComboBox();
            }
        }

        public bool RecordPrepare()
        {
            bool success;

            if (this.InvokeRequired)
            {
                success = (bool)Invoke(new HandleRecordPrepareDelegate(HandleRecordPrepare));
            }
            else
            {
                success = HandleRecordPrepare();
            }

            return success;
        }

        public void RecordCleanUp()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new HandleRecordCleanUpDelegate(HandleRecordCleanUp));
            }
            else
            {
                HandleRecordCleanUp();
            }
        }

        /// <summary>
        /// Adds received bytes to the ring buffer that the processing worker drains. It returns
        /// whatever RingBufferManager.Write reports.
        /// </summary>
        public bool PushRecordData(byte[] data, int count)
        {
            return mRingBufferManager.Write(data, 0, count);
        }

        public bool PopRecordData(out RecordData data)
        {
            return mRingBufferManager.Read(out data);
        }

        public void ClearRecordData()
        {
            mRingBufferManager.Clear();
        }

        /// <summary>
        /// Both overloads pass this form to AlarmUtils along with the level and text, so alarm
        /// handling is centralised there.
        /// </summary>
        public void HandleAlarm(AlarmLevel level, String text)
        {
            AlarmUtils.HandleAlarm(this, level, text);
        }

        public void HandleAlarm(AlarmLevel level, String format, params object[] objects)
        {
            AlarmUtils.HandleAlarm(this, level, format, objects);
        }

        /// <summary>
        /// Enables exactly the controls for the configurable channels, one fewer than the channel
        /// count. For example, 5 channels enable controls 1 to 4 and disable 5 to 8.
        /// </summary>
        private void UpdateSources()
        {
            int channels = (int)numericUpDown_Channels.Value;

            // Everything is disabled first, so each case only has to list what it turns on. A
            // count outside 2 to 9 leaves every control disabled.
            audioChannelControl1.Enabled = false;
            audioChannelControl2.Enabled = false;
            audioChannelControl3.Enabled = false;
            audioChannelControl4.Enabled = false;
            audioChannelControl5.Enabled = false;
            audioChannelControl6.Enabled = false;
            audioChannelControl7.Enabled = false;
            audioChannelControl8.Enabled = false;

            switch (channels)
            {
                case 2:
                    audioChannelControl1.Enabled = true;
                    break;
                case 3:
                    audioChannelControl1.Enabled = true;
                    audioChannelControl2.Enabled = true;
                    break;
                case 4:
                    audioChannelControl1.Enabled = true;
                    audioChannelControl2.Enabled = true;
                    audioChannelControl3.Enabled = true;
                    break;
                case 5:
                    audioChannelControl1.Enabled = true;
                    audioChannelControl2.Enabled = true;
                    audioChannelControl3.Enabled = true;
                    audioChannelControl4.Enabled = true;
                    break;
                case 6:
                    audioChannelControl1.Enabled = true;
                    audioChannelControl2.Enabled = true;
                    audioChannelControl3.Enabled = true;
                    audioChannelControl4.Enabled = true;
                    audioChannelControl5.Enabled = true;
                    break;
                case 7:
                    audioChannelControl1.Enabled = true;
                    audioChannelControl2.Enabled = true;
                    audioChannelControl3.Enabled = true;
                    audioChannelControl4.Enabled = true;
                    audioChannelControl5.Enabled = true;
                    audioChannelControl6.Enabled = true;
                    break;
                case 8:
                    audioChannelControl1.Enabled = true;
                    audioChannelControl2.Enabled = true;
                    audioChannelControl3.Enabled = true;
                    audioChannelControl4.Enabled = true;
                    audioChannelControl5.Enabled = true;
                    audioChannelControl6.Enabled = true;
                    audioChannelControl7.Enabled = true;
                    break;
                case 9:
                    audioChannelControl1.Enabled = true;
                    audioChannelControl2.Enabled = true;
                    audioChannelControl3.Enabled = true;
                    audioChannelControl4.Enabled = true;
                    audioChannelControl5.Enabled = true;
                    audioChannelControl6.Enabled = true;
                    audioChannelControl7.Enabled = true;
                    audioChannelControl8.Enabled = true;
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Prefixes each entry with a local timestamp and appends it. AppendText raises
        /// TextChanged, which scrolls the box to the end. The raw text also goes to the console.
        /// </summary>
        private void HandleUpdateLog(String log)
        {
            richTextBox.AppendText(string.Format("[{0}] {1}\n", GetTimeStamp(), log));

            Console.WriteLine(log);
        }

        /// <summary>
        /// Locks or unlocks the inputs a record depends on. Disabling groupBox_Settings also
        /// disables the nested source group and its channel controls.
        /// </summary>
        private void UpdateStatus(bool enable)
        {
            this.groupBox_Connection.Enabled = enable;
            this.groupBox_Settings.Enabled = enable;
            this.checkBox_Playback.Enabled = enable;
            this.textBox_AudioFile.Enabled = enable;
            this.button_Browse.Enabled = enable;
        }

        private string GetTimeStamp()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// Hours are not wrapped, so 3725000 ms shows as 01:02:05 and 100 hours shows as 100:00:00.
        /// </summary>
        private void HandleUpdateRecordTime()
        {
            long elapsedMs = mStopwatch.ElapsedMilliseconds;   // in ms
            long hours = elapsedMs / (1000 * 60 * 60);
            long minutes = (elapsedMs / (1000 * 60)) % 60;
            long seconds = (elapsedMs / 1000) % 60;

            label_TimeElapsed.Text = string.Format("{0:D2}:{1:D2}:{2:D2}", hours, minutes, seconds);

            // The bar sweeps once per 61 seconds: 30 s gives 30*100/60 = 50, 60 s gives 100, and
            // 61 s wraps to 0. The clamp keeps the value within the bar's 0 to 100 range.
            int percent = (int)((elapsedMs / 1000) % 61 * 100 / 60);
            progressBar.Value = (percent < 0) ? 0 : (percent > 100) ? 100 : percent;
            progressBar.Refresh();
        }

        /// <summary>
        /// Called from the timer thread and from the completed handler. Any exception from the
        /// marshalled update is swallowed, so a late tick does not raise out of the timer callback.
        /// </summary>
        private void UpdateRecordTime()
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new HandleUpdateRecordTimeDelegate(HandleUpdateRecordTime));
                }
                else
                {
                    HandleUpdateRecordTime();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The record worker needs the slider value, so it is read on the UI thread through a
        /// blocking Invoke that captures the local variable.
        /// </summary>
        private int GetVolume()
        {
            int volume = 0;

            if (this.InvokeRequired)
            {
                this.Invoke(new Action(() =>
                {
                    volume = this.trackBar_Volume.Value;
                }));
            }
            else
            {
                volume = this.trackBar_Volume.Value;
            }

            return volume;
        }

        /// <summary>
        /// Duration makes the span non-negative, so the result is the same whichever side of now
        /// lastTime falls.
        /// </summary>
        private double GetElapsedSeconds(System.DateTime lastTime)
        {
            return (lastTime - DateTime.Now).Duration().TotalSeconds;
        }

        /// <summary>
        /// Builds new settings from a copy and swaps them in only at the end. If any step throws,
        /// all UI changes are dropped and the previous settings are saved unchanged.
        /// </summary>
        private void RebuildAndSaveRtSettings()
        {
            RtSettings new_settings = new RtSettings(mSettings);

            try
            {
                if (comboBox_ComPort.SelectedItem != null)
                {
                    new_settings.SerialPort = comboBox_ComPort.SelectedItem.ToString();
                }
                else
                {
                    new_settings.SerialPort = "";
                }

                // Uses SelectedItem, not Text. A typed baud rate with no selected item throws
                // here, so that session's settings are not kept.
                new_settings.SerialBaudRate = int.Parse(comboBox_BaudRate.SelectedItem.ToString());

                new_settings.Config = GetSampleConfig();
                new_settings.TestMode = checkBox_Playback.Checked ? AudioTestMode.RecordAndPlay : AudioTestMode.RecordOnly;

                new_settings.PlaybackURL = textBox_AudioFile.Text;
                new_settings.PlaybackVolume = trackBar_Volume.Value;

                mSettings = new RtSettings(new_settings);
            }
            catch (Exception e)
            {
                Console.WriteLine("Rebuild RtSettings fail: " + e.Message);
            }

            // save runtime settings
            SaveRtSettings();
        }

        /// <summary>
        /// Places a chosen audio file under htdocs\media so the HTTPD can serve it. Returns false
        /// without an alarm when the source file does not exist.
        /// </summary>
        private bool CheckAndCopyAudioFile(string filepath)
        {
            // Unlike the HTTPD paths, this one is made absolute from the current directory, so the
            // directory comparison below works on full paths.
            string media_root = Path.Combine(Environment.CurrentDirectory, ApachePath, "htdocs", "media");

            if (!File.Exists(filepath))
            {
                return false;
            }

            if (!Directory.Exists(media_root))
            {
                try
                {
                    Directory.CreateDirectory(media_root);
                }
                catch (Exception ex)
                {
                    this.HandleAlarm(AlarmLevel.Error, "Fail to create HTTPD media directory {0}, please check it!\n{1}", media_root, ex.Message);
                    return false;
                }
            }

            // whether need to copy file
            if (!string.Equals(Path.GetDirectoryName(filepath), media_root))
            {
                // Files from different folders with the same name land on the same target. The
                // copy overwrites, so the last one published wins.
                string target = Path.Combine(media_root, Path.GetFileName(filepath));

                try
                {
                    FileInfo source = new FileInfo(filepath);
                    source.CopyTo(target, true);
                }
                catch (Exception e)
                {
                    this.HandleAlarm(AlarmLevel.Error, "Fail to copy file {0} to HTTPD root {1}, please check it!\n{2}", filepath, target, e.Message);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Runs the stop and uninstall commands through a hidden cmd.exe. It blocks the calling
        /// thread, the UI thread in both callers, for about three seconds per attempt. A missing
        /// executable is only logged to the console.
        /// </summary>
        private void StopHttpd()
        {
            // This is a relative path that resolves against the process current directory.
            string httpd_cmd = Path.Combine(ApachePath, "bin", "httpd.exe");
            if (!File.Exists(httpd_cmd))
            {
                Console.WriteLine("HTTPD {0} does not exist, please check it!", httpd_cmd);
                return;
            }

            // stop HTTPD
            bool success = true;
            // Up to three attempts. The loop ends early only when no attempt has thrown, and a
            // command that runs but fails is not detected.
            for (int i = 0; i < 3; i++)
            {
                Process process = new Process();
                try
                {
                    process.StartInfo.FileName = "cmd.exe";
                    process.StartInfo.RedirectStandardInput = true;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.UseShellExecute = false;
                    process.Start();
                    // The sleeps give each command time to finish before the next is sent and the
                    // shell is closed.
                    process.StandardInput.WriteLine("{0} -k stop", httpd_cmd);
                    Thread.Sleep(2000);
                    process.StandardInput.WriteLine("{0} -k uninstall", httpd_cmd);
                    Thread.Sleep(1000);
                    process.Close();
                }
                catch
                {
                    success = false;
                }
                finally
                {
                    try
                    {
                        process.Close();
                    }
                    catch
                    {
                    }
                }

                if (success)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Points httpd.conf at the absolute HTTPD root, then installs and starts the server
        /// through cmd.exe. Returns false, after raising an alarm, if a file is missing, the config
        /// cannot be rewritten, or a process step throws.
        /// </summary>
        private bool StartHttpd()
        {
            // config info
            string apache_root = Path.Combine(Environment.CurrentDirectory, ApachePath);

            string httpd_cmd = Path.Combine(ApachePath, "bin", "httpd.exe");
            string httpd_config = Path.Combine(ApachePath, "conf", "httpd.conf");
            // The temp copy is read instead of the real file, so the real file is free to be
            // recreated below.
            string httpd_config_temp = Path.Combine(ApachePath, "conf", ".httpd.conf");

            if (!File.Exists(httpd_cmd))
            {
                HandleAlarm(AlarmLevel.Error, "HTTPD {0} does not exist, please check it!", httpd_cmd);
                return false;
            }

            if (!File.Exists(httpd_config))
            {
                HandleAlarm(AlarmLevel.Error, "HTTPD config file {0} does not exist, please check it!", httpd_config);
                return false;
            }

            // stop HTTPD first
            StopHttpd();

            // update config file
            try
            {
                // Any line starting with the SRVROOT prefix is replaced by a definition pointing
                // at "<current directory>\Apache24". If such a line already has exactly that
                // value, reading stops early. The partial list is harmless then, because nothing
                // is written back.
                bool update_needed = true;

                FileInfo src_file = new FileInfo(httpd_config);

                // set changes to the temp file
                FileInfo tmp_file = src_file.CopyTo(httpd_config_temp, true);

                // define 'SRVROOT' to HTTPD root
                string srv_root_def = string.Format("{0} \"{1}\"", ApacheRootDef, apache_root);

                List<String> strList = new List<String>();

                // Reading from the temp copy lets the StreamReader be disposed before CreateText
                // truncates the source file.
                using (StreamReader sr = tmp_file.OpenText())
                {
                    // read from source file, replace what's required, write the rest unchanged
                    String s = "";
                    while ((s = sr.ReadLine()) != null)
                    {
                        if (s.StartsWith(ApacheRootDef))
                        {
                            if (string.Equals(s, srv_root_def))
                            {
                                // already set, then no need to update & write back
                                update_needed = false;
                                break;
                            }
                            else
                            {
                                s = srv_root_def;
                            }
                        }

                        strList.Add(s);
                    }
                }

                // delete temp file
                tmp_file.Delete();

                // write back to source file
                if (update_needed)
                {
                    using (StreamWriter sw = src_file.CreateText())
                    {
                        foreach (String t in strList)
                        {
                            if (t != null)
                            {
                                sw.WriteLine(t);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                this.HandleAlarm(AlarmLevel.Error, "Fail to update HTTPD config file {0}: {1}!", httpd_config, e.Message);
                return false;
            }

            bool success = true;
            string fail_reason = null;

            // Waits about three seconds per attempt. Success here means only that no exception was
            // thrown while driving the shell.
            for (int i = 0; i < 3; i++)
            {
                Process process = new Process();
                try
                {
                    process.StartInfo.FileName = "cmd.exe";
                    process.StartInfo.RedirectStandardInput = true;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.UseShellExecute = false;
                    process.Start();
                    process.StandardInput.WriteLine("{0} -k install", httpd_cmd);
                    Thread.Sleep(1000);
                    process.StandardInput.WriteLine("{0} -k start", httpd_cmd);
                    Thread.Sleep(2000);
                }
                catch (Exception e)
                {
                    success = false;
                    if (fail_reason == null)
                    {
                        fail_reason = e.Message;
                    }
                }
                finally
                {
                    try
                    {
                        process.Close();
                    }
                    catch
                    {
                    }
                }

                if (success)
                {
                    break;
                }
            }

            // fail_reason holds the message of the first exception seen across the attempts.
            if (!success)
            {
                this.HandleAlarm(AlarmLevel.Error, "Fail to start HTTPD: {0}!", fail_reason);
            }

            return success;
        }

        #region EventHandlers

        /// <summary>
        /// The order matters. The title and log are set before settings exist, PostUpdate needs
        /// both settings files, and the HTTPD starts last. That start blocks the UI for several
        /// seconds through the stop and start sleeps.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            // setup title, icon and log
            PreUpdate();

            // load Runtime Settings, ignore result
            LoadRtSettings();

            // load Chip Settings, ignore result
            LoadChipSettings();

            // setup UI
            PostUpdate();

            // try to start HTTPD
            mHttpdStarted = StartHttpd();
        }

        /// <summary>
        /// Sample rate and format changes only affect the data rate. Sources and preview depend on
        /// the channel count alone.
        /// </summary>
        private void comboBox_SampleRate_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateDataRate();
        }

        private void comboBox_Format_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateDataRate();
        }

        /// <summary>
        /// The channel count changes the data rate, which channel controls are enabled, and the
        /// preview.
        /// </summary>
        private void numericUpDown_Channels_ValueChanged(object sender, EventArgs e)
        {
            UpdateDataRate();
            UpdateSources();
            UpdatePreview();
        }

        /// <summary>
        /// The button text is the state: "Record" starts a session and "Stop" stops one. The text
        /// is restored to "Record" by the record worker's completed handler, or directly here when
        /// no worker is running.
        /// </summary>
        private void button_Record_Click(object sender, EventArgs e)
        {
            // The time display is reset before validation, so even a rejected attempt clears the
            // previous session's time.
            if (string.Equals(button_Record.Text, "Record"))
            {
                // reset progress bar
                progressBar.Value = 0;
                label_TimeElapsed.Text = "00:00:00";

                // validate connections
                if (!ValidateConnections())
                {
                    return;
                }

                // validate audio configuration
                if (!ValidateSampleConfig())
                {
                    return;
                }

                // last record is being saved
                if (mBackgroundWorker_Process.IsBusy)
                {
                    // The processing worker can still be busy after the record worker ends,
                    // because it only stops once cancelled. A new record must wait for it.
                    UpdateLog("[WARN] Last record being saved, please wait until it is finished");
                    return;
                }

                // start to record
                if (!mBackgroundWorker.IsBusy)
                {
                    // Stays null, and the recorder gets no playback URL, when playback is
                    // unchecked, the path is empty, or the user accepts recording without the
                    // HTTPD.
                    string play_url = null;

                    if (checkBox_Playback.Checked && !string.IsNullOrEmpty(textBox_AudioFile.Text))
                    {
                        if (mHttpdStarted)
                        {
                            play_url = textBox_AudioFile.Text;
                        }
                        else
                        {
                            const string msg = @"HTTPD not started, playback will be ignored, confirm to continue.";
                            if (ConfirmDialog.Show(this, msg, "Warning") != DialogResult.OK)
                            {
                                return;
                            }
                        }
                    }

                    // Both workers start together. The processing worker spins until
                    // mRecordStarted is set, so its start order relative to the record worker does
                    // not matter.
                    button_Record.Text = "Stop";
                    mBackgroundWorker.RunWorkerAsync(play_url);
                    mBackgroundWorker_Process.RunWorkerAsync();
                    UpdateLog("[INFO] Record start...");

                    // update time elapsed
                    mProgressTimer.Start();

                    //  disable UIs
                    UpdateStatus(false);
                }
                else
                {
                    UpdateLog("[WARN] Record is ongoing, please wait until it is finished");
                }
            }
            else
            {
                // While the record worker runs, only a stop request is sent. Button and UI
                // restoration wait for mBackgroundWorkerRunWorkerCompleted.
                if (mBackgroundWorker.IsBusy)
                {
                    mSerialRecorder.StopRecord();
                }
                else
                {
                    button_Record.Text = "Record";

                    // enable UIs
                    UpdateStatus(true);
                }

                // Cancelling makes the processing worker leave its loop, close the file and log
                // the summary.
                if (mBackgroundWorker_Process.IsBusy)
                {
                    mBackgroundWorker_Process.CancelAsync();
                }
            }
        }

        private void mProgressTimerTick(object sender, ElapsedEventArgs e)
        {
            UpdateRecordTime();
        }

        /// <summary>
        /// Sends the slider value to the device while a record is running. This Elapsed handler
        /// reads the slider directly from the timer's thread.
        /// </summary>
        private void mPlaybackVolumeTuneTimerTick(object sender, ElapsedEventArgs e)
        {
            if (mRecordStarted)
            {
                mSerialRecorder.TunePlaybackVolume(this.trackBar_Volume.Value, false);
            }
        }

        /// <summary>
        /// Runs on the worker thread. It drives the recorder through Prepare, Query, Setup, volume,
        /// StartRecord and the blocking Record call. The first failing step's status goes into
        /// e.Result and ends the work.
        /// </summary>
        private void mBackgroundWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            PrivevioStatus status;
            String url = null;
            RecordInterface record_intf = mSerialRecorder;

            if (e.Argument != null)
            {
                url = e.Argument as string;
            }

            // If any step before StartRecord fails, mRecordStarted is never set. The processing
            // worker keeps waiting until the completed handler cancels it, and it returns without
            // creating a file.
            status = record_intf.Prepare();
            if (status != PrivevioStatus.Success)
            {
                e.Result = status;
                return;
            }

            status = record_intf.Query();
            if (status != PrivevioStatus.Success)
            {
                e.Result = status;
                return;
            }

            status = record_intf.Setup(mSampleConfig, url);
            if (status != PrivevioStatus.Success)
            {
                e.Result = status;
                return;
            }

            // This status is overwritten by the next assignment, so a volume failure does not stop
            // the record.
            status = record_intf.TunePlaybackVolume(GetVolume(), true);

            status = record_intf.StartRecord();
            if (status != PrivevioStatus.Success)
            {
                e.Result = status;
                return;
            }
            else
            {
                // Set only after StartRecord succeeds and cleared when Record returns, whether it
                // succeeded or not. The processing worker and volume handlers watch this flag.
                mRecordStarted = true;

                mStopwatch.Start();

                status = record_intf.Record();
                if (status != PrivevioStatus.Success)
                {
                    e.Result = status;
                }

                mRecordStarted = false;
            }
        }

        /// <summary>
        /// Runs on the UI thread after the record worker ends, whether stopped, failed or finished.
        /// It cleans up the recorder, freezes the time display, cancels the processing worker and
        /// unlocks the UI. Any exception is swallowed.
        /// </summary>
        private void mBackgroundWorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            RecordInterface record_intf = mSerialRecorder;

            try
            {
                record_intf.CleanUp();

                // stop timer
                mStopwatch.Stop();
                mProgressTimer.Stop();
                // Called before Reset, so the label shows the final elapsed time instead of zero.
                UpdateRecordTime();
                mStopwatch.Reset();

                // stop processing task
                if (mBackgroundWorker_Process.IsBusy)
                {
                    // Canceling here lets the processing worker flush and close the file once
                    // recording has ended by itself, for example when the device stops.
                    mBackgroundWorker_Process.CancelAsync();
                }

                // progress to 100%
                progressBar.Value = 100;

                button_Record.Text = "Record";

                // enable UIs
                UpdateStatus(true);
            }
            catch
            {
            }
        }

        /// <summary>
        /// The user may cancel closing while a record is running. Otherwise both workers get stop
        /// requests without being waited for, and settings are saved, the HTTPD is stopped and the
        /// device watchers end.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (mBackgroundWorker.IsBusy || mBackgroundWorker_Process.IsBusy)
            {
                if (ConfirmDialog.Show("Record not completed yet, please confirm to abort.", "WARNING") == DialogResult.Cancel)
                {
                    e.Cancel = true;
                    return;
                }

                if (mBackgroundWorker.IsBusy)
                {
                    mSerialRecorder.StopRecord();
                }

                if (mBackgroundWorker_Process.IsBusy)
                {
                    mBackgroundWorker_Process.CancelAsync();
                }
            }

            // save runtime settings
            RebuildAndSaveRtSettings();

            // stop HTTPD
            StopHttpd();

            // stop COM port detection, whose events would invoke on the closed form
            mComPortAttachWatcher.Stop();
            mComPortDetachWatcher.Stop();
        }

        /// <summary>
        /// Runs a port refresh that was deferred because a hot-plug event arrived while the list
        /// was open.
        /// </summary>
        private void comboBox_ComPort_DropDownClosed(object sender, EventArgs e)
        {
            if (mUpdateComListLater)
            {
                HandleUpdateSerialPortComboBox();
            }
        }

        /// <summary>
        /// Keeps the newest log line visible after each append.
        /// </summary>
        private void richTextBox_TextChanged(object sender, EventArgs e)
        {
            /* let new lines shows to the bottom always */
            richTextBox.Select();   // Select textbox
            richTextBox.Select(richTextBox.TextLength, 0);  // Move Selection to the end of the text
            richTextBox.ScrollToCaret();    // Scroll to the caret.
        }

        /// <summary>
        /// Drains the ring buffer while a record runs and writes valid payloads to a PCM or WAV
        /// file under record\. A packet must pass the XOR checksum, the exact payload length and
        /// the sequence check. Counters for misses and errors feed the summary logged at the end.
        /// </summary>
        private void backgroundWorker_Process_DoWork(object sender, DoWorkEventArgs e)
        {
            uint retried = 0;
            uint missed_count = 0;
            uint format_errors = 0;
            uint checksum_errors = 0;

            UInt64 recordBytes = 0;

            RecordData recordPacket;

            // disable/enable file save
            bool save_as_pcm = !mSettings.GenWavFile;

            // Fetched through the UI thread. The file name and WAV header use this UI snapshot,
            // which matches mSampleConfig because the settings controls are disabled while
            // recording.
            SampleConfig config = GetSampleConfig();

            // Polls every millisecond until the record worker has started recording. A cancel
            // before then returns without creating a file.
            while (!mRecordStarted)
            {
                if (mBackgroundWorker_Process.CancellationPending)
                {
                    return;
                }
                Thread.Sleep(1);
            }

            string path = Directory.GetCurrentDirectory() + @"\record\";
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            // The file name is "<yyyyMMdd_HHmmss>_<format>_CH<count>_<rate>.<pcm|wav>", for
            // example a 9-channel 48000 Hz 16-bit WAV ends in "_PCM_16_BIT_CH9_48000.wav".
            string fileName = string.Format("{0}_{1}_CH{2}_{3}.{4}",
                                            DateTime.Now.ToString("yyyyMMdd_HHmmss"),
                                            config.Format.ToString(),
                                            config.ChannelCount,
                                            config.SampleRate,
                                            save_as_pcm ? "pcm" : "wav");
            WavHelper wavHelper = new WavHelper(path + fileName, config, save_as_pcm);

            DateTime lastTimeOut = DateTime.Now;
            mCurrentRecordSequenceNumber = 1;

            // Clears anything left from a previous record before reading, so stale packets are not
            // taken as sequence 1.
            mRingBufferManager.Clear();

            while (!mBackgroundWorker_Process.CancellationPending)
            {
                if (mRingBufferManager.Read(out recordPacket))
                {
                    retried = 0;

                    // validate checksum
                    byte checksum = 0;
                    // Checksum is the XOR of all payload bytes. For example, bytes 0x01, 0x02 and
                    // 0x04 give 0x07.
                    for (int i = 0; i < recordPacket.DataLength; i++)
                    {
                        checksum ^= recordPacket.Data[i];
                    }

                    if (checksum == recordPacket.Checksum)
                    {
                        // validate data length
                        if (recordPacket.DataLength != mSettings.DataPayloadLength)
                        {
                            // A wrong-length packet is dropped without advancing the expected
                            // sequence. If the next packet is the following number, the dropped
                            // one is then reported as missed too.
                            ++format_errors;
                            UpdateLog("[ERROR] SEQ {0}# format error", recordPacket.SeqNum);
                            continue;
                        }

                        // check missing sequence
                        if (recordPacket.SeqNum != mCurrentRecordSequenceNumber)
                        {
                            // A forward jump counts the gap as missed. Expected 5 and received 8
                            // gives 3 missed, logged as "SEQ 5-7# missed", with 9 expected next.
                            // Received 6 gives "SEQ 5# missed".
                            if (recordPacket.SeqNum > mCurrentRecordSequenceNumber)
                            {
                                uint missed = recordPacket.SeqNum - mCurrentRecordSequenceNumber;
                                missed_count += missed;

                                if (mCurrentRecordSequenceNumber + 1 == recordPacket.SeqNum)
                                {
                                    UpdateLog("[WARN] SEQ {0}# missed", mCurrentRecordSequenceNumber);
                                }
                                else
                                {
                                    UpdateLog("[WARN] SEQ {0}-{1}# missed", mCurrentRecordSequenceNumber, recordPacket.SeqNum - 1);
                                }

                                mCurrentRecordSequenceNumber = recordPacket.SeqNum + 1;     // update to next value
                            }
                            else
                            {
                                // A number below the expected one, such as a repeat, is treated as
                                // a format error and not written.
                                ++format_errors;
                                UpdateLog("[ERROR] SEQ {0}# format error", recordPacket.SeqNum);
                                continue;
                            }
                        }
                        else
                        {
                            mCurrentRecordSequenceNumber = recordPacket.SeqNum + 1;         // update to next value
                        }

                        // update counter
                        recordBytes += recordPacket.DataLength;

                        // check given size limit
                        if (recordBytes > mSettings.MaxRxDataLength)
                        {
                            // The packet that crosses the limit is not written. The recorder is
                            // asked to stop, and the loop exits to close the file.
                            this.UpdateLog("[WARN] Record to the max data length allowed {0}->{1}, aborted",
                                          mSettings.MaxRxDataLength, recordBytes);
                            if (mBackgroundWorker.IsBusy)
                            {
                                this.mSerialRecorder.StopRecord();
                            }

                            break;
                        }

                        // save next record to file
                        wavHelper.WriteAudioData(recordPacket.Data, 0, recordPacket.DataLength);
                    }
                    else
                    {
                        // A corrupt packet is never written. If it carried the expected number,
                        // the sequence moves past it, so it is not also counted as missed.
                        ++checksum_errors;

                        if (mCurrentRecordSequenceNumber == recordPacket.SeqNum)
                        {
                            mCurrentRecordSequenceNumber = recordPacket.SeqNum + 1;
                        }

                        // Checksum and empty-buffer warnings share lastTimeOut, so together they
                        // log at most one line every two seconds.
                        if (GetElapsedSeconds(lastTimeOut) >= 2.0)
                        {
                            UpdateLog("[WARN] SEQ {0}# checksum error", recordPacket.SeqNum);
                            lastTimeOut = DateTime.Now;
                        }
                    }
                }
                else
                {
                    // Counts consecutive empty reads, reset by any successful read. The warning
                    // needs at least 10 of them, roughly 100 ms at the 10 ms sleep, and two
                    // seconds since the last warning.
                    if (mRecordStarted)
                    {
                        ++retried;
                        if (retried >= 10 && GetElapsedSeconds(lastTimeOut) >= 2.0)
                        {
                            UpdateLog("[WARN] RX buffer empty");
                            lastTimeOut = DateTime.Now;
                        }

                        Thread.Sleep(10);
                    }
                }
            } // while (!mBackgroundWorker_Process.CancellationPending)

            // close file
            wavHelper.Stop();

            // output record statistics
            string summary = "[INFO] Record summary:\n";
            // Total is the last expected number minus one, so it includes missed packets. A run
            // ending with 101 expected reports 100.
            summary += string.Format("Total packets: {0}\n", mCurrentRecordSequenceNumber - 1);
            summary += string.Format("Missed packets: {0}\n", missed_count);
            summary += string.Format("Format errors: {0}\n", format_errors);
            summary += string.Format("Checksum errors: {0}", checksum_errors);
            UpdateLog(summary);

            this.UpdateLog("[INFO] Record to file {0}", fileName);
        }

        /// <summary>
        /// Multi-select lets several files be published as a playlist. A selection made while a
        /// copy is still running is ignored.
        /// </summary>
        private void button_Browse_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Multiselect = true;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    string[] files = dialog.FileNames;
                    if (files != null && files.Length > 0 &&
                        !this.backgroundWorker_FileCopy.IsBusy)
                    {
                        this.backgroundWorker_FileCopy.RunWorkerAsync(files);
                    }
                }
            }
        }

        /// <summary>
        /// Runs off the UI thread. It copies the chosen files into the HTTPD media folder, rewrites
        /// index.m3u, and returns a link for the text box in e.Result. e.Result stays null when
        /// anything fails.
        /// </summary>
        private void backgroundWorker_FileCopy_DoWork(object sender, DoWorkEventArgs e)
        {
            String[] files = e.Argument as string[];
            string media_root = Path.Combine(Environment.CurrentDirectory, ApachePath, "htdocs", "media");
            string playlist_path = Path.Combine(media_root, "index.m3u");

            e.Result = null;

            // Resolved first so every link uses the same address. This call may update
            // mSettings.IpAddress from this worker thread.
            string ip_address = GetIpAddress();
            if (!Directory.Exists(media_root))
            {
                try
                {
                    Directory.CreateDirectory(media_root);
                }
                catch (Exception ex)
                {
                    this.HandleAlarm(AlarmLevel.Error, "Fail to create HTTPD media directory {0}, please check it!\n{1}", media_root, ex.Message);

                    return;
                }
            }

            // The playlist is overwritten with only its header on every publish, including
            // single-file ones. An exception here reaches the completed handler as e.Error.
            File.WriteAllLines(playlist_path, new string[]
            {
                "# EXTM3U",
                "#",
                "# This play list has been automatically generated for testing of",
                "# audio applications developed for Daltazo Ameba SoC."
            });

            // Several files become a playlist whose link is returned. A single file returns its
            // own link and the playlist stays header-only.
            if (files.Length > 1)
            {
                string[] urls = new string[files.Length];
                for (int i = 0; i < files.Length; i++)
                {
                    if (this.CheckAndCopyAudioFile(files[i]))
                    {
                        // File names are escaped for use in the link, so a space becomes %20.
                        urls[i] = string.Format("http://{0}/media/{1}", ip_address, Uri.EscapeDataString(Path.GetFileName(files[i])));
                    }
                    else
                    {
                        // One failed copy ends the whole publish with no result and no URLs
                        // appended. Files copied before it remain in the media folder.
                        return;
                    }
                }

                File.AppendAllLines(playlist_path, urls);
                e.Result = string.Format("http://{0}/media/{1}", ip_address, Path.GetFileName(playlist_path));
            }
            else
            {
                if (this.CheckAndCopyAudioFile(files[0]))
                {
                    e.Result = string.Format("http://{0}/media/{1}", ip_address, Uri.EscapeDataString(Path.GetFileName(files[0])));
                }
            }
        }

        /// <summary>
        /// Shows the published link in the playback path box. A null result, meaning a failed copy
        /// or a missing file, leaves the box unchanged.
        /// </summary>
        private void backgroundWorker_FileCopy_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                this.HandleAlarm(AlarmLevel.Error, "Fail to publish audio files to HTTPD, please check it!\n{0}", e.Error.Message);
            }
            else if (e.Result != null)
            {
                textBox_AudioFile.Text = e.Result as string;
            }
        }

        /// <summary>
        /// Updates the number and icon while dragging: 0 shows mute, 1 to 49 shows low, and 50 to
        /// 100 shows high.
        /// </summary>
        private void trackBar_Volume_Scroll(object sender, EventArgs e)
        {
            int volume = this.trackBar_Volume.Value;
            this.label_Volume.Text = volume.ToString();

            if (volume == 0)
            {
                this.pictureBox_Volume.BackgroundImage = Resources.Mute;
            }
            else if (volume < 50)
            {
                this.pictureBox_Volume.BackgroundImage = Resources.VolumeLow;
            }
            else
            {
                this.pictureBox_Volume.BackgroundImage = Resources.VolumeHigh;
            }
        }

        /// <summary>
        /// The device volume is sent only on release and only during a record, so one drag sends
        /// one update instead of one per scroll step.
        /// </summary>
        private void trackBar_Volume_MouseUp(object sender, MouseEventArgs e)
        {
            if (mRecordStarted)
            {
                this.mSerialRecorder.TunePlaybackVolume(this.trackBar_Volume.Value, false);
            }
        }

        #endregion
    }
}
