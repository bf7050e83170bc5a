/*
 * Checks the HTTPD that the window runs from an Apache24 folder copied into its working folder. It
 * must answer only while the window is open, and browsed audio files must be copied under /media
 * and served back byte for byte. Copy and publish failures must become error dialogs, and the
 * playback URL must reach the chip over the serial line. Without the Apache24 folder, choosing
 * playback must first raise a warning dialog.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Xunit;

namespace GarvoBex.Tests
{
    /// <summary>
    /// The HTTPD that serves the files the chip plays, run by the Apache24 stand-in.
    /// </summary>
    public class HttpdTests
    {
        private static WindowHarness WithApache()
        {
            WindowHarness window = new WindowHarness();
            // The stubs folder is found four levels above the build output folder.
            string stubs = Path.Combine(WindowHarness.OutputFolder, "..", "..", "..", "..", "stubs");
            Process.Start("cp", string.Format("-r \"{0}\" \"{1}\"", Path.Combine(stubs, "Apache24"), window.Folder)).WaitForExit();
            return window;
        }

        private static byte[] Fetch(string url)
        {
            using (WebClient client = new WebClient())
            {
                client.Proxy = null;
                return client.DownloadData(url);
            }
        }

        [Fact]
        public void HttpdServesWhileTheWindowIsOpen()
        {
            WindowHarness window = WithApache();
            window.Run(w =>
            {
                Assert.Empty(w.Dialogs);
                Assert.Contains("It works!", System.Text.Encoding.ASCII.GetString(Fetch("http://127.0.0.1/")));
            });
            // After Run returns, the window is closed and the request must fail, so the server
            // must stop with the window.
            Assert.Throws<WebException>(() => Fetch("http://127.0.0.1/"));
        }

        [Fact]
        public void BrowsedFilesAreCopiedAndServed()
        {
            WindowHarness window = WithApache();
            window.Run(w =>
            {
                string a = Path.Combine(w.Folder, "a.wav");
                string b = Path.Combine(w.Folder, "b.wav");
                File.WriteAllBytes(a, new byte[] { 1, 2, 3 });
                File.WriteAllBytes(b, new byte[] { 4, 5 });
                TextBox box = w.Get<TextBox>("textBox_AudioFile");
                BackgroundWorker copy = w.Get<BackgroundWorker>("backgroundWorker_FileCopy");

                // With one file, the text box must end with that file's own URL under /media, and
                // the served copy must have the same bytes.
                copy.RunWorkerAsync(new[] { a });
                Assert.True(WindowHarness.WaitFor(() => !copy.IsBusy && box.Text.EndsWith("/media/a.wav"), 5000));
                Assert.Matches(@"^http://[\d.]+/media/a\.wav$", box.Text);
                Assert.Equal(new byte[] { 1, 2, 3 }, Fetch("http://127.0.0.1/media/a.wav"));

                copy.RunWorkerAsync(new[] { a, b });
                Assert.True(WindowHarness.WaitFor(() => !copy.IsBusy && box.Text.EndsWith("/media/index.m3u"), 5000));
                string playlist = System.Text.Encoding.UTF8.GetString(Fetch("http://127.0.0.1/media/index.m3u"));
                Assert.EndsWith(box.Text.Replace("index.m3u", "a.wav") + "\n" + box.Text.Replace("index.m3u", "b.wav") + "\n", playlist);
                Assert.Equal(new byte[] { 4, 5 }, Fetch("http://127.0.0.1/media/b.wav"));

                // a media entry that links to nowhere cannot be written
                string url = box.Text;
                string c = Path.Combine(w.Folder, "c.wav");
                File.WriteAllBytes(c, new byte[] { 6 });
                // A dangling symlink at htdocs/media/c.wav makes the copy of c.wav fail. The
                // dialog must name the source path, and the box must keep the earlier playlist
                // URL.
                Process.Start("ln", "-s /nonexistent/c.wav " + Path.Combine(w.Folder, "Apache24", "htdocs", "media", "c.wav")).WaitForExit();
                copy.RunWorkerAsync(new[] { c });
                Assert.True(WindowHarness.WaitFor(() => !copy.IsBusy && w.Dialogs.Count > 0, 5000));
                Assert.StartsWith("Error: Fail to copy file " + c, w.Dialogs[0]);
                Assert.Equal(url, box.Text);

                // a playlist that cannot be written is an alarm, not a crash
                w.Dialogs.Clear();
                // Dialogs were cleared, so Dialogs[0] is the new error. The -sf option replaces
                // the playlist written above with a dangling link.
                Process.Start("ln", "-sf /nonexistent/index.m3u " + Path.Combine(w.Folder, "Apache24", "htdocs", "media", "index.m3u")).WaitForExit();
                copy.RunWorkerAsync(new[] { a, b });
                Assert.True(WindowHarness.WaitFor(() => !copy.IsBusy && w.Dialogs.Count > 0, 5000));
                Assert.StartsWith("Error: Fail to publish audio files to HTTPD", w.Dialogs[0]);
                Assert.Equal(url, box.Text);
            });
        }

        [Fact]
        public void PlaybackUrlReachesTheChip()
        {
            WindowHarness window = WithApache();
            window.WriteSettings(s =>
            {
                RecordTests.RecordSettings(s);
                s.TestMode = AudioTestMode.RecordAndPlay;
                s.PlaybackURL = "http://127.0.0.1/media/a.wav";
            });
            // Passing true runs the chip program, so its output can show the url line it received
            // over the serial line.
            using (ChipLine line = new ChipLine(window.Folder, RecordTests.Port, true))
            {
                window.Run(w => RecordTests.Record(w));
                Assert.Contains("url http://127.0.0.1/media/a.wav", line.Output);
            }
        }

        [Fact]
        public void PlaybackWithoutHttpdAsksAndCancelRecordsNothing()
        {
            // No Apache24 copy is made here, and ChipLine with false runs no chip program.
            // Answering Cancel to the warning must leave the button reading Record and the
            // recording worker idle.
            WindowHarness window = new WindowHarness();
            window.WriteSettings(s =>
            {
                RecordTests.RecordSettings(s);
                s.TestMode = AudioTestMode.RecordAndPlay;
                s.PlaybackURL = "http://127.0.0.1/media/a.wav";
            });
            using (new ChipLine(window.Folder, RecordTests.Port, false))
            {
                window.Run(w =>
                {
                    w.Dialogs.Clear();
                    w.Answer = DialogResult.Cancel;
                    w.Get<Button>("button_Record").PerformClick();
                    Assert.Equal(new[] { "Warning: HTTPD not started, playback will be ignored, confirm to continue." }, w.Dialogs);
                    Assert.Equal("Record", w.Get<Button>("button_Record").Text);
                    Assert.False(w.Get<BackgroundWorker>("mBackgroundWorker").IsBusy);
                });
            }
        }
    }
}
