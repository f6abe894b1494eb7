// Stand-in for the Sunshine lighting effect (its light and camera scripts). Plain holders: the
// game only sets the light distance; nothing is drawn here.
using UnityEngine;

public class Sunshine : MonoBehaviour
{
    public float CustomLightDistance;
}

public class SunshineCamera : MonoBehaviour
{
}
