/*
 * Marks colliders with a kind of object and keeps a static lookup from collider to identifier
 * while each identifier is enabled. SetIdentifier fills Collider and ObjectType from the object's
 * own collider and tag, and it has to run before OnEnable registers the collider.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectIdentifier : MonoBehaviour
{
    public enum TypeOfObject
    {
        None,
        Destructable,
        Undestructable,
        UndestructablePsx,
        Player,
        Enemy,
        Terrain,
        Cash,
        Explosives,
        AcidPool,
        DontClip
    };

    public static Dictionary<Collider, ObjectIdentifier> ObjectsIdentifiers = new Dictionary<Collider, ObjectIdentifier>(256);
    public TypeOfObject ObjectType;
    public Collider Collider;

    /// <summary>
    /// Matching is exact and case-sensitive, and any tag not listed gives None.
    /// </summary>
    public static TypeOfObject TypeFromTag(string tag)
    {
        switch (tag)
        {
            case "Destructable":
                return TypeOfObject.Destructable;
            case "Undestructable":
                return TypeOfObject.Undestructable;
            case "Undestructable_psx":
                return TypeOfObject.UndestructablePsx;
            case "Player":
                return TypeOfObject.Player;
            case "Enemy":
                return TypeOfObject.Enemy;
            case "Terrain":
                return TypeOfObject.Terrain;
            case "Cash":
                return TypeOfObject.Cash;
            case "Explosives":
                return TypeOfObject.Explosives;
            case "AcidPool":
                return TypeOfObject.AcidPool;
            case "dontClipTag":
                return TypeOfObject.DontClip;
        }
        return TypeOfObject.None;
    }

    public void SetIdentifier()
    {
        Collider = GetComponent<Collider>();
        ObjectType = TypeFromTag(gameObject.tag);
    }

    protected void OnEnable()
    {
        // Dictionary.Add throws on a null key or on a collider that is already registered, so each
        // enabled identifier needs its own assigned collider.
        ObjectsIdentifiers.Add(Collider, this);
    }

    protected void OnDisable()
    {
        ObjectsIdentifiers.Remove(Collider);
    }
}
