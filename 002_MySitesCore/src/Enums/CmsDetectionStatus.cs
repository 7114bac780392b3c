/*
 * Steps and outcomes of detecting a site's platform and downloading its feeds, including failure
 * reasons.
 */
namespace MySites.Core.Enums
{
    public enum CmsDetectionStatus
    {
        DetectingCms,
        CmsDetected,
        DownloadingRssFeeds,
        CmsNotDetected,
        DetectionCancelled,
        InvalidUrl,
        NoFeedsAvailable,
        HttpRequestFailed,
        RequestTimeout,
        DownloadedFeedsWithNoItems,
    }
}
