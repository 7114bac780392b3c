/*
 * Yes/no dialog answer; Undefined comes first, so it is the default value.
 */
namespace MySites.Android.CustomControls
{
    public enum DialogResult
    {
        Undefined,
        Yes,
        No
    }
}
