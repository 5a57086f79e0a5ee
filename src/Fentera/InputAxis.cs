namespace Fentera
{
    /// <summary>
    /// The two-way inputs that InputManager.GetAxis reads.
    /// </summary>
    public enum InputAxis
    {
        Move
    }
}
