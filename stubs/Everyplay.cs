// Stand-in for the Everyplay gameplay-recording SDK. Plain: it is supported, and it only keeps
// whether it is recording, the metadata it was given and whether its sharing modal was shown.
using System.Collections.Generic;

public static class Everyplay
{
    public static bool IsRecording { get; set; }
    public static bool SharingModalShown { get; set; }
    public static Dictionary<string, object> Metadata { get; } = new Dictionary<string, object>();

    public static bool IsSupported() { return true; }

    public static void SetDisableSingleCoreDevices(bool disable) { }

    public static void StartRecording() { IsRecording = true; }

    public static void StopRecording() { IsRecording = false; }

    public static void ShowSharingModal() { SharingModalShown = true; }

    public static void SetMetadata(string key, object val) { Metadata[key] = val; }
}
