/*
 * Each property opens an embedded file through GetStream and builds a new Icon or Bitmap on every
 * get, so each caller gets its own object. A file is looked up by "GarvoBex.Resources." plus its
 * name, so Mute.png is found as GarvoBex.Resources.Mute.png.
 */
using System.Drawing;
using System.IO;

namespace GarvoBex.Properties
{
    /// <summary>
    /// The icon and pictures embedded from the Resources folder.
    /// </summary>
    internal static class Resources
    {
        internal static Icon Daltazo
        {
            get { return new Icon(GetStream("Daltazo.ico")); }
        }

        internal static Bitmap Mute
        {
            get { return new Bitmap(GetStream("Mute.png")); }
        }

        internal static Bitmap VolumeLow
        {
            get { return new Bitmap(GetStream("VolumeLow.png")); }
        }

        internal static Bitmap VolumeHigh
        {
            get { return new Bitmap(GetStream("VolumeHigh.png")); }
        }

        private static Stream GetStream(string name)
        {
            return typeof(Resources).Assembly.GetManifestResourceStream("GarvoBex.Resources." + name);
        }
    }
}
