/// <summary>
/// Race stage of the start countdown.
/// </summary>
public class Countdown : StageBase
{
}
