/*
 * Reacts to objects entering and leaving the pool. Enemy cars are told that they entered or left
 * this pool. The player's car turns the radioactive icon on or off and the looping warning sound
 * up or down. Leaving is handled for both collision and trigger exits.
 */
using UnityEngine;

/// <summary>
/// A radioactive pool: enemy cars inside take acid damage; the player hears it and sees the
/// radioactive icon.
/// </summary>
public class AcidPool : InteractiveObject
{
    protected override void Interact(GameObject go)
    {
        // The base handling runs first, before the car checks.
        base.Interact(go);

        EnemyCar enemyCar;
        CarScript car;
        // The enemy check comes first, so an object matching both counts only as an enemy car.
        if (EnemyCar.GetCar(go, out enemyCar))
        {
            enemyCar.EnterInAcidPool(this);
        }
        else if (CarScript.GetCar(go, out car))
        {
            ShowRadioactive(true);
        }
    }

    protected void OnCollisionExit(Collision collision)
    {
        EndInteract(collision.collider.gameObject);
    }

    protected void OnTriggerExit(Collider collider)
    {
        EndInteract(collider.gameObject);
    }

    private void EndInteract(GameObject go)
    {
        // Exits go through the same EvaluateGo check before anything changes.
        if (!EvaluateGo(go))
        {
            return;
        }

        EnemyCar enemyCar;
        CarScript car;
        if (EnemyCar.GetCar(go, out enemyCar))
        {
            enemyCar.ExitAcidPool(this);
        }
        else if (CarScript.GetCar(go, out car))
        {
            ShowRadioactive(false);
        }
    }

    private void ShowRadioactive(bool show)
    {
        InGameScreen.Instance.showRadiactiveIcon = show;
        AudioSource sound = SfxManager.Instance.radioactiveArea;
        // Hiding only mutes the sound; it keeps looping, so showing again finds it still playing
        // and just raises the volume.
        sound.volume = show ? 1.0f : 0.0f;
        if (show && !sound.isPlaying)
        {
            sound.loop = true;
            sound.Play();
        }
    }
}
