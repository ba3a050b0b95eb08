/*
 * Holds one URL per environment and returns one of them according to a LicensingUrlType.
 */
namespace RalveZo.Licensing.DotNet.Models
{
    public class LicensingUrl
    {
        public LicensingUrl(string productionUrl, string liveTestUrl, string localHostUrl)
        {
            Production = productionUrl;
            LiveTest = liveTestUrl;
            LocalHost = localHostUrl;
        }

        private string Production;
        private string LiveTest;
        private string LocalHost;

        /// <summary>
        /// Only LocalHostUrls and LiveTestUrls select their own URL; any other enum value returns
        /// Production.
        /// </summary>
        public string GetUrl(LicensingUrlType type)
        {
            if (type == LicensingUrlType.LocalHostUrls)
            {
                return LocalHost;
            }
            if (type == LicensingUrlType.LiveTestUrls)
            {
                return LiveTest;
            }
            return Production;
        }
    }
}
