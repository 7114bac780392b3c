/*
 * Tells a normal message apart from a mass-sent one.
 */
namespace MySites.Core.Entities
{
    public enum MessageFlag
    {
        Normal,
        MassSend
    }
}
