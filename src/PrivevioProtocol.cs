using System;
using System.IO;
using System.Text;

namespace GarvoBex
{
    /// <summary>
    /// The serial protocol between the tool and the chip. Every packet, in both directions, is
    /// the sync bytes A5 5A, a type byte, a sequence number (4 bytes), the payload length
    /// (2 bytes), the payload, and the XOR of the payload bytes; numbers are little endian.
    /// A command gets a response whose type is the command's type with ResponseFlag, and whose
    /// payload starts with a status byte (StatusOk); the query's response goes on with the chip ID.
    /// After StartRecord the chip streams data packets, numbered from 1, until it gets Stop.
    /// </summary>
    public static class PrivevioProtocol
    {
        public const byte Sync0 = 0xA5;
        public const byte Sync1 = 0x5A;
        public const int HeaderLength = 9;

        public const byte TypeQuery = 0x01;
        public const byte TypeSetup = 0x02;
        public const byte TypeVolume = 0x03;
        public const byte TypeStart = 0x04;
        public const byte TypeStop = 0x05;
        public const byte TypeData = 0x10;
        public const byte ResponseFlag = 0x80;

        public const byte StatusOk = 0x00;

        public static byte Checksum(byte[] data, int offset, int count)
        {
            byte checksum = 0;
            for (int i = offset; i < offset + count; i++)
            {
                checksum ^= data[i];
            }
            return checksum;
        }

        public static byte[] BuildPacket(byte type, uint seq, byte[] payload)
        {
            byte[] packet = new byte[HeaderLength + payload.Length + 1];
            packet[0] = Sync0;
            packet[1] = Sync1;
            packet[2] = type;
            BitConverter.GetBytes(seq).CopyTo(packet, 3);
            BitConverter.GetBytes((ushort)payload.Length).CopyTo(packet, 7);
            payload.CopyTo(packet, HeaderLength);
            packet[packet.Length - 1] = Checksum(payload, 0, payload.Length);
            return packet;
        }

        /// <summary>
        /// Looks for a packet of the given type at the front of the count bytes that peek reads.
        /// Returns the whole packet's length when one is there, 0 while more bytes are needed, and
        /// -1 when the first byte cannot start such a packet.
        /// </summary>
        public static int Frame(Func<int, byte> peek, int count, byte type)
        {
            byte[] start = { Sync0, Sync1, type };
            for (int i = 0; i < start.Length && i < count; i++)
            {
                if (peek(i) != start[i])
                {
                    return -1;
                }
            }

            if (count < HeaderLength)
            {
                return 0;
            }

            int length = HeaderLength + (peek(7) | (peek(8) << 8)) + 1;
            return (count < length) ? 0 : length;
        }

        /// <summary>
        /// Reads the packet that Frame found at the front.
        /// </summary>
        public static RecordData Decode(Func<int, byte> peek)
        {
            RecordData data = new RecordData();
            data.SeqNum = (uint)(peek(3) | (peek(4) << 8) | (peek(5) << 16) | (peek(6) << 24));
            data.DataLength = (ushort)(peek(7) | (peek(8) << 8));
            data.Data = new byte[data.DataLength];
            for (int i = 0; i < data.DataLength; i++)
            {
                data.Data[i] = peek(HeaderLength + i);
            }
            data.Checksum = peek(HeaderLength + data.DataLength);
            return data;
        }

        /// <summary>
        /// Setup payload: sample rate, format, device type, channel count, the eight channel
        /// sources, the data payload length, and the playback URL (empty without playback).
        /// </summary>
        public static byte[] EncodeSetup(SampleConfig config, int payloadLength, string url)
        {
            MemoryStream stream = new MemoryStream();
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(config.SampleRate);
                writer.Write((byte)config.Format);
                writer.Write((byte)config.DeviceType);
                writer.Write(config.ChannelCount);
                for (int i = 0; i < SampleConfig.MaxChannelCount; i++)
                {
                    writer.Write(config.Channels[i]);
                }
                writer.Write((ushort)payloadLength);
                byte[] urlBytes = Encoding.UTF8.GetBytes(url ?? "");
                writer.Write((ushort)urlBytes.Length);
                writer.Write(urlBytes);
            }
            return stream.ToArray();
        }

        public static SampleConfig DecodeSetup(byte[] payload, out int payloadLength, out string url)
        {
            using (BinaryReader reader = new BinaryReader(new MemoryStream(payload)))
            {
                SampleConfig config = new SampleConfig();
                config.SampleRate = reader.ReadUInt32();
                config.Format = (PcmFormat)reader.ReadByte();
                config.DeviceType = (PrivevioDeviceType)reader.ReadByte();
                config.ChannelCount = reader.ReadUInt16();
                for (int i = 0; i < SampleConfig.MaxChannelCount; i++)
                {
                    config.Channels[i] = reader.ReadUInt32();
                }
                payloadLength = reader.ReadUInt16();
                url = Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadUInt16()));
                return config;
            }
        }
    }
}
