namespace Welrenia.Avalon.Client.View.Home
{
    /// <summary>
    /// A permission as the server reports it for one user: in neither mask, in the allowed mask,
    /// or in the denied mask.
    /// </summary>
    public enum EPermissionValue
    {
        Unset,
        Allow,
        Deny
    }
}
