/// <summary>
/// A setting that may keep its default or be forced.
/// </summary>
public enum Choices
{
    AsDefault,
    Yes,
    No
}
