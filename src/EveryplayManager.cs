/*
 * Forwards recording, the sharing modal, score metadata and support checks to the static Everyplay
 * API; Awake disables single-core devices before setting the singleton.
 */
using UnityEngine;

public class EveryplayManager : Singleton<EveryplayManager>
{
	private void Awake ()
    {
        Everyplay.SetDisableSingleCoreDevices (true);
        _instance = this;
	}

    public void StartRecording()
    {
        Everyplay.StartRecording ();
	}

    public void StopRecording()
    {
        Everyplay.StopRecording ();
	}

    public void ShowHUD()
    {
        Everyplay.ShowSharingModal();
	}

    public void SetScore(int score)
    {
        Everyplay.SetMetadata("score", score);
	}

    public bool CheckIfSupported()
    {
        return Everyplay.IsSupported();
    }
}
