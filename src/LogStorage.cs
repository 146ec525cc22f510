/*
 * Serializable record of one captured log message: its shown text, its Unity log type and its
 * stack trace.
 */
using UnityEngine;

[System.Serializable]
public class LogStorage
{
	public string VisibleString = null;
	public LogType StringType;
	public string StackTrace = null;

	public LogStorage(string InVisibleString, LogType InStringType, string InStackTrace)
	{
		VisibleString = InVisibleString;
		StringType = InStringType;
		StackTrace = InStackTrace;
	}

};
