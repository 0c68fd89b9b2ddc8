/// <summary>
/// Race stage before the countdown.
/// </summary>
public class Welcome : StageBase
{
}
