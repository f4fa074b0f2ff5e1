// Stand-in for VoxelBusters Cross Platform Native Plugins' NPBinding UI, sharing and rate-my-app (see README): logs what it was given.
using UnityEngine;
using VoxelBusters.NativePlugins;

public class NPBinding
{
    public static UI UI { get; } = new UI();
    public static Sharing Sharing { get; } = new Sharing();
    public static Utility Utility { get; } = new Utility();
}

namespace VoxelBusters.NativePlugins
{
    public enum eShareResult { CLOSED }

    public delegate void SharingCompletion(eShareResult _result);

    public class ShareSheet
    {
        public string Text { get; set; }
        public string URL { get; set; }
        internal bool screenShotAttached;

        public void AttachScreenShot() => screenShotAttached = true;
    }

    public class UI
    {
        public void SetPopoverPointAtLastTouchPosition() =>
            Debug.Log("[NPBinding] SetPopoverPointAtLastTouchPosition");
    }

    public class Sharing
    {
        public void ShowView(ShareSheet shareSheet, SharingCompletion onCompletion)
        {
            Debug.Log($"[NPBinding] Share: text \"{shareSheet.Text}\", URL {shareSheet.URL}, screenshot {shareSheet.screenShotAttached}");
            // No share view opens: the completion runs at once with CLOSED, the only result
            // defined here.
            onCompletion?.Invoke(eShareResult.CLOSED);
        }
    }

    public class RateMyApp
    {
        public void AskForReview() => Debug.Log("[NPBinding] RateMyApp.AskForReview");
    }

    public class Utility
    {
        public RateMyApp RateMyApp { get; } = new RateMyApp();
    }
}
