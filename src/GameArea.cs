/*
 * On Awake, stores itself in the static GameAreas slot numbered by SelectedArea, replacing any
 * earlier area with the same value.
 */
using UnityEngine;

public class GameArea : MonoBehaviour
{
    public enum Area
    {
        City = 0,
        Worm = 1
    }

    public AreaTrigger[] AreaTriggers;
    public Area SelectedArea;
    public static GameArea[] GameAreas = new GameArea[2];

    protected void Awake()
    {
        SetArea();
    }

    public void SetArea()
    {
        GameAreas[(int)SelectedArea] = this;
    }
}
