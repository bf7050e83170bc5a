/*
 * Runs a recording over a serial port for the main window's AudioInterface. Prepare opens the
 * port; Query, Setup, StartRecord and a waited volume change each go through Transact and need a
 * StatusOk answer. Record then copies raw port bytes to PushRecordData until StopRecord sets a
 * volatile flag, which another thread can do, and CleanUp closes the port. Every outgoing packet
 * passes through Send, which numbers it from one shared counter under a lock. Errors are logged
 * and turned into PrivevioStatus values by Fail.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Text;

namespace GarvoBex
{
    /// <summary>
    /// The tool's side of the chip's serial protocol (PrivevioProtocol). Each failure is logged
    /// through UpdateLog with what failed.
    /// </summary>
    public class SerialRecorder : RecordInterface
    {
        /// <summary>
        /// Transact only checks this between reads of up to ReadTimeoutMs, so a silent chip gives
        /// Timeout after roughly 2.0 to 2.1 seconds.
        /// </summary>
        private const int ResponseTimeoutMs = 2000;

        /// <summary>
        /// Bounds each blocking Read, so Record sees StopRecord within about 100 ms even when no
        /// bytes arrive.
        /// </summary>
        private const int ReadTimeoutMs = 100;

        private readonly AudioInterface mAudioInterface;

        private readonly SerialPort mSerialPort;

        /// <summary>
        /// Held by Send so that a packet's sequence number and its bytes stay paired and unbroken
        /// when two threads send at once.
        /// </summary>
        private readonly object mWriteLock = new object();

        /// <summary>
        /// Holds bytes read while waiting for a response. It is kept across Transact calls, so
        /// bytes past one response are scanned by the next; Prepare empties it.
        /// </summary>
        private readonly List<byte> mResponse = new List<byte>();

        private volatile bool mStopRequested;

        /// <summary>
        /// Send pre-increments it, so the first command after construction carries 1; Prepare does
        /// not reset it, so numbering goes on across recordings.
        /// </summary>
        private uint mCommandSequence;

        public SerialRecorder(AudioInterface iAudioInterface, SerialPort serialPort)
        {
            mAudioInterface = iAudioInterface;
            mSerialPort = serialPort;
        }

        /// <summary>
        /// Opens the port that ValidateConnections configured.
        /// </summary>
        public PrivevioStatus Prepare()
        {
            // Reset so that a StopRecord from an earlier recording does not end the next Record at
            // once.
            mStopRequested = false;

            // RecordPrepare runs before the port is opened; when it fails, the port stays closed.
            if (!mAudioInterface.RecordPrepare())
            {
                return Fail(PrivevioStatus.PrepareFailed, "Record prepare failed");
            }

            try
            {
                // With this timeout, Read in Record and Transact throws TimeoutException instead
                // of blocking, letting their loops recheck the stop flag or the response deadline.
                mSerialPort.ReadTimeout = ReadTimeoutMs;
                mSerialPort.Open();
                mSerialPort.DiscardInBuffer();
            }
            catch (Exception ex)
            {
                return Fail(PrivevioStatus.PortError, "Fail to open serial port {0}: {1}", mSerialPort.PortName, ex.Message);
            }

            // Bytes left from an earlier session could otherwise match a response of the same type
            // in the first Transact.
            mResponse.Clear();
            return PrivevioStatus.Success;
        }

        /// <summary>
        /// Asks the chip who it is; it must be the chip of the runtime settings.
        /// </summary>
        public PrivevioStatus Query()
        {
            byte[] response;
            PrivevioStatus status = Transact(PrivevioProtocol.TypeQuery, new byte[0], "query", out response);
            if (status != PrivevioStatus.Success)
            {
                return status;
            }

            // Byte 0 is the status that Transact already checked, so for a 6-byte payload the chip
            // ID is the last five bytes read as ASCII.
            string chip_id = Encoding.ASCII.GetString(response, 1, response.Length - 1);
            string expected = mAudioInterface.GetRtSettings().ChipID;
            // Ordinal and case-sensitive, so IDs differing only in letter case count as a
            // mismatch.
            if (!string.Equals(chip_id, expected))
            {
                return Fail(PrivevioStatus.ChipMismatch, "Chip '{0}' answered, '{1}' expected", chip_id, expected);
            }

            mAudioInterface.UpdateLog(string.Format("[INFO] Chip {0} connected on {1}", chip_id, mSerialPort.PortName));
            return PrivevioStatus.Success;
        }

        public PrivevioStatus Setup(SampleConfig config, string url)
        {
            // Besides the configuration and URL, the chip is told the data payload length from the
            // runtime settings.
            byte[] payload = PrivevioProtocol.EncodeSetup(config, mAudioInterface.GetRtSettings().DataPayloadLength, url);
            byte[] response;
            return Transact(PrivevioProtocol.TypeSetup, payload, "setup", out response);
        }

        /// <summary>
        /// waitResponse is false while data streams: the chip's answer then goes to the ring
        /// buffer, which drops it.
        /// </summary>
        public PrivevioStatus TunePlaybackVolume(int volume, bool waitResponse)
        {
            // Only the low 8 bits are sent: a volume of 300 goes out as 44.
            byte[] payload = { (byte)volume };
            if (waitResponse)
            {
                byte[] response;
                return Transact(PrivevioProtocol.TypeVolume, payload, "volume", out response);
            }

            // Without waiting, only a failed write is reported; the chip's answer is never checked
            // here.
            try
            {
                Send(PrivevioProtocol.TypeVolume, payload);
            }
            catch (Exception ex)
            {
                return Fail(PrivevioStatus.PortError, "Fail to send volume: {0}", ex.Message);
            }
            return PrivevioStatus.Success;
        }

        public PrivevioStatus StartRecord()
        {
            byte[] response;
            return Transact(PrivevioProtocol.TypeStart, new byte[0], "start record", out response);
        }

        /// <summary>
        /// Hands what the port gives to the ring buffer until StopRecord, then tells the chip to
        /// stop.
        /// </summary>
        public PrivevioStatus Record()
        {
            PrivevioStatus status = PrivevioStatus.Success;
            byte[] buffer = new byte[4096];
            bool overflow = false;

            while (!mStopRequested)
            {
                int count;
                try
                {
                    count = mSerialPort.Read(buffer, 0, buffer.Length);
                }
                catch (TimeoutException)
                {
                    // A read timeout only loops back to test mStopRequested.
                    continue;
                }
                catch (Exception ex)
                {
                    status = Fail(PrivevioStatus.PortError, "Fail to read serial port: {0}", ex.Message);
                    // A read error ends the loop, but Stop is still sent below.
                    break;
                }

                // an overflow is logged once until the buffer takes data again
                bool pushed = mAudioInterface.PushRecordData(buffer, count);
                // With pushes failing, failing, succeeding and failing, the log gets two lines:
                // one for the first failure and one for the fourth.
                if (!pushed && !overflow)
                {
                    mAudioInterface.UpdateLog("[ERROR] RX buffer overflow, data dropped");
                }
                overflow = !pushed;
            }

            try
            {
                // Sent however the loop ended; a failure here is logged but does not replace the
                // returned status.
                Send(PrivevioProtocol.TypeStop, new byte[0]);
            }
            catch (Exception ex)
            {
                Fail(PrivevioStatus.PortError, "Fail to send stop: {0}", ex.Message);
            }

            return status;
        }

        public void StopRecord()
        {
            mStopRequested = true;
        }

        public void CleanUp()
        {
            try
            {
                // Closing only an open port lets CleanUp run after a Prepare that never opened it;
                // RecordCleanUp still runs when Close throws.
                if (mSerialPort.IsOpen)
                {
                    mSerialPort.Close();
                }
            }
            catch (Exception ex)
            {
                Fail(PrivevioStatus.PortError, "Fail to close serial port: {0}", ex.Message);
            }

            mAudioInterface.RecordCleanUp();
        }

        private void Send(byte type, byte[] payload)
        {
            lock (mWriteLock)
            {
                byte[] packet = PrivevioProtocol.BuildPacket(type, ++mCommandSequence, payload);
                mSerialPort.Write(packet, 0, packet.Length);
            }
        }

        /// <summary>
        /// Sends a command and waits for its response, whose status must be StatusOk.
        /// </summary>
        private PrivevioStatus Transact(byte type, byte[] payload, string what, out byte[] response)
        {
            response = null;
            // A response's type is the command's type with the top bit set, for example 0x02 for
            // setup becomes 0x82.
            byte response_type = (byte)(type | PrivevioProtocol.ResponseFlag);
            Stopwatch watch = Stopwatch.StartNew();
            byte[] buffer = new byte[1024];

            try
            {
                Send(type, payload);

                while (true)
                {
                    // Frame gives -1 when the first bytes are not sync plus this response type
                    // (such as a data packet or another command's answer), 0 while the packet is
                    // incomplete, and otherwise its full length.
                    int length = PrivevioProtocol.Frame(i => mResponse[i], mResponse.Count, response_type);
                    if (length < 0)
                    {
                        // One byte is dropped at a time, so the scan can resync on a later sync
                        // pair.
                        mResponse.RemoveAt(0);
                        continue;
                    }

                    if (length > 0)
                    {
                        RecordData packet = PrivevioProtocol.Decode(i => mResponse[i]);
                        mResponse.RemoveRange(0, length);
                        response = packet.Data;
                        break;
                    }

                    // The deadline is checked only when no whole response is buffered yet, so a
                    // response that arrived in time is still taken.
                    if (watch.ElapsedMilliseconds > ResponseTimeoutMs)
                    {
                        return Fail(PrivevioStatus.Timeout, "No answer from the chip to {0} on {1}", what, mSerialPort.PortName);
                    }

                    try
                    {
                        // Appends whatever this read returned; a timeout simply leads back to the
                        // framing check.
                        int count = mSerialPort.Read(buffer, 0, buffer.Length);
                        for (int i = 0; i < count; i++)
                        {
                            mResponse.Add(buffer[i]);
                        }
                    }
                    catch (TimeoutException)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches anything except read timeouts, including a failed write in Send.
                return Fail(PrivevioStatus.PortError, "Fail to {0} on {1}: {2}", what, mSerialPort.PortName, ex.Message);
            }

            // An empty payload is treated as a rejection, as is any status other than StatusOk.
            if (response.Length < 1 || response[0] != PrivevioProtocol.StatusOk)
            {
                return Fail(PrivevioStatus.Rejected, "The chip rejected {0}", what);
            }
            return PrivevioStatus.Success;
        }

        /// <summary>
        /// Logs the formatted message with an [ERROR] prefix and returns the status, so callers can
        /// write return Fail(...).
        /// </summary>
        private PrivevioStatus Fail(PrivevioStatus status, string format, params object[] objects)
        {
            mAudioInterface.UpdateLog("[ERROR] " + string.Format(format, objects));
            return status;
        }
    }
}
