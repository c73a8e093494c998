namespace Brarivik.ServiceTool.Properties
{
    using System.Drawing;
    using System.Resources;

    /// <summary>
    /// The images of Resources.resx (blank placeholders).
    /// </summary>
    internal class Resources
    {
        private static ResourceManager _resourceManager;

        internal static ResourceManager ResourceManager => _resourceManager ?? (_resourceManager = new ResourceManager("Brarivik.ServiceTool.Properties.Resources", typeof(Resources).Assembly));

        internal static Bitmap AutoScanActive => (Bitmap)ResourceManager.GetObject("AutoScanActive");

        internal static Bitmap AutoScanInactive => (Bitmap)ResourceManager.GetObject("AutoScanInactive");

        internal static Bitmap SwitchOn => (Bitmap)ResourceManager.GetObject("SwitchOn");

        internal static Bitmap SwitchOff => (Bitmap)ResourceManager.GetObject("SwitchOff");

        internal static Bitmap WinkOn3 => (Bitmap)ResourceManager.GetObject("WinkOn3");

        internal static Bitmap WinkOff3 => (Bitmap)ResourceManager.GetObject("WinkOff3");

        internal static Bitmap German2 => (Bitmap)ResourceManager.GetObject("German2");

        internal static Bitmap English2 => (Bitmap)ResourceManager.GetObject("English2");

        internal static Bitmap DHCPStart2 => (Bitmap)ResourceManager.GetObject("DHCPStart2");

        internal static Bitmap DHCPStop2 => (Bitmap)ResourceManager.GetObject("DHCPStop2");

        internal static Bitmap WinkOn_16 => (Bitmap)ResourceManager.GetObject("WinkOn_16");

        internal static Bitmap WinkOff_16 => (Bitmap)ResourceManager.GetObject("WinkOff_16");
    }
}
