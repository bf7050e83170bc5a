/*
 * Pairs a channel-number label with a source combo box and a REF check box, and exposes their
 * combined state as one packed uint through Source, encoded and decoded by AudioUtils. Initialize
 * must run first: it stores the AudioInterface that both event handlers call and enables the
 * control based on the channel count. When chip info is available, it also rebuilds the combo list
 * from the chip's analog and digital mic counts before applying the starting source. Each
 * selection change or REF click then asks the interface to refresh its preview.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace GarvoBex
{
    public partial class AudioChannelControl : UserControl
    {
        private int mChannel;
        private AudioInterface mAudioInterface;

        [CategoryAttribute("Configuration"),
         BrowsableAttribute(true),
         DescriptionAttribute("Channel")]
        public int Channel
        {
            get
            {
                return mChannel;
            }

            set
            {
                mChannel = value;
                label_Channel.Text = string.Format("{0}#", value);
            }
        }

        [CategoryAttribute("Configuration"),
         BrowsableAttribute(true),
         DescriptionAttribute("REF")]
        public bool IsRef
        {
            get
            {
                return checkBox_REF.Checked;
            }

            // Private, so code outside the control changes REF only through the Source setter,
            // which keeps the flag paired with a source.
            private set
            {
                checkBox_REF.Checked = value;
            }
        }

        [CategoryAttribute("Configuration"),
         BrowsableAttribute(true),
         DescriptionAttribute("Source")]
        public uint Source
        {
            get
            {
                AudioSource source;
                if (comboBox_Source.SelectedItem != null)
                {
                    string sourceString = comboBox_Source.SelectedItem as string;
                    // Enum.Parse requires the selected text to be an AudioSource name; the items
                    // come from the designer list or from InitAudioSource.
                    source = (AudioSource)Enum.Parse(typeof(AudioSource), sourceString);
                }
                else
                {
                    // With no selection, the getter itself resets the control to UNUSED without
                    // REF, so reading Source can change the selection and raise
                    // SelectedIndexChanged.
                    IsRef = false;
                    source = AudioSource.UNUSED;
                    comboBox_Source.SelectedItem = source.ToString();
                }

                return AudioUtils.EncodeAudioSource(source, IsRef);
            }

            set
            {
                AudioSource source;
                bool isRef;
                AudioUtils.DecodeAudioSource(value, out source, out isRef);

                string sourceString = source.ToString();
                // A decoded source missing from the current list, such as AMIC3 on a chip with two
                // analog mics, falls back to UNUSED with REF cleared.
                if (comboBox_Source.Items.Contains(sourceString))
                {
                    comboBox_Source.SelectedItem = sourceString;
                }
                else
                {
                    source = AudioSource.UNUSED;
                    isRef = false;
                    comboBox_Source.SelectedItem = source.ToString();
                }

                IsRef = isRef;
            }
        }

        public AudioChannelControl()
        {
            InitializeComponent();

            // grow with the scaled children: Mono scales them but keeps the designer size
            AutoSize = true;

            ControlUtils.DisableMouseWheel(comboBox_Source);
        }

        public void Initialize(AudioInterface iAudioInterface, uint source, int channels)
        {
            mAudioInterface = iAudioInterface;
            // The control is enabled only when Channel is below the count: with channels = 2,
            // Channel 0 and 1 are enabled and Channel 2 is not.
            Enabled = channels > Channel;

            ChipInfo chipInfo = mAudioInterface.GetChipInfo();
            // Without chip info the combo keeps its existing items and the starting source is not
            // applied.
            if (chipInfo != null)
            {
                InitAudioSource(chipInfo, source);
            }
        }

        private void InitAudioSource(ChipInfo chipInfo, uint source)
        {
            //
            // Initalize Combox
            //
            comboBox_Source.Items.Clear();
            // UNUSED always comes first; mic items are numbered from 0, and a zero count adds
            // none.
            comboBox_Source.Items.Add(AudioSource.UNUSED.ToString());
            for (int i = 0; i < chipInfo.AmicNum; i++)
            {
                comboBox_Source.Items.Add(string.Format("AMIC{0}", i));
            }

            for (int i = 0; i < chipInfo.DmicNum; i++)
            {
                comboBox_Source.Items.Add(string.Format("DMIC{0}", i));
            }

            // Applied only after the list is rebuilt, because the setter checks membership against
            // the new items.
            Source = source;
        }

        /// <summary>
        /// Both handlers use the interface stored by Initialize, so the control must be initialized
        /// before its selection or REF state changes.
        /// </summary>
        private void checkBox_REF_Click(object sender, EventArgs e)
        {
            mAudioInterface.UpdatePreview();
        }

        private void comboBox_Source_SelectedIndexChanged(object sender, EventArgs e)
        {
            mAudioInterface.UpdatePreview();
        }
    }
}
