/// <summary>
/// Handles one IMessage passed to it through Execute.
/// </summary>
public interface ICommand
{
	void Execute(IMessage message);
}
