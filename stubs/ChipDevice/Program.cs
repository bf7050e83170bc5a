// Stand-in for the chip, a device that is not rebuilt: it plays the chip on the other end of a
// pseudo-terminal pair (socat), speaking the tool's PrivevioProtocol. It answers the query with
// its chip ID, acknowledges setup, volume and start, then streams data packets of the given
// payload length, numbered from 1, with a tone per channel in the configured format, paced at the
// configured data rate, until told to stop. It prints what it is told.
//   mono ChipDevice.exe <pty path> [chip id]
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace GarvoBex.ChipDevice
{
    class Program
    {
        private readonly FileStream mInput;
        private readonly FileStream mOutput;
        private readonly string mChipId;
        private readonly object mWriteLock = new object();
        private SampleConfig mConfig = new SampleConfig();
        private int mPayloadLength = 2048;
        private volatile bool mStreaming;
        private Thread mStreamer;

        static void Main(string[] args)
        {
            new Program(args[0], args.Length > 1 ? args[1] : "AmebaSmart").Run();
        }

        private Program(string path, string chipId)
        {
            mInput = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
            mOutput = new FileStream(path, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
            mChipId = chipId;
            Print("chip {0} on {1}", chipId, path);
        }

        private void Run()
        {
            List<byte> received = new List<byte>();
            byte[] buffer = new byte[4096];
            int count;
            while ((count = mInput.Read(buffer, 0, buffer.Length)) > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    received.Add(buffer[i]);
                }

                while (received.Count >= 3)
                {
                    int length = PrivevioProtocol.Frame(i => received[i], received.Count, received[2]);
                    if (length < 0)
                    {
                        received.RemoveAt(0);
                        continue;
                    }
                    if (length == 0)
                    {
                        break;
                    }
                    byte type = received[2];
                    RecordData command = PrivevioProtocol.Decode(i => received[i]);
                    received.RemoveRange(0, length);
                    Handle(type, command.Data);
                }
            }
        }

        private void Handle(byte type, byte[] payload)
        {
            switch (type)
            {
                case PrivevioProtocol.TypeQuery:
                    Print("query");
                    Answer(type, Encoding.ASCII.GetBytes(mChipId));
                    break;
                case PrivevioProtocol.TypeSetup:
                    string url;
                    mConfig = PrivevioProtocol.DecodeSetup(payload, out mPayloadLength, out url);
                    Print("setup: {0} Hz, {1}, {2} channels, sources {3}, {4}, payload {5}, url {6}",
                          mConfig.SampleRate, mConfig.Format, mConfig.ChannelCount,
                          string.Join(",", Array.ConvertAll(mConfig.Channels, c => c.ToString("X"))),
                          mConfig.DeviceType, mPayloadLength, string.IsNullOrEmpty(url) ? "(none)" : url);
                    Answer(type, new byte[0]);
                    break;
                case PrivevioProtocol.TypeVolume:
                    Print("volume {0}", payload[0]);
                    Answer(type, new byte[0]);
                    break;
                case PrivevioProtocol.TypeStart:
                    Print("start");
                    Answer(type, new byte[0]);
                    mStreaming = true;
                    mStreamer = new Thread(Stream);
                    mStreamer.Start();
                    break;
                case PrivevioProtocol.TypeStop:
                    mStreaming = false;
                    if (mStreamer != null)
                    {
                        mStreamer.Join();
                    }
                    Print("stop");
                    break;
                default:
                    Print("unknown command {0:X2}", type);
                    break;
            }
        }

        private void Answer(byte type, byte[] data)
        {
            byte[] payload = new byte[data.Length + 1];
            payload[0] = PrivevioProtocol.StatusOk;
            data.CopyTo(payload, 1);
            Send((byte)(type | PrivevioProtocol.ResponseFlag), 0, payload);
        }

        private void Send(byte type, uint seq, byte[] payload)
        {
            byte[] packet = PrivevioProtocol.BuildPacket(type, seq, payload);
            lock (mWriteLock)
            {
                mOutput.Write(packet, 0, packet.Length);
                mOutput.Flush();
            }
        }

        /// <summary>
        /// Streams a tone of 440 Hz times the channel number on each channel.
        /// </summary>
        private void Stream()
        {
            SampleConfig config = mConfig;
            int width = AudioUtils.GetPcmByteWidth(config.Format);
            double bytesPerSecond = config.GetAverageBytesPerSecond();
            Queue<byte> audio = new Queue<byte>();
            long frame = 0;
            uint seq = 0;
            Stopwatch watch = Stopwatch.StartNew();

            while (mStreaming)
            {
                while (audio.Count < mPayloadLength)
                {
                    for (int channel = 0; channel < config.ChannelCount; channel++)
                    {
                        double value = 0.5 * Math.Sin(2 * Math.PI * 440 * (channel + 1) * frame / config.SampleRate);
                        foreach (byte b in EncodeSample(config.Format, value, width))
                        {
                            audio.Enqueue(b);
                        }
                    }
                    frame++;
                }

                byte[] payload = new byte[mPayloadLength];
                for (int i = 0; i < payload.Length; i++)
                {
                    payload[i] = audio.Dequeue();
                }

                // pace at the data rate: a packet goes once its audio would have been captured
                int ahead = (int)((seq + 1) * (double)mPayloadLength * 1000 / bytesPerSecond - watch.ElapsedMilliseconds);
                if (ahead > 0)
                {
                    Thread.Sleep(ahead);
                }
                Send(PrivevioProtocol.TypeData, ++seq, payload);
            }
            Print("streamed {0} packets", seq);
        }

        private static byte[] EncodeSample(PcmFormat format, double value, int width)
        {
            switch (format)
            {
                case PcmFormat.PCM_8_BIT:
                    return new[] { (byte)(128 + (int)(value * 127)) };
                case PcmFormat.PCM_FLOAT:
                    return BitConverter.GetBytes((float)value);
                case PcmFormat.PCM_32_BIT:
                    return BitConverter.GetBytes((int)(value * int.MaxValue));
                default:
                    // 16 bit, 24 bit packed, and 24 bit in 32
                    int bits = (format == PcmFormat.PCM_16_BIT) ? 16 : 24;
                    byte[] bytes = BitConverter.GetBytes((int)(value * ((1 << (bits - 1)) - 1)));
                    Array.Resize(ref bytes, width);
                    return bytes;
            }
        }

        private static void Print(string format, params object[] objects)
        {
            Console.WriteLine("[chip] " + string.Format(format, objects));
        }
    }
}
