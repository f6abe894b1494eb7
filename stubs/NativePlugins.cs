// Stand-in for VoxelBusters NativePlugins' sharing service (Facebook and Twitter share views).
// Plain: both services are available, and ShowView keeps the composer it was shown and answers
// at once that the share completed.
namespace VoxelBusters.NativePlugins
{
    using VoxelBusters.NativePlugins.Sharing;

    public enum eShareResult { CLOSED, COMPLETED }

    public delegate void SharingCompletion(eShareResult result);

    public static class NPBinding
    {
        public static SharingService Sharing { get; } = new SharingService();
    }

    // Named apart from the namespace VoxelBusters.NativePlugins.Sharing.
    public class SharingService
    {
        // The last composer shown (test state; a host may set it back to null).
        public ShareComposer LastComposer { get; set; }

        public bool IsFBShareServiceAvailable() { return true; }

        public bool IsTwitterShareServiceAvailable() { return true; }

        public void ShowView(ShareComposer composer, SharingCompletion onCompletion)
        {
            LastComposer = composer;
            if (onCompletion != null) { onCompletion(eShareResult.COMPLETED); }
        }
    }
}

namespace VoxelBusters.NativePlugins.Sharing
{
    public abstract class ShareComposer
    {
        public string Text { get; set; }
        public string ImagePath { get; private set; }

        public void AttachImageAtPath(string imagePath)
        {
            ImagePath = imagePath;
        }
    }

    public class FBShareComposer : ShareComposer { }

    public class TwitterShareComposer : ShareComposer { }
}
