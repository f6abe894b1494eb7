using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The missions panel of the start menu.
/// </summary>
public class StartMissionsManager : Singleton<StartMissionsManager>
{
    public Text[] missionsText;

    protected void Awake()
    {
        // Found through Instance also while the panel is hidden.
        _instance = this;
    }

    public void ShowMissions()
    {
        for (int i = 0; i < missionsText.Length; i++)
        {
            var status = MissionManagerV2.Instance.GetMissionStatus(i);
            missionsText[i].text = status.Text.ToUpper() + "   " + status.CurrentAmount + "/" + status.TargetAmount;
        }
    }
}
