namespace Fentera
{
    /// <summary>
    /// The one-way inputs that InputManager.GetFloat reads.
    /// </summary>
    public enum InputFloat
    {
        Scroll
    }
}
