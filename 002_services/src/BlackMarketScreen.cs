public class BlackMarketScreen : IScreen
{
    public enum PackType
    {
        Iron,
        Platinum,
    }

    public static PackType selectPackOnStart;
}
