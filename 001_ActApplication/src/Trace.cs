using System.Diagnostics;

namespace Act.Shared.Diagnostics
{
    public enum TraceCategory
    {
        UserInterface
    }

    /// <summary>Trace lines of the application, written through System.Diagnostics.Trace and its configured listeners.</summary>
    public sealed class Trace
    {
        private Trace()
        {
        }

        public static void WriteLine(object value, TraceCategory category, TraceLevel level)
        {
            System.Diagnostics.Trace.WriteLine(value, level + " " + category);
        }
    }
}
