namespace Act.UI.Email
{
    /// <summary>The link to the e-mail client.</summary>
    public sealed class EmailConnector
    {
        /// Set when e-mail started the application (-e), so that e-mail is told once the user is logged on.
        public static bool NotifyEmailWhenLoggedOn;
    }
}
