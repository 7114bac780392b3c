/*
 * Chooses whether a network task runs on Wi-Fi only or on any connection.
 */
namespace MySites.Core.Enums
{
    public enum NetworkConnectionType
    {
        WiFi,
        Any
    }
}
