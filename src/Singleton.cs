using UnityEngine;

/// <summary>
/// Base class of the managers: one instance, reached through Instance.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T _instance;

    /// <summary>
    /// The instance; found in the scene when unset or destroyed.
    /// </summary>
    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
            }

            return _instance;
        }
    }
}
