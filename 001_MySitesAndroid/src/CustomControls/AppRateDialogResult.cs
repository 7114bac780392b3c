/*
 * Lists the three answers a rate-the-app prompt can return.
 */
namespace MySites.Android.CustomControls
{
    public enum AppRateDialogResult
    {
        DontRate,
        Later,
        RateNow
    }
}
