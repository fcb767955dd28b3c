namespace ActDiag
{
    using System.Configuration;
    using System.Resources;

    /// <summary>
    /// What the whole program shares: its string table (Globals.resx) and the timeout of the long
    /// commands, the CommandTimeout setting of ActDiag.exe.config in seconds.
    /// </summary>
    internal static class Globals
    {
        internal static readonly ResourceManager Resources = new ResourceManager(typeof(Globals));
        internal static readonly int CommandTimeout = ReadCommandTimeout();

        private static int ReadCommandTimeout()
        {
            int seconds;
            return int.TryParse(ConfigurationManager.AppSettings["CommandTimeout"], out seconds) ? seconds : Constants.COMMAND_TIMEOUT;
        }
    }

    internal static class Constants
    {
        /// <summary>Seconds to wait for a connection to the ACT7 instance.</summary>
        internal const int TIMEOUT = 15;
        /// <summary>Seconds a command may run when no other timeout is set.</summary>
        internal const int COMMAND_TIMEOUT = 30;
    }
}
