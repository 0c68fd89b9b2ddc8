/// <summary>
/// The cameras a race stage shows the scene with.
/// </summary>
public enum StageCamera
{
    TrafficLight
}
