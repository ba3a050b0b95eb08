/*
 * Profile returned by the user-info endpoint, deserialized in GetUserInfo by matching JSON key
 * names.
 */
namespace RalveZo.Licensing.DotNet.Models
{
    public class ChaosUserInfo
    {
        public string email { get; set; }
        public bool email_verified { get; set; }
        public string family_name { get; set; }
        public string given_name { get; set; }
        public string sub { get; set; }
    }
}
