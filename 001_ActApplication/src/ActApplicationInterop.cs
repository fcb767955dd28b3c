using Act.UI;

namespace Act.Application.Interop
{
    /// <summary>Keeps the running application for callers outside it; made once the main window exists.</summary>
    public class ActApplicationInterop
    {
        private static ActApplication current;

        public ActApplicationInterop()
        {
            current = ActApplication.Current;
        }

        public static ActApplication Current
        {
            get { return current; }
        }
    }
}
