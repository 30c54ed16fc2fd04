/*
 * Log levels numbered by severity, from Debug at 1 up to Error at 4.
 */
namespace BackendLibrary.LogFolder {
	public enum LogLevel {
		Error = 4,
		Warn = 3,
		Info = 2,
		Debug = 1
	}
}
