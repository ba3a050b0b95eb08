namespace RalveZo.Licensing.DotNet
{
    /// <summary>
    /// Licence state; only Active and Trialing let a command run. Expired comes first so an
    /// unset status is never a granting one.
    /// </summary>
    public enum LicenseStatus
    {
        Expired,
        Active,
        Trialing,
        NoSeatsAvailable,
        TooManySessions
    }
}
