/*
 * Lists the kinds of session analytics event; the member's name becomes the posted EventType text.
 */
namespace RalveZo.Licensing.DotNet.Services
{
    public enum SessionAnalyticsEventType
    {
        SessionStart
    }
}
