namespace RalveZo.Licensing.DotNet
{
    /// <summary>
    /// Selects which of a LicensingUrl's addresses is used.
    /// </summary>
    public enum LicensingUrlType
    {
        ProductionUrls,
        LiveTestUrls,
        LocalHostUrls
    }
}
