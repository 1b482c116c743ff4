/// <summary>
/// A named message carrying a mutable body object and a type string.
/// </summary>
public interface IMessage
{
	string Name
	{
		get;
	}

	object Body
	{
		get;
		set;
	}

	string Type
	{
		get;
		set;
	}

	string ToString();
}
