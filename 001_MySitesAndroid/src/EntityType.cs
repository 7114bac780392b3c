/*
 * Names three kinds of entity: feeds, forums and private messages.
 */
namespace MySites.Android
{
    public enum EntityType
    {
        Feed,
        Forum,
        PrivateMessages
    }
}
