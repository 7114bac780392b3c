/*
 * Tells a first show apart from moving to the next or previous item.
 */
namespace MySites.Android.Views
{
    enum ShowType
    {
        FirstShow,
        NextItem,
        PrevItem
    }
}
