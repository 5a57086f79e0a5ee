/// <summary>
/// Something that carries voice clips, so they can be found, loaded from the profile and
/// evaluated.
/// </summary>
public interface IVoiceClipOwner
{
}
