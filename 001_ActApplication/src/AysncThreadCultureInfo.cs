using System.Globalization;

namespace Act.Shared.Utilities
{
    /// <summary>The UI culture that new worker threads take.</summary>
    public sealed class AysncThreadCultureInfo
    {
        private AysncThreadCultureInfo()
        {
        }

        public static CultureInfo ThreadUICultureInfo
        {
            get { return CultureInfo.DefaultThreadCurrentUICulture; }
            set { CultureInfo.DefaultThreadCurrentUICulture = value; }
        }
    }
}
