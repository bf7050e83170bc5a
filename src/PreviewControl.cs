using System.Drawing;
using System.Windows.Forms;

namespace GarvoBex
{
    /// <summary>
    /// A row of channel previews, one per channel control.
    /// </summary>
    public class PreviewControl : UserControl
    {
        private readonly ChannelPreviewControl[] mChannels = new ChannelPreviewControl[SampleConfig.MaxChannelCount];

        public PreviewControl()
        {
            // grow with the scaled children: Mono scales them but keeps the designer size
            AutoSize = true;
            for (int i = 0; i < mChannels.Length; i++)
            {
                mChannels[i] = new ChannelPreviewControl();
                mChannels[i].Name = string.Format("channelPreviewControl{0}", i + 1);
                mChannels[i].Location = new Point(i * 41, 0);
                mChannels[i].AutoSize = true;
                Controls.Add(mChannels[i]);
            }
        }

        /// <summary>
        /// Channels 1 to ChannelCount - 1 show their source; the others, like the reserved OUT
        /// channel, are shown invalid.
        /// </summary>
        public void UpdatePreview(SampleConfig config)
        {
            for (int i = 0; i < mChannels.Length; i++)
            {
                mChannels[i].UpdatePreview(config.Channels[i], i < config.ChannelCount - 1);
            }
        }
    }
}
