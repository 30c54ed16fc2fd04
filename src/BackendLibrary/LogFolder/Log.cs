using System;
using BackendLibrary.Backend.EngineFolder;
using SQLite;

namespace BackendLibrary.LogFolder
{
	/// <summary>
	/// One log record, a row of the SQLite table LpLogger keeps. Data holds the task name, the
	/// message and the exception in one text.
	/// </summary>
	public class Log
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }

		public LogLevel LogLevel { get; set; }

		public string LevelString { get; set; }

		public string Data { get; set; }

		public long Timestamp { get; set; }

		public Log()
		{
		}

		public Log(LogLevel level, string data, string taskName, Exception e)
		{
			LogLevel = level;
			LevelString = level.ToString().ToLower();
			Data = (taskName != null ? "[" + taskName + "] " : "") + data + (e != null ? "\n" + e : "");
			Timestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.Now);
		}
	}
}
