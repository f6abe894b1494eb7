/// <summary>
/// An object updated each physics step by DefaultPUpdate.
/// </summary>
public interface IPFixedUpdate
{
    void PFixedUpdate();
}
