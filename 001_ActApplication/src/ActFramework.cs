namespace Act.Framework
{
    /// <summary>The application framework; its assembly carries the build version.</summary>
    public sealed class ActFramework
    {
    }
}
