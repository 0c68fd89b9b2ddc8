/// <summary>
/// The platform event a PrefabLink can swap its prefab for.
/// </summary>
public enum AlternativeEvent
{
    Tricolor
}
