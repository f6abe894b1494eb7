/// <summary>
/// An object updated each frame by DefaultPUpdate.
/// </summary>
public interface IPUpdate
{
    void PUpdate();
}
