/*
 * Runs whole recordings against the ChipDevice program over a ChipLine, using shared settings that
 * HttpdTests also uses. Record drives one record-and-stop cycle through the Record button and
 * waits on the log and the elapsed-time label. The tests check the packet summary against the PCM
 * file size, volume changes sent to the chip and the data length limit. They also check a port
 * with no chip behind it, and the warnings that invalid settings raise before any recording
 * starts.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace GarvoBex.Tests
{
    /// <summary>
    /// Recording from the chip stand-in over a pseudo-terminal pair.
    /// </summary>
    public class RecordTests
    {
        /// <summary>
        /// This path is under /dev, the folder the ManagementEventWatcher lists, so the socat link
        /// made here appears there as a new entry.
        /// </summary>
        public const string Port = "/dev/ttyUSB7";

        internal static void RecordSettings(RtSettings s)
        {
            s.SerialPort = Port;
            s.SerialBaudRate = 4000000;
            s.Config.Format = PcmFormat.PCM_16_BIT;
            s.Config.ChannelCount = 3;
            // Channel 0 gets AMIC1 with REF and channel 1 gets DMIC1 without it.
            // InvalidConfigurationsWarnAndDoNotRecord starts from these values.
            s.Config.Channels[0] = AudioUtils.EncodeAudioSource(AudioSource.AMIC1, true);
            s.Config.Channels[1] = AudioUtils.EncodeAudioSource(AudioSource.DMIC1, false);
        }

        /// <summary>
        /// Clicks Record, lets the chip stream for a while, runs during, clicks Stop, and waits for
        /// the summary.
        /// </summary>
        internal static void Record(WindowHarness w, Action during = null)
        {
            Button record = w.Get<Button>("button_Record");
            record.PerformClick();
            Assert.True(WindowHarness.WaitFor(() => w.Log.Contains("Chip AmebaSmart connected"), 5000), w.Log);
            // The label reading 00:00:01 shows at least a second of streaming before Stop is
            // clicked.
            Assert.True(WindowHarness.WaitFor(() => w.Get<Label>("label_TimeElapsed").Text == "00:00:01", 3000), w.Log);
            if (during != null)
            {
                during();
                // Pumps messages for half a second so that whatever during set off is handled
                // while the recording still runs.
                WindowHarness.Pump(500);
            }
            record.PerformClick();
            // Stop has finished once the log holds the "Record to file" summary and the button
            // reads Record again.
            Assert.True(WindowHarness.WaitFor(() => w.Log.Contains("Record to file") && record.Text == "Record", 5000), w.Log);
        }

        [Fact]
        public void RecordWritesEveryPacketToThePcmFile()
        {
            WindowHarness window = new WindowHarness();
            window.WriteSettings(RecordSettings);
            string log = null;
            using (new ChipLine(window.Folder, Port, true))
            {
                window.Run(w =>
                {
                    Record(w);
                    log = w.Log;
                    Assert.NotEqual("00:00:00", w.Get<Label>("label_TimeElapsed").Text);
                    Assert.Equal(100, w.Get<ProgressBar>("progressBar").Value);
                });
            }

            // packets that come before the file is made are dropped, so a gap may show from SEQ 1 only
            Match summary = Regex.Match(log, @"Total packets: (\d+)\nMissed packets: (\d+)\nFormat errors: 0\nChecksum errors: 0");
            Assert.True(summary.Success, log);
            // The packets actually written are the total minus the missed ones, and more than 50
            // must arrive while Record streams.
            int written = int.Parse(summary.Groups[1].Value) - int.Parse(summary.Groups[2].Value);
            Assert.True(written > 50, log);
            // Every "# missed" line must be at SEQ 1.
            foreach (Match gap in Regex.Matches(log, @"SEQ (\d+)\S*# missed"))
            {
                Assert.Equal("1", gap.Groups[1].Value);
            }
            // The file name ends with the format, channel count and sample rate. Its length must
            // be 2048 bytes per written packet, so the disk agrees exactly with the summary.
            string[] files = Directory.GetFiles(Path.Combine(window.Folder, "record"), "*_PCM_16_BIT_CH3_48000.pcm");
            Assert.Equal(written * 2048L, new FileInfo(Assert.Single(files)).Length);
        }

        [Fact]
        public void VolumeReachesTheChipWhileRecording()
        {
            WindowHarness window = new WindowHarness();
            window.WriteSettings(RecordSettings);
            using (ChipLine line = new ChipLine(window.Folder, Port, true))
            {
                window.Run(w => Record(w, () =>
                {
                    w.Get<TrackBar>("trackBar_Volume").Value = 80;
                    // Setting Value does not raise MouseUp, so the handler is called directly with
                    // a left-button event.
                    w.Call("trackBar_Volume_MouseUp", w.Get<TrackBar>("trackBar_Volume"), new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                }));
                // Both volumes must reach the chip: 50 and the 80 set during recording.
                Assert.Contains("[chip] volume 50", line.Output);
                Assert.Contains("[chip] volume 80", line.Output);
            }
        }

        [Fact]
        public void MaxRxDataLengthStopsTheRecording()
        {
            WindowHarness window = new WindowHarness();
            window.WriteSettings(s =>
            {
                RecordSettings(s);
                // The recording must end by itself at this limit. The logged 20480 is ten times
                // 2048, the per-packet file length checked above.
                s.MaxRxDataLength = 20000;
            });
            using (new ChipLine(window.Folder, Port, true))
            {
                window.Run(w =>
                {
                    w.Get<Button>("button_Record").PerformClick();
                    // There is no second click, so the button must return to Record on its own.
                    Assert.True(WindowHarness.WaitFor(() => w.Get<Button>("button_Record").Text == "Record", 5000), w.Log);
                    Assert.Contains("[WARN] Record to the max data length allowed 20000->20480, aborted", w.Log);
                });
            }
        }

        [Fact]
        public void SilentPortIsLoggedAndRecordReturns()
        {
            WindowHarness window = new WindowHarness();
            window.WriteSettings(RecordSettings);
            using (new ChipLine(window.Folder, Port, false))
            {
                window.Run(w =>
                {
                    w.Get<Button>("button_Record").PerformClick();
                    // With no chip program the port stays silent. The button must show Stop at
                    // once, then return to Record within 6 seconds with an error naming the port.
                    Assert.Equal("Stop", w.Get<Button>("button_Record").Text);
                    Assert.True(WindowHarness.WaitFor(() => w.Get<Button>("button_Record").Text == "Record", 6000), w.Log);
                    Assert.Contains("[ERROR] No answer from the chip to query on " + Port, w.Log);
                });
            }
        }

        [Fact]
        public void InvalidConfigurationsWarnAndDoNotRecord()
        {
            WindowHarness window = new WindowHarness();
            window.WriteSettings(RecordSettings);
            using (new ChipLine(window.Folder, Port, false))
            {
                window.Run(w =>
                {
                    ComboBox source2 = StartTests.SourceBox(w.Get<AudioChannelControl>("audioChannelControl2"));
                    // Applies one change, clicks Record and expects exactly that one warning with
                    // no recording. Each later change fixes the previous fault before adding the
                    // next, because each click must yield only its own warning.
                    Action<string, Action> expect = (warning, change) =>
                    {
                        change();
                        w.Dialogs.Clear();
                        w.Get<Button>("button_Record").PerformClick();
                        Assert.True(w.Get<Button>("button_Record").Text == "Record", warning);
                        Assert.Equal(new[] { warning }, w.Dialogs);
                    };

                    expect("Warning: Please select serial port first.", () => w.Get<ComboBox>("comboBox_ComPort").SelectedIndex = -1);
                    expect("Warning: Data rate exceeds the baudrate limit (270 KB/s), please adjust the settings.", () =>
                    {
                        w.Get<ComboBox>("comboBox_ComPort").SelectedItem = Port;
                        // At 16-bit, 3 channels and 48000 Hz the data rate is 48000 × 3 × 2 =
                        // 288000 bytes per second, above the limit shown for 3000000 baud.
                        w.Get<ComboBox>("comboBox_BaudRate").SelectedItem = "3000000";
                    });
                    expect("Warning: Please specify audio source for channel 2#", () =>
                    {
                        w.Get<ComboBox>("comboBox_BaudRate").SelectedItem = "4000000";
                        source2.SelectedItem = "UNUSED";
                    });
                    CheckBox ref1 = (CheckBox)w.Get<AudioChannelControl>("audioChannelControl1").Controls["checkBox_REF"];
                    CheckBox ref2 = (CheckBox)w.Get<AudioChannelControl>("audioChannelControl2").Controls["checkBox_REF"];
                    expect("Warning: Unsupported redundant audio source for multiple channels.", () =>
                    {
                        // AMIC1 is already channel 1's source, so channel 2 repeats it.
                        source2.SelectedItem = "AMIC1";
                        ref2.Checked = true;
                    });
                    expect("Warning: Unsupported REF channel count 0, valid count ranges from 1 to 2.", () =>
                    {
                        // DMIC2 ends the repetition, and with both REF boxes cleared no channel
                        // has REF.
                        source2.SelectedItem = "DMIC2";
                        ref1.Checked = false;
                        ref2.Checked = false;
                    });
                });
            }
        }
    }
}
