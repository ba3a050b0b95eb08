namespace RalveZo.Licensing.DotNet
{
    /// <summary>
    /// What the customer portal was opened for, and what it reports as done.
    /// </summary>
    public enum AuthAction
    {
        Login,
        Logout,
        LogoutThenLogin
    }
}
