using UnityEngine;

/// <summary>
/// On the player's car: busts the player who stays slow with an enemy close for too long.
/// </summary>
public class BustedSensor : MonoBehaviour, IPUpdate
{
    private CarScript car;
    private float timer;

    protected void Awake()
    {
        car = GetComponent<CarScript>();
    }

    protected void OnEnable()
    {
        DefaultPUpdate.AddConstantPUpdate(this);
    }

    protected void OnDisable()
    {
        DefaultPUpdate.RemoveConstantPUpdate(this);
    }

    /// <summary>
    /// A negative value gives that many seconds more before the next bust.
    /// </summary>
    public void SetTimer(float time)
    {
        timer = time;
    }

    public void PUpdate()
    {
        if (GameManager.gameStatus != GameManager.GameStatus.During)
        {
            timer = 0.0f;
            return;
        }

        if (car.actualSpeed < GameParams.bustedSpeed
            && EnemyManager.Instance.GetClosestEnemyDistanceFromPlayer() < GameParams.bustedDistance)
        {
            timer += Time.deltaTime;
            if (timer > GameParams.bustedTime)
            {
                InGameScreen.Instance.TriggerBusted();
            }
        }
        else if (timer > 0.0f)
        {
            timer = 0.0f;
        }
    }
}
