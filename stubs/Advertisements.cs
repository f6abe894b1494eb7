// Stand-in for Unity Ads (UnityEngine.Advertisements). Plain: no ad is ever ready and a shown ad
// reports Failed, unless a test's own SetTestAnswers call says otherwise.
namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public System.Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        static bool ready;
        static ShowResult answer = ShowResult.Failed;

        public static bool IsReady(string placementId = null) { return ready; }

        public static void Show(string placementId = null, ShowOptions showOptions = null)
        {
            if (showOptions != null && showOptions.resultCallback != null)
            {
                showOptions.resultCallback(ready ? answer : ShowResult.Failed);
            }
        }

        // Test-only: (false, Failed) restores the default.
        public static void SetTestAnswers(bool ready, ShowResult result)
        {
            Advertisement.ready = ready;
            answer = result;
        }
    }
}
