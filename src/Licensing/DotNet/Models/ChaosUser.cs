/*
 * Groups one user's profile, token, entitlement and session; RefreshService replaces token on this
 * shared object.
 */
namespace RalveZo.Licensing.DotNet.Models
{
    public class ChaosUser
    {
        public ChaosUserInfo info { get; set; }
        public ChaosAuthToken token { get; set; }
        public ChaosEntitlement entitlement { get; set; }
        public Session session { get; set; }
    }
}
