/*
 * Shows one channel's packed source value as a source-name label with a REF label beneath it,
 * decoding the value with AudioUtils.
 */
using System.Windows.Forms;

namespace GarvoBex
{
    public partial class ChannelPreviewControl : UserControl
    {
        public ChannelPreviewControl()
        {
            InitializeComponent();
        }

        public void UpdatePreview(uint data, bool valid)
        {
            if (valid)
            {
                AudioSource source;
                bool isRef;
                AudioUtils.DecodeAudioSource(data, out source, out isRef);

                label_REF.Visible = isRef;

                // An UNUSED source still shows as N/A, whereas invalid data hides both labels
                // entirely.
                if (source == AudioSource.UNUSED)
                {
                    label_CH.Text = "N/A";
                }
                else
                {
                    label_CH.Text = source.ToString();
                }
                label_CH.Visible = true;
            }
            else
            {
                label_CH.Text = "N/A";
                label_CH.Visible = false;
                label_REF.Visible = false;
            }
        }
    }
}
