/*
 * Base for scene objects that react to contacts whose layer is in InteractionMask. The first
 * accepted contact subscribes Restore to GameManager.RestoreSceneObjects. Restore clears the flag
 * so that a later contact subscribes again, and destruction unsubscribes.
 */
using UnityEngine;

public class InteractiveObject : MonoBehaviour
{
    public Renderer Renderer;
    public LayerMask InteractionMask;
    private bool interacted = false;

    protected virtual void OnDestroy()
    {
        if (GameManager.Instance != null) { GameManager.Instance.RestoreSceneObjects -= Restore; }
    }

    protected virtual void OnCollisionEnter(Collision collision)
    {
        if (EvaluateGo(collision.collider.gameObject))
        {
            Interact(collision.collider.gameObject);
        }
    }
    protected virtual void OnTriggerEnter(Collider collider)
    {
        if (EvaluateGo(collider.gameObject))
        {
            Interact(collider.gameObject);
        }
    }

    protected bool EvaluateGo(GameObject go)
    {
        // Layer 8 gives bit 256, and the contact counts only if InteractionMask has that bit set.
        var mask = (1 << go.layer);
        var asInt = (int)InteractionMask;
        return ((mask & asInt) != 0);
    }

    protected virtual void Interact(GameObject go)
    {
        if (!interacted)
        {
            interacted = true;
            GameManager.Instance.RestoreSceneObjects += Restore;
        }
    }

    public virtual void Restore()
    {
        interacted = false;
    }
}
