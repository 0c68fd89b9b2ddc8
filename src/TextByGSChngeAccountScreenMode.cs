/// <summary>
/// Serializable pairing of a text string with a GSChangeAccountScreenMode value.
/// </summary>
[System.Serializable]
public class TextByGSChngeAccountScreenMode
{
	public string Text;
	public GSChangeAccountScreenMode Mode;
}
