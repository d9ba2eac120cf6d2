namespace jp.Properties
{
    /// <summary>
    /// The alternative toolbar images of the compose window (IconType 1), from Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static System.Resources.ResourceManager resourceMan =
            new System.Resources.ResourceManager("jp.Properties.Resources", typeof(Resources).Assembly);

        internal static System.Drawing.Bitmap send
        {
            get { return (System.Drawing.Bitmap)resourceMan.GetObject("send"); }
        }

        internal static System.Drawing.Bitmap add
        {
            get { return (System.Drawing.Bitmap)resourceMan.GetObject("add"); }
        }

        internal static System.Drawing.Bitmap address
        {
            get { return (System.Drawing.Bitmap)resourceMan.GetObject("address"); }
        }

        internal static System.Drawing.Bitmap help
        {
            get { return (System.Drawing.Bitmap)resourceMan.GetObject("help"); }
        }

        internal static System.Drawing.Bitmap close
        {
            get { return (System.Drawing.Bitmap)resourceMan.GetObject("close"); }
        }
    }
}
