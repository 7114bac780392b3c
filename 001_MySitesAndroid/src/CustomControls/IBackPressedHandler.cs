/*
 * Contract for an object that handles a back press itself.
 */
namespace MySites.Android.CustomControls
{
    public interface IBackPressedHandler
    {
        void OnBackPressed();
    }
}
