/*
 * Unit checks of the recording building blocks, run without the window. They cover source encoding
 * with its REF flag and data rates from format, channel count and rate. They also cover packets
 * built by PrivevioProtocol and read back through RingBufferManager, and the WAV header that
 * WavHelper writes from a SampleConfig.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

namespace GarvoBex.Tests
{
    /// <summary>
    /// The rules that recording rests on: source encoding, data rate, packets, the ring buffer,
    /// the WAV header.
    /// </summary>
    public class PartsTests
    {
        [Fact]
        public void SourcesEncodeWithTheirRefFlag()
        {
            // UNUSED encodes to 65535, decodes back to UNUSED without REF, and is not a valid
            // source.
            Assert.Equal(65535u, AudioUtils.EncodeAudioSource(AudioSource.UNUSED, false));
            AudioSource source;
            bool isRef;
            AudioUtils.DecodeAudioSource(65535u, out source, out isRef);
            Assert.Equal(AudioSource.UNUSED, source);
            Assert.False(isRef);
            Assert.False(AudioUtils.IsSourceValid(65535u));

            // DMIC7 with REF must round-trip both the source and the flag, and IsRef must read the
            // flag from the encoded value alone.
            uint dmic = AudioUtils.EncodeAudioSource(AudioSource.DMIC7, true);
            AudioUtils.DecodeAudioSource(dmic, out source, out isRef);
            Assert.Equal(AudioSource.DMIC7, source);
            Assert.True(isRef && AudioUtils.IsRef(dmic) && AudioUtils.IsSourceValid(dmic));
            Assert.False(AudioUtils.IsRef(AudioUtils.EncodeAudioSource(AudioSource.AMIC1, false)));
            // REF on an unused channel is still no source
            Assert.False(AudioUtils.IsSourceValid(AudioUtils.EncodeAudioSource(AudioSource.UNUSED, true)));
        }

        [Theory]
        [InlineData(PcmFormat.PCM_8_BIT, 3, 48000, 144000)]
        [InlineData(PcmFormat.PCM_24_BIT_PACKED, 9, 192000, 5184000)]
        [InlineData(PcmFormat.PCM_FLOAT, 4, 44100, 705600)]
        public void DataRateIsBytesPerSecond(PcmFormat format, ushort channels, uint rate, uint expected)
        {
            // The rate is bytes per sample times channels times rate: 1×3×48000 = 144000, packed
            // 24-bit 3×9×192000 = 5184000, float 4×4×44100 = 705600.
            Assert.Equal(expected, AudioUtils.GetDataRate(format, channels, rate));
        }

        private static byte[] Packet(uint seq, params byte[] payload)
        {
            // Builds a data-type packet with the given sequence number and payload bytes.
            return PrivevioProtocol.BuildPacket(PrivevioProtocol.TypeData, seq, payload);
        }

        [Fact]
        public void ChecksumIsTheXorOfThePayload()
        {
            byte[] packet = Packet(1, 0x01, 0x02, 0x04);
            // The packet's last byte is the checksum: 0x01 ^ 0x02 ^ 0x04 = 0x07.
            Assert.Equal(0x07, packet[packet.Length - 1]);

            // a corrupted payload byte no longer matches the checksum read with it
            packet[PrivevioProtocol.HeaderLength] ^= 0x10;
            // Read still hands back the corrupted packet, so the checksum comparison happens
            // afterwards, over the payload it returns.
            RingBufferManager ring = new RingBufferManager(64);
            ring.Write(packet, 0, packet.Length);
            RecordData data;
            Assert.True(ring.Read(out data));
            Assert.NotEqual(PrivevioProtocol.Checksum(data.Data, 0, data.DataLength), data.Checksum);
        }

        [Fact]
        public void RingResyncsPastGarbageAndWaitsForWholePackets()
        {
            RingBufferManager ring = new RingBufferManager(64);
            byte[] garbage = { 0x00, 0xA5, 0xA5, 0x5A, 0x81, 0x5A };
            byte[] packet = Packet(7, 1, 2, 3, 4);
            RecordData data;

            // The six leading bytes must be skipped. Only five packet bytes go in first, so Read
            // reports nothing until the rest arrives.
            Assert.True(ring.Write(garbage, 0, garbage.Length));
            Assert.True(ring.Write(packet, 0, 5));
            Assert.False(ring.Read(out data));
            Assert.True(ring.Write(packet, 5, packet.Length - 5));
            Assert.True(ring.Read(out data));
            Assert.Equal(7u, data.SeqNum);
            Assert.Equal(4, data.DataLength);
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, data.Data);
            // Once the single packet has been taken, nothing is left to read.
            Assert.False(ring.Read(out data));

            // the ring wraps around its end
            for (uint seq = 8; seq < 20; seq++)
            {
                // Repeated write-then-read rounds carry the positions past the 64-byte end. Each
                // packet must still come back whole, with its own sequence number and first
                // payload byte.
                packet = Packet(seq, (byte)seq, 9, 9, 9, 9);
                Assert.True(ring.Write(packet, 0, packet.Length));
                Assert.True(ring.Read(out data));
                Assert.Equal(seq, data.SeqNum);
                Assert.Equal((byte)seq, data.Data[0]);
            }
        }

        [Fact]
        public void RingRefusesWhatDoesNotFit()
        {
            // A 20-byte ring takes this six-byte-payload packet once. A second copy does not fit,
            // so Write returns false and only one packet is readable. Reading it frees room for
            // another write.
            RingBufferManager ring = new RingBufferManager(20);
            byte[] packet = Packet(1, 1, 2, 3, 4, 5, 6);
            Assert.True(ring.Write(packet, 0, packet.Length));
            Assert.False(ring.Write(packet, 0, packet.Length));
            RecordData data;
            Assert.True(ring.Read(out data));
            Assert.False(ring.Read(out data));
            Assert.True(ring.Write(packet, 0, packet.Length));
        }

        [Fact]
        public void WavHeaderComesFromTheSampleConfig()
        {
            string path = Path.GetTempFileName();
            // 16-bit samples, 3 channels and 48000 Hz give a byte rate of 48000 × 3 × 2 = 288000
            // and a block align of 6.
            SampleConfig config = new SampleConfig { Format = PcmFormat.PCM_16_BIT, ChannelCount = 3, SampleRate = 48000 };
            WavHelper wav = new WavHelper(path, config, false);
            // Writes the 60 bytes of the 100-byte buffer that start at offset 10.
            wav.WriteAudioData(new byte[100], 10, 60);
            wav.Stop();

            using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
            {
                Assert.Equal("RIFF", Encoding.ASCII.GetString(reader.ReadBytes(4)));
                // The RIFF size counts the 36 header bytes after this field plus the 60 data
                // bytes.
                Assert.Equal(36u + 60u, reader.ReadUInt32());
                Assert.Equal("WAVEfmt ", Encoding.ASCII.GetString(reader.ReadBytes(8)));
                Assert.Equal(16u, reader.ReadUInt32());
                Assert.Equal(1, reader.ReadUInt16());
                Assert.Equal(3, reader.ReadUInt16());
                Assert.Equal(48000u, reader.ReadUInt32());
                Assert.Equal(288000u, reader.ReadUInt32());
                Assert.Equal(6, reader.ReadUInt16());
                Assert.Equal(16, reader.ReadUInt16());
                Assert.Equal("data", Encoding.ASCII.GetString(reader.ReadBytes(4)));
                Assert.Equal(60u, reader.ReadUInt32());
                // Exactly the 60 data bytes follow the header.
                Assert.Equal(60, reader.ReadBytes(100).Length);
            }

            config.Format = PcmFormat.PCM_FLOAT;
            wav = new WavHelper(path, config, false);
            wav.Stop();
            byte[] header = File.ReadAllBytes(path);
            // For PCM_FLOAT, the format tag at byte 20 is 3 and the bits per sample at byte 34 are
            // 32.
            Assert.Equal(3, BitConverter.ToUInt16(header, 20));
            Assert.Equal(32, BitConverter.ToUInt16(header, 34));

            // With the third argument true, no header is written and the file holds only the data
            // bytes.
            wav = new WavHelper(path, config, true);
            wav.WriteAudioData(new byte[] { 1, 2, 3 }, 0, 3);
            wav.Stop();
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(path));
        }
    }
}
