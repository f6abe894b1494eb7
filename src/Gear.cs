/*
 * On Awake, reparents itself under the player car's socket chosen by CarSocket and moves to that
 * socket's origin.
 */
using UnityEngine;

public class Gear : MonoBehaviour
{
    public CarScript.Sockets CarSocket;
    protected virtual void Awake()
    {
        AttachSockets();
    }

    private void AttachSockets()
    {
        var socket = CarScript.Instance.sockets[(int)CarSocket];
        transform.SetParent(socket);
        transform.localPosition = Vector3.zero;
    }
}
