/// <summary>
/// Holds the customization screen's rims, custom, stock and decal button objects.
/// </summary>
public class CustomizationMainScreen : IScreen
{
    public UnityEngine.GameObject rimsButton;
    public UnityEngine.GameObject customButton;
    public UnityEngine.GameObject stockButton;
    public UnityEngine.GameObject decalButton;
}
