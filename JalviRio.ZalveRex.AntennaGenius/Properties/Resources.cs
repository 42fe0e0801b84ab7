using System.Drawing;

namespace JalviRio.ZalveRex.AntennaGenius.Properties
{
    /// <summary>
    /// The panel's resources, embedded in its assembly.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The program's icon, a blank placeholder.
        /// </summary>
        internal static Icon logo_signature
        {
            get
            {
                using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("logo_signature.ico"))
                    return new Icon(stream);
            }
        }
    }
}
