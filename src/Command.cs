/*
 * Holds a single pending movement command. While a sleep timer is positive, new commands are
 * rejected. Update counts the timer down. GetLastCommandStr turns the command into a label.
 */
using UnityEngine;

public class Command
{
	public enum eCommand
	{
		eCommand_Null,
		eCommand_Stop,
		eCommand_MoveUp,
		eCommand_MoveDown,
		eCommand_MoveLeft,
		eCommand_MoveRight,
	}
	//0表示无命令
	eCommand mCurCommand = eCommand.eCommand_Null;
	float mSleep = 0;
	string str=string.Empty;
	public Command ()
	{
		
	}

	public string GetLastCommandStr()
	{
		// eCommand_Null leaves str unchanged, so the label shows the last real command; it is
		// empty until the first one.
		if (mCurCommand == eCommand.eCommand_Stop)
			str= "STOP";
		else if (mCurCommand == eCommand.eCommand_MoveUp)
			str= "Up";
		else if (mCurCommand == eCommand.eCommand_Null) {
			// keep the last string
		}
		else if (mCurCommand == eCommand.eCommand_MoveLeft)
			str= "Left";
		else if (mCurCommand ==eCommand.eCommand_MoveDown)
			str= "Down";
		else
			str= "Right";
		return str;
	}

	public bool IsSleep ()
	{
		return mSleep > 0;
	}

	public void Sleep (float t)
	{
		mSleep = t;
	}

	public void AddCommand (eCommand command)
	{
		// While sleeping, commands are dropped rather than queued.
		if (mSleep > 0)
			return;
		mCurCommand = command;
	}

	public void ClearCommand ()
	{
		mCurCommand = eCommand.eCommand_Null;
	}

	public eCommand GetCurCommand ()
	{
		return mCurCommand;
	}
	
	public void Update (float t)
	{
		// The timer goes below zero without a floor; IsSleep only checks for a positive value.
		mSleep -= t;
	}
}
