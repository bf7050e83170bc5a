/*
 * Drives the main window through a WindowHarness and checks what a user would see at start, while
 * changing audio settings, and after the settings are saved and loaded again. Each test builds a
 * fresh harness, so each one starts from its own folder holding only Chip.json, plus any
 * Settings.json the test writes first. The checks inside Run execute on the harness's UI thread
 * while the form is open. Checks on window.Dialogs come after Run returns, once every message box
 * shown during that run has been recorded and dismissed.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace GarvoBex.Tests
{
    /// <summary>
    /// The main window at start, and its settings controls.
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// Finds the private child combo box by its control name; the cast throws if the child is
        /// missing or has another type.
        /// </summary>
        public static ComboBox SourceBox(AudioChannelControl control)
        {
            return (ComboBox)control.Controls["comboBox_Source"];
        }

        [Fact]
        public void StartShowsTheChipAndWritesDefaults()
        {
            WindowHarness window = new WindowHarness();
            window.Run(w =>
            {
                // The title must end with the chip name in parentheses, and a default
                // Settings.json must be written into the working folder during start.
                Assert.Equal("Daltazo Audio Test Tool_v1.0.0 (AmebaSmart)", w.Form.Text);
                Assert.NotNull(w.Form.Icon);
                Assert.True(File.Exists(Path.Combine(w.Folder, "Settings.json")));
                ComboBox sources = SourceBox(w.Get<AudioChannelControl>("audioChannelControl1"));
                Assert.Equal(new object[] { "UNUSED", "AMIC0", "AMIC1", "AMIC2", "AMIC3", "AMIC4", "DMIC0", "DMIC1", "DMIC2", "DMIC3", "DMIC4", "DMIC5", "DMIC6", "DMIC7" }, sources.Items.Cast<object>().ToArray());
                // Choosing the last item must set Source to DMIC7 as a uint, so the item order has
                // to follow the AudioSource values.
                sources.SelectedIndex = sources.Items.Count - 1;
                Assert.Equal((uint)AudioSource.DMIC7, w.Get<AudioChannelControl>("audioChannelControl1").Source);
                Assert.True(w.Get<Button>("button_Record").Enabled);
            });
            // only the HTTPD alarm, as no Apache24 is here
            Assert.Single(window.Dialogs);
            // Each Dialogs entry is the caption, a colon and the text, so this matches on the
            // caption "Error".
            Assert.StartsWith("Error: HTTPD", window.Dialogs[0]);
        }

        /// <summary>
        /// The null case leaves no Chip.json at all, and the string case is JSON cut off
        /// mid-object; both must fail to load.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("{ \"Chips\": [ { \"ChipID\": ")]
        public void ChipSettingsThatFailToLoadDisableRecording(string chipJson)
        {
            WindowHarness window = new WindowHarness();
            // The harness constructor copied a valid Chip.json, so it is removed first to cover
            // the missing-file case.
            File.Delete(Path.Combine(window.Folder, "Chip.json"));
            if (chipJson != null)
            {
                File.WriteAllText(Path.Combine(window.Folder, "Chip.json"), chipJson);
            }
            window.Run(w =>
            {
                Assert.False(w.Get<Button>("button_Record").Enabled);
                Assert.False(w.Get<GroupBox>("groupBox_Sources").Enabled);
            });
            Assert.StartsWith("Error: Fail to load chip settings", window.Dialogs[0]);
        }

        [Fact]
        public void UnknownChipIdGivesTheFatalAlarm()
        {
            WindowHarness window = new WindowHarness();
            // Writes default settings with only ChipID changed, before the window opens and reads
            // them.
            window.WriteSettings(s => s.ChipID = "Unknown");
            window.Run(w => Assert.False(w.Get<Button>("button_Record").Enabled));
            Assert.Equal("Fatal: Invalid ChipID 'Unknown' in Settings.json, please check it.", window.Dialogs[0]);
        }

        [Fact]
        public void AudioSettingsUpdateDataRateAndSources()
        {
            new WindowHarness().Run(w =>
            {
                w.Get<ComboBox>("comboBox_Format").SelectedItem = "PCM_32_BIT";
                // The expected rates fit sample rate × 4 bytes × 3 channels ÷ 1000: 48000 × 4 × 3
                // ÷ 1000 = 576 here, and 16000 × 4 × 3 ÷ 1000 = 192 below.
                Assert.Equal("576", w.Get<TextBox>("textBox_DataRate").Text);
                w.Get<ComboBox>("comboBox_SampleRate").SelectedItem = "16000";
                Assert.Equal("192", w.Get<TextBox>("textBox_DataRate").Text);
                ComboBox sampleRate = w.Get<ComboBox>("comboBox_SampleRate");
                sampleRate.SelectedIndex = sampleRate.Items.Count - 2;
                Assert.Equal("2116", w.Get<TextBox>("textBox_DataRate").Text);
                sampleRate.SelectedItem = "16000";
                w.Get<NumericUpDown>("numericUpDown_Channels").Value = 5;
                // With five channels, 16000 × 4 × 5 ÷ 1000 = 320.
                Assert.Equal("320", w.Get<TextBox>("textBox_DataRate").Text);
                for (int channel = 1; channel <= 8; channel++)
                {
                    // With five channels only controls 1 to 4 are enabled, because the last
                    // channel is the reserved one, as the preview test also shows.
                    Assert.Equal(channel <= 4, w.Get<AudioChannelControl>("audioChannelControl" + channel).Enabled);
                }
            });
        }

        [Fact]
        public void SourceAndRefUpdateThePreview()
        {
            new WindowHarness().Run(w =>
            {
                AudioChannelControl channel = w.Get<AudioChannelControl>("audioChannelControl2");
                SourceBox(channel).SelectedItem = "DMIC3";
                CheckBox reference = (CheckBox)channel.Controls["checkBox_REF"];
                // The protected OnClick is invoked so the check box raises Click as it would on a
                // real click.
                typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(reference, new object[] { EventArgs.Empty });

                // The preview control keeps one child per channel, and each child wraps its labels
                // in a first inner control.
                Control preview = w.Get<PreviewControl>("previewControl").Controls["channelPreviewControl2"];
                Assert.Equal("DMIC3", preview.Controls[0].Controls["label_CH"].Text);
                Assert.True(preview.Controls[0].Controls["label_REF"].Visible);
                // channel 3 of 3 is the reserved one
                Assert.False(w.Get<PreviewControl>("previewControl").Controls["channelPreviewControl3"].Controls[0].Controls["label_CH"].Visible);
            });
        }

        [Fact]
        public void SerialPortListFollowsTheDevices()
        {
            WindowHarness window = new WindowHarness();
            window.Run(w =>
            {
                ComboBox ports = w.Get<ComboBox>("comboBox_ComPort");
                // While the ChipLine exists, the port must show up in the list within 8 seconds;
                // after it is disposed, the port must leave the list within 8 more.
                using (new ChipLine(w.Folder, "/dev/ttyUSB6", false))
                {
                    Assert.True(WindowHarness.WaitFor(() => ports.Items.Contains("/dev/ttyUSB6"), 8000));
                }
                Assert.True(WindowHarness.WaitFor(() => !ports.Items.Contains("/dev/ttyUSB6"), 8000));
            });
        }

        [Fact]
        public void VolumeSliderShowsItsValue()
        {
            new WindowHarness().Run(w =>
            {
                TrackBar volume = w.Get<TrackBar>("trackBar_Volume");
                PictureBox picture = w.Get<PictureBox>("pictureBox_Volume");
                Assert.Equal("50", w.Get<Label>("label_Volume").Text);
                volume.Value = 0;
                // Clearing the image first means the NotNull check below can only pass if the
                // handler sets it again.
                picture.BackgroundImage = null;
                // Setting Value in code does not raise Scroll, so the handler is called through
                // reflection.
                w.Call("trackBar_Volume_Scroll", volume, EventArgs.Empty);
                Assert.Equal("0", w.Get<Label>("label_Volume").Text);
                Assert.NotNull(picture.BackgroundImage);
            });
        }

        [Fact]
        public void SettingsAreSavedOnCloseAndShownAgain()
        {
            WindowHarness window = new WindowHarness();
            // The ChipLine spans both runs, so the port still exists when the second window
            // restores its selection.
            using (new ChipLine(window.Folder, "/dev/ttyUSB5", false))
            {
                window.Run(w =>
                {
                    w.Get<ComboBox>("comboBox_ComPort").SelectedItem = "/dev/ttyUSB5";
                    w.Get<ComboBox>("comboBox_BaudRate").SelectedItem = "4000000";
                    w.Get<ComboBox>("comboBox_Format").SelectedItem = "PCM_16_BIT";
                    w.Get<NumericUpDown>("numericUpDown_Channels").Value = 4;
                    SourceBox(w.Get<AudioChannelControl>("audioChannelControl3")).SelectedItem = "AMIC4";
                    // A checked Playback box must be saved as the RecordAndPlay test mode.
                    w.Get<CheckBox>("checkBox_Playback").Checked = true;
                    w.Get<TextBox>("textBox_AudioFile").Text = "http://127.0.0.1/media/a.wav";
                    w.Get<TrackBar>("trackBar_Volume").Value = 30;
                });

                // Run closes the form, and closing is what writes these values to Settings.json.
                RtSettings saved = (RtSettings)JsonUtils.LoadFromFile(Path.Combine(window.Folder, "Settings.json"), typeof(RtSettings));
                Assert.Equal("/dev/ttyUSB5", saved.SerialPort);
                Assert.Equal(4000000, saved.SerialBaudRate);
                Assert.Equal(PcmFormat.PCM_16_BIT, saved.Config.Format);
                Assert.Equal(4, saved.Config.ChannelCount);
                // Channels is zero-based, so index 2 holds channel control 3, encoded with the
                // reference flag off.
                Assert.Equal(AudioUtils.EncodeAudioSource(AudioSource.AMIC4, false), saved.Config.Channels[2]);
                Assert.Equal(AudioTestMode.RecordAndPlay, saved.TestMode);
                Assert.Equal("http://127.0.0.1/media/a.wav", saved.PlaybackURL);
                Assert.Equal(30, saved.PlaybackVolume);

                // A second window in the same folder must load the saved file and show every value
                // again.
                window.Run(w =>
                {
                    Assert.Equal("/dev/ttyUSB5", w.Get<ComboBox>("comboBox_ComPort").SelectedItem);
                    Assert.Equal("4000000", w.Get<ComboBox>("comboBox_BaudRate").SelectedItem);
                    Assert.Equal("PCM_16_BIT", w.Get<ComboBox>("comboBox_Format").SelectedItem);
                    Assert.Equal(4, w.Get<NumericUpDown>("numericUpDown_Channels").Value);
                    Assert.Equal("AMIC4", SourceBox(w.Get<AudioChannelControl>("audioChannelControl3")).SelectedItem);
                    Assert.True(w.Get<CheckBox>("checkBox_Playback").Checked);
                    Assert.Equal("http://127.0.0.1/media/a.wav", w.Get<TextBox>("textBox_AudioFile").Text);
                    Assert.Equal(30, w.Get<TrackBar>("trackBar_Volume").Value);
                });
            }
        }

        [Fact]
        public void LogLinesAreStampedAndScrolledTo()
        {
            new WindowHarness().Run(w =>
            {
                w.Form.UpdateLog("[INFO] first");
                // The second call uses the format-string overload, which must give the same
                // stamped form.
                w.Form.UpdateLog("[INFO] {0}", "second");
                // The trailing newline is trimmed so that Split gives exactly one entry per logged
                // line.
                string[] lines = w.Log.TrimEnd('\n').Split('\n');
                Assert.Equal(2, lines.Length);
                Assert.Matches(@"^\[\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\] \[INFO\] first$", lines[0]);
                Assert.Matches(@"^\[\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\] \[INFO\] second$", lines[1]);
                RichTextBox box = w.Get<RichTextBox>("richTextBox");
                // A caret at the very end of the text shows that the box was scrolled to the
                // newest line.
                Assert.Equal(box.TextLength, box.SelectionStart);
            });
        }
    }
}
