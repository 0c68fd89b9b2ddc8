/// <summary>
/// A table row that carries a designer's comment.
/// </summary>
public interface TableComment
{
	void SetComment(string comment);
	string GetComment();
}
