/*
 * Opens the output file on construction. WriteAudioData then appends bytes and counts them, and
 * Stop must come last: for WAV it seeks back to fill in the two size fields, then closes the file.
 * With savePcm only the sample bytes are written.
 */
using System.IO;
using System.Text;

namespace GarvoBex
{
    /// <summary>
    /// Writes the recorded audio as raw PCM, or as a WAV file whose header comes from the sample
    /// configuration.
    /// </summary>
    public class WavHelper
    {
        private const ushort WaveFormatPcm = 1;

        private const ushort WaveFormatIeeeFloat = 3;

        private readonly BinaryWriter mWriter;

        private readonly bool mSavePcm;

        private uint mDataLength;

        public WavHelper(string path, SampleConfig config, bool savePcm)
        {
            mSavePcm = savePcm;
            mWriter = new BinaryWriter(new FileStream(path, FileMode.Create, FileAccess.Write));

            // Stop patches offsets 4 and 40, which match this 44-byte layout when
            // GetAverageBytesPerSecond writes 4 bytes and GetBytesPerSample and GetBitsPerSample
            // write 2 each.
            if (!savePcm)
            {
                // the two sizes are written by Stop
                mWriter.Write(Encoding.ASCII.GetBytes("RIFF"));
                mWriter.Write(0u);
                mWriter.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                mWriter.Write(16u);
                // Only PCM_FLOAT gets the IEEE float tag; every other format, PCM_8_24_BIT
                // included, is tagged as integer PCM.
                mWriter.Write(config.Format == PcmFormat.PCM_FLOAT ? WaveFormatIeeeFloat : WaveFormatPcm);
                mWriter.Write(config.ChannelCount);
                mWriter.Write(config.SampleRate);
                mWriter.Write(config.GetAverageBytesPerSecond());
                mWriter.Write(config.GetBytesPerSample());
                mWriter.Write(config.GetBitsPerSample());
                mWriter.Write(Encoding.ASCII.GetBytes("data"));
                mWriter.Write(0u);
            }
        }

        public void WriteAudioData(byte[] data, int offset, int count)
        {
            mWriter.Write(data, offset, count);
            mDataLength += (uint)count;
        }

        public void Stop()
        {
            if (!mSavePcm)
            {
                mWriter.Seek(4, SeekOrigin.Begin);
                // The RIFF size counts everything after its own field: 36 header bytes plus data,
                // so 1000 audio bytes give 1036.
                mWriter.Write(36u + mDataLength);
                mWriter.Seek(40, SeekOrigin.Begin);
                mWriter.Write(mDataLength);
            }
            mWriter.Close();
        }
    }
}
