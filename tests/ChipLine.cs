/*
 * Joins two pseudo-terminals with socat, linked at Port and at chip.pty in the given folder. When
 * asked, it also runs ChipDevice.exe under mono on the chip.pty side and gathers that program's
 * standard output lines for tests to search. Dispose stops both processes and waits for the Port
 * link to go.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace GarvoBex.Tests
{
    /// <summary>
    /// A socat pseudo-terminal pair: the tool's side linked as Port, the other side played by the
    /// chip stand-in when one is asked for, whose output is kept in Output.
    /// </summary>
    public sealed class ChipLine : IDisposable
    {
        public readonly string Port;
        private readonly Process mSocat;
        private readonly Process mDevice;
        private readonly StringBuilder mOutput = new StringBuilder();

        public ChipLine(string folder, string port, bool device)
        {
            Port = port;
            string chip = Path.Combine(folder, "chip.pty");
            mSocat = Process.Start(new ProcessStartInfo("socat", string.Format("pty,raw,echo=0,link={0} pty,raw,echo=0,link={1}", port, chip)) { UseShellExecute = false });
            // Polls up to 5 seconds for both links, because socat creates them only after
            // Process.Start has returned.
            if (!WaitFor(() => File.Exists(port) && File.Exists(chip), 5000))
            {
                throw new Exception("socat did not make " + port);
            }

            if (device)
            {
                ProcessStartInfo info = new ProcessStartInfo("mono", string.Format("\"{0}\" \"{1}\"", Path.Combine(WindowHarness.OutputFolder, "ChipDevice.exe"), chip));
                info.UseShellExecute = false;
                info.RedirectStandardOutput = true;
                mDevice = Process.Start(info);
                // OutputDataReceived runs on another thread, so both this append and the Output
                // getter lock mOutput.
                mDevice.OutputDataReceived += (sender, e) => { lock (mOutput) { mOutput.AppendLine(e.Data); } };
                mDevice.BeginOutputReadLine();
                // The chip program's "[chip] chip" line means it is ready. On timeout, Dispose
                // runs here because a constructor that throws leaves no object for a using block
                // to dispose.
                if (!WaitFor(() => Output.Contains("[chip] chip"), 10000))
                {
                    Dispose();
                    throw new Exception("the chip stand-in did not start");
                }
            }
        }

        public string Output
        {
            get { lock (mOutput) { return mOutput.ToString(); } }
        }

        public void Dispose()
        {
            if (mDevice != null && !mDevice.HasExited)
            {
                mDevice.Kill();
                mDevice.WaitForExit();
            }
            // socat removes its links when terminated, not when killed
            Process.Start("kill", mSocat.Id.ToString()).WaitForExit();
            mSocat.WaitForExit();
            // Waits so that a following ChipLine on the same path finds it free; it does not throw
            // if the link is still there.
            WaitFor(() => !File.Exists(Port), 2000);
        }

        /// <summary>
        /// Checks every 20 ms until the condition holds or the time runs out, then checks once
        /// more, so a condition that turns true at the deadline still counts.
        /// </summary>
        private static bool WaitFor(Func<bool> condition, int milliseconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < milliseconds)
            {
                Thread.Sleep(20);
            }
            return condition();
        }
    }
}
