/// <summary>
/// Modes of the account-change screen.
/// </summary>
public enum GSChangeAccountScreenMode
{
    ChangeAccount,
    TiedAccount,
    CreateNewAccount,
}
