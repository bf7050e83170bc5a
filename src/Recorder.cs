/*
 * Defines serializable settings objects for an audio recording tool: chip descriptions, PCM sample
 * configuration, and runtime settings for serial, network, buffering and playback. Each class sets
 * defaults in a private Initialize, and its copy constructor copies field by field or falls back
 * to those defaults when given null. RtSettings copies its nested SampleConfig through
 * SampleConfig's copy constructor. Enum properties marked with StringEnumConverter are written to
 * JSON as names rather than numbers. ChipSettings holds a list of ChipInfo and copies each entry
 * into a new object.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using Newtonsoft.Json;

namespace GarvoBex
{
    /**
     *	The exported chip information
     */
    [Serializable]
    public class ChipInfo {
        /// which chip id
        public string ChipID { get; set; }
        /// used serial port speed
        public int SerialBaudRate { get; set; }
        /// analog microphone device number
        public int AmicNum { get; set; }
        /// digital microphone device number
        public int DmicNum { get; set; }
        /// echo cancellation, minimum device number
        public int MinRefNum { get; set; }
        /// echo cancellation, maximun device number
        public int MaxRefNum { get; set; }

        /// <summary>
        /// Defaults used by the parameterless constructor and by the copy constructor when given
        /// null: empty chip id, 3000000 baud, no microphones, and one reference device as both
        /// minimum and maximum.
        /// </summary>
        private void Initialize()
        {
            ChipID = "";
            SerialBaudRate = 3000000;
            AmicNum = 0;
            DmicNum = 0;
            MinRefNum = 1;
            MaxRefNum = 1;
        }

        public ChipInfo(){
            Initialize();
        }
        public ChipInfo(ChipInfo chip) {
            if (chip != null)
            {
                // String.Copy throws on null, so the source chip must have a non-null ChipID.
                ChipID = String.Copy(chip.ChipID);
                SerialBaudRate = chip.SerialBaudRate;
                AmicNum = chip.AmicNum;
                DmicNum = chip.DmicNum;
                MinRefNum = chip.MinRefNum;
                MaxRefNum = chip.MaxRefNum;
            }
            else
            {
                Initialize();
            }
        }

        public override bool Equals(object obj) {
            if (obj == null) return false;

            // Exact runtime type comparison, so an instance of a derived class never equals a
            // plain ChipInfo even when every field matches.
            if (!obj.GetType().Equals(GetType())) return false;

            ChipInfo t = obj as ChipInfo;

            if (!String.Equals(t.ChipID, ChipID)) return false;
            if (t.SerialBaudRate != SerialBaudRate) return false;
            if (t.AmicNum != AmicNum) return false;
            if (t.DmicNum != DmicNum) return false;
            if (t.MinRefNum != MinRefNum) return false;
            if (t.MaxRefNum != MaxRefNum) return false;

            return true;
        }

        public override int GetHashCode()
        {
          // Adds the id's hash to the numeric fields in unchecked arithmetic, so large sums wrap.
          // ChipID must be non-null here. Objects that are equal under Equals always produce the
          // same sum.
          return (ChipID.GetHashCode() + SerialBaudRate + AmicNum + DmicNum + MinRefNum + MaxRefNum);
        }
    }


	[Serializable]
	public class SampleConfig
	{
        [NonSerialized]
        public const int MaxChannelCount = 8;
        
		public uint SampleRate { get; set; }

        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public PcmFormat Format { get; set; }

        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public PrivevioDeviceType DeviceType { get; set; }
		public ushort ChannelCount { get; set; }
		/// <summary>
		/// A public field, not a property. Every constructor allocates MaxChannelCount (8) slots,
		/// whatever ChannelCount is.
		/// </summary>
		public uint[] Channels;

		public SampleConfig()
		{
            Initialize();
		}

		public SampleConfig(SampleConfig config){
            if (config != null)
            {
                SampleRate = config.SampleRate;
                Format = config.Format;
                DeviceType = config.DeviceType;
                ChannelCount = config.ChannelCount;
                // Copies all 8 slots, so the source's Channels array must hold at least
                // MaxChannelCount entries. A shorter array throws IndexOutOfRangeException.
                Channels = new uint[MaxChannelCount];
                for (int i = 0; i < MaxChannelCount; i++)
                {
                    Channels[i] = config.Channels[i];
                }
            }else{
                Initialize();
            }
		}

        private void Initialize(){
            SampleRate = 48000u;
            Format = PcmFormat.PCM_8_BIT;
            DeviceType = PrivevioDeviceType.RTPIN_IN_MIC;
            ChannelCount = 3;
            Channels = new uint[MaxChannelCount];
            for (int i = 0; i < MaxChannelCount; i++)
            {
                // Every slot starts UNUSED, including the slots beyond ChannelCount.
                Channels[i] = (uint)AudioSource.UNUSED;
            }
        }

        public uint GetAverageBytesPerSecond()
        {
            // The result comes entirely from AudioUtils.GetDataRate, which is given the format,
            // channel count and sample rate.
            return AudioUtils.GetDataRate(Format, ChannelCount, SampleRate);
        }

        public ushort GetBytesPerSample()
        {
            // Bytes in one frame across all channels. For example, a 2-byte format with 3 channels
            // gives 6.
            return (ushort)(AudioUtils.GetPcmByteWidth(Format) * ChannelCount);
        }

        public ushort GetBitsPerSample()
        {
            // Bits of a single channel's sample, not of the whole frame as in GetBytesPerSample.
            // For example, a 2-byte format gives 16.
            return (ushort)(AudioUtils.GetPcmByteWidth(Format) * 8);
        }
	}

    [Serializable]
    public class RtSettings
    {
        /// <summary>
        /// Public field. The copy constructor builds a new SampleConfig from it, so a null source
        /// Config becomes a default configuration.
        /// </summary>
        public SampleConfig Config;
        public string ChipID { get; set; }
        public string IpAddress { get; set; }
        public string SerialPort { get; set; }
        public string PlaybackURL { get; set; }

        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public AudioTestMode TestMode { get; set; }

        public int SerialBaudRate { get; set; }
        public int SerialDataBits { get; set; }

        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public StopBits SerialStopBits { get; set; }

        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public Parity SerialParity { get; set; }
        public bool SerialHwFlowCtrl { get; set; }
        public int SerialRxBufferLength { get; set; }
        public int DataRateThreshold { get; set; }
        public int DataPayloadLength { get; set; }
        public int DataBufferLength { get; set; }
        public ulong MaxRxDataLength { get; set; }
        public int PlaybackVolume { get; set; }

        public bool GenWavFile { get; set; }

        public RtSettings()
        {
            Initialize();
        }

        public RtSettings(RtSettings settings)
        {
            if (settings != null)
            {
                // Each String.Copy throws on null, so all four source strings must be set.
                ChipID = String.Copy(settings.ChipID);
                IpAddress = String.Copy(settings.IpAddress);
                SerialPort = String.Copy(settings.SerialPort);
                PlaybackURL = String.Copy(settings.PlaybackURL);
                TestMode = settings.TestMode;

                SerialBaudRate = settings.SerialBaudRate;
                SerialDataBits = settings.SerialDataBits;
                SerialStopBits = settings.SerialStopBits;
                SerialParity = settings.SerialParity;
                SerialHwFlowCtrl = settings.SerialHwFlowCtrl;

                DataRateThreshold = settings.DataRateThreshold;
                SerialRxBufferLength = settings.SerialRxBufferLength;
                DataPayloadLength = settings.DataPayloadLength;
                DataBufferLength = settings.DataBufferLength;
                MaxRxDataLength = settings.MaxRxDataLength;
                // Volume is clamped to 0..100 only here: 150 becomes 100 and -5 becomes 0. The
                // property setter accepts any value.
                if (settings.PlaybackVolume < 0)
                {
                    PlaybackVolume = 0;
                }
                else if (settings.PlaybackVolume > 100)
                {
                    PlaybackVolume = 100;
                }
                else
                {
                    PlaybackVolume = settings.PlaybackVolume;
                }

                GenWavFile = settings.GenWavFile;

                Config = new SampleConfig(settings.Config);
            }
            else
            {
                Initialize();
            }
        }

        private void Initialize()
        {
            // Defaults used by the parameterless constructor and by the copy constructor when
            // given null.
            ChipID = "AmebaSmart";
            IpAddress = "127.0.0.1";
            SerialPort = "";
            PlaybackURL = "";
            TestMode = AudioTestMode.RecordOnly;

            SerialBaudRate = 3000000;
            SerialDataBits = 8;
            SerialStopBits = StopBits.One;
            SerialParity = Parity.None;
            SerialHwFlowCtrl = false;
            DataPayloadLength = 2048;
            DataRateThreshold = 90;
            // 32 * 1024 = 32768 bytes for the serial receive buffer.
            SerialRxBufferLength = 32 * 1024;
            // 4 * 1024 * 1024 = 4194304 bytes for the data buffer.
            DataBufferLength = 4 * 1024 * 1024;
            // The property is a ulong, but the default is the 32-bit limit, 4294967295.
            MaxRxDataLength = uint.MaxValue;
            PlaybackVolume = 50;

            GenWavFile = false;
            Config = new SampleConfig();
        }
    }

    /// <summary>
    /// The chips listed in Chip.json.
    /// </summary>
    [Serializable]
    public class ChipSettings
    {
        public List<ChipInfo> Chips { get; set; }

        /// <summary>
        /// Kept out of JSON because it is derived from Chips.
        /// </summary>
        [JsonIgnore]
        public int Count
        {
            get { return Chips.Count; }
        }

        public ChipInfo this[int index]
        {
            // Read-only indexer. An index outside 0..Count-1 throws ArgumentOutOfRangeException
            // from List.
            get { return Chips[index]; }
        }

        public ChipSettings()
        {
            Chips = new List<ChipInfo>();
        }

        public ChipSettings(ChipSettings settings)
        {
            Chips = new List<ChipInfo>();
            // Unlike the other copy constructors, this one has no null branch, so settings must be
            // non-null. A null entry in the list becomes a default ChipInfo through ChipInfo's
            // null branch.
            foreach (ChipInfo chip in settings.Chips)
            {
                Chips.Add(new ChipInfo(chip));
            }
        }
    }
}
