/// <summary>
/// Money packs for sale. Transition names why the bank was opened, for the purchase analytics.
/// </summary>
public class BankScreen : IScreen
{
    public static string Transition;
}
