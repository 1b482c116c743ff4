/*
 * Maps message names to command types and runs commands for messages.
 */
using System;

public interface IController
{
	void RegisterCommand(string messageName, Type commandType);

	void ExecuteCommand(IMessage message);

	void RemoveCommand(string messageName);

	bool HasCommand(string messageName);
}
