/// <summary>
/// The split-screen race menu for two players on one device, opened from the map's split-screen
/// pin.
/// </summary>
public class LocalMultiplayerMainScreen : IScreen
{
}
