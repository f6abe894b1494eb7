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
        // Always uses the first socket; CarSocket is not read here.
        var socket = CarScript.Instance.sockets[0];
        transform.SetParent(socket);
        transform.localPosition = Vector3.zero;
    }
}
