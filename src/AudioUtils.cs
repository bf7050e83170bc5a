using System;

namespace GarvoBex
{
    public static class AudioUtils
    {
        /// REF flag of an encoded channel source; the low 16 bits hold the AudioSource.
        private const uint RefFlag = 0x10000u;

        private const uint SourceMask = 0xFFFFu;

        /// <summary>
        /// UNUSED without REF gives 65535, the value of an unset channel.
        /// </summary>
        public static uint EncodeAudioSource(AudioSource source, bool isRef)
        {
            return ((uint)source & SourceMask) | (isRef ? RefFlag : 0u);
        }

        /// <summary>
        /// A value whose low 16 bits name no source decodes as UNUSED.
        /// </summary>
        public static void DecodeAudioSource(uint value, out AudioSource source, out bool isRef)
        {
            source = (AudioSource)(value & SourceMask);
            if (!Enum.IsDefined(typeof(AudioSource), source))
            {
                source = AudioSource.UNUSED;
            }
            isRef = (value & RefFlag) != 0;
        }

        public static bool IsSourceValid(uint value)
        {
            AudioSource source;
            bool isRef;
            DecodeAudioSource(value, out source, out isRef);
            return source != AudioSource.UNUSED;
        }

        public static bool IsRef(uint value)
        {
            return (value & RefFlag) != 0;
        }

        /// <summary>
        /// Bytes of one sample of one channel.
        /// </summary>
        public static int GetPcmByteWidth(PcmFormat format)
        {
            switch (format)
            {
                case PcmFormat.PCM_8_BIT:
                    return 1;
                case PcmFormat.PCM_16_BIT:
                    return 2;
                case PcmFormat.PCM_24_BIT_PACKED:
                    return 3;
                default:
                    // PCM_32_BIT, PCM_FLOAT and PCM_8_24_BIT take four bytes
                    return 4;
            }
        }

        /// <summary>
        /// Bytes per second of all channels.
        /// </summary>
        public static uint GetDataRate(PcmFormat format, ushort channels, uint sampleRate)
        {
            return (uint)GetPcmByteWidth(format) * channels * sampleRate;
        }
    }
}
