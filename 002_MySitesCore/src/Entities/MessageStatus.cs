/*
 * Combines message direction, received or sent, with its read state.
 */
namespace MySites.Core.Entities
{
    public enum MessageStatus
    {
        ReceivedNotRead,
        SentNotReadByRecepient,
        Received,
        Sent
    }
}
