using UnityEngine;

/// <summary>
/// Base class of the overlay screens.
/// </summary>
public abstract class FinderBaseClass : MonoBehaviour
{
}
