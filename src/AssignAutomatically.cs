using System;

/// <summary>
/// Marks a field that the scene fills: on this object, or on the named child.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class AssignAutomatically : Attribute
{
    public enum SearchIn
    {
        Self,
        Children
    }

    public readonly SearchIn searchIn;
    public readonly string childName;

    public AssignAutomatically()
    {
    }

    public AssignAutomatically(SearchIn searchIn, string childName)
    {
        this.searchIn = searchIn;
        this.childName = childName;
    }
}
