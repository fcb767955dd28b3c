namespace ActDiag
{
    /// <summary>
    /// The program hides some of its own strings and passes each through ӹ.ӷ or StringTable.Get
    /// with a number. These hand the text back as it was given, undecoded, so what is built from
    /// it reaches the server (or the connection string parser) as it stands in the code.
    /// </summary>
    internal static class ӹ
    {
        internal static string ӷ(string text, int key)
        {
            return text;
        }
    }

    internal static class StringTable
    {
        internal static string Get(string text, int key)
        {
            return text;
        }
    }
}
