namespace Fentera.Platform
{
    /// <summary>
    /// The outcome of signing the platform's user in or out, with the platform's message.
    /// </summary>
    public delegate void PlatformUserDelegate(bool a_successful, string a_message);
}
