/*
 * Defines the library's exception types and its handler for unhandled exceptions. Nearly all of
 * the types are thin Exception subclasses with parameterless, message and message-plus-inner
 * constructors, so a lower-level error can be wrapped as InnerException.
 * LpUnexpectedResponseException and LpErrorResponseStatusException also carry the Response or HTTP
 * status that caused them. LpUnhandledExceptionHandler wraps reported error text in an
 * LpUnhandledException, logs it, sends logs through a SendLogsTask and then asks the user to
 * restart the app.
 */
using System;
using System.Net;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.Exceptions
{
	/// <summary>
	/// Like the other plain classes here, the constructors only forward to Exception, so callers
	/// tell errors apart purely by type, for example catching LpNoInternetException separately from
	/// LpServiceUnavaliableException.
	/// </summary>
	public class LpEmptyRequestException : Exception
	{
		public LpEmptyRequestException()
		{
		}

		public LpEmptyRequestException(string message)
			: base(message)
		{
		}

		public LpEmptyRequestException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}

	public class LpNoResponseException : Exception
	{
		public LpNoResponseException()
		{
		}

		public LpNoResponseException(string message)
			: base(message)
		{
		}

		public LpNoResponseException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}

	public class LpErrorResponseForXmlException : Exception
	{
		public LpErrorResponseForXmlException()
		{
		}

		public LpErrorResponseForXmlException(string message)
			: base(message)
		{
		}

		public LpErrorResponseForXmlException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}

	public class LpUnexpectedResponseException : Exception
	{
		/// <summary>
		/// A public field set only by the two constructors that take a Response. It stays null when
		/// the exception is built from a message alone, so catch blocks must check it before use.
		/// </summary>
		public Response	Response;

		public LpUnexpectedResponseException(Response response)
		{
			Response = response;
		}

		public LpUnexpectedResponseException(Response response, string message)
			: base(message)
		{
			Response = response;
		}

		public LpUnexpectedResponseException(string message)
			: base(message)
		{
		}

		public LpUnexpectedResponseException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}

	public class LpErrorResponseStatusException : Exception
	{
		/// <summary>
		/// Set only by the HttpStatusCode constructor, which passes no message, so Message is
		/// Exception's default text. The message constructors leave Code at
		/// default(HttpStatusCode), which is 0 and matches no defined status.
		/// </summary>
		public HttpStatusCode Code { get; }

		public LpErrorResponseStatusException(HttpStatusCode code)
		{
			Code = code;
		}

		public LpErrorResponseStatusException(string message)
			: base(message)
		{
		}

		public LpErrorResponseStatusException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}

	/// <summary>
	/// DoRequestAndGetResponce throws this for an HTML reply to a POST received over Wi-Fi, then
	/// returns it from its catch without logging it as an unknown error.
	/// </summary>
	public class LpWiFiCaptivePortalException : Exception
	{
		public LpWiFiCaptivePortalException()
		{
		}

		public LpWiFiCaptivePortalException(string message)
			: base(message)
		{
		}

		public LpWiFiCaptivePortalException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}

	public class LpEmptyClientIdException : Exception
	{
		public LpEmptyClientIdException()
		{
		}

		public LpEmptyClientIdException(string message)
			: base(message)
		{
		}

		public LpEmptyClientIdException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}

	public class LpServiceUnavaliableException : Exception
	{
		public LpServiceUnavaliableException()
		{
		}

		public LpServiceUnavaliableException(string message)
			: base(message)
		{
		}

		public LpServiceUnavaliableException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}

	public class LpNoInternetException : Exception
	{
		public LpNoInternetException()
		{
		}

		public LpNoInternetException(string message)
			: base(message)
		{
		}

		public LpNoInternetException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}

	/// <summary>
	/// DoRequestAndGetResponce returns this, rather than throwing it, for a foreground request when
	/// neither cellular data nor Wi-Fi is enabled; the message names the server.
	/// </summary>
	public class LpNetworkTurnedOffException : Exception
	{
		public LpNetworkTurnedOffException()
		{
		}

		public LpNetworkTurnedOffException(string message)
			: base(message)
		{
		}

		public LpNetworkTurnedOffException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}

	public class LpFileLockedException : Exception
	{
		public LpFileLockedException()
		{
		}

		public LpFileLockedException(string message)
			: base(message)
		{
		}

		public LpFileLockedException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}

	public class LpCantSaveFileException : Exception
	{
		public LpCantSaveFileException()
		{
		}

		public LpCantSaveFileException(string message)
			: base(message)
		{
		}

		public LpCantSaveFileException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}

	public class LpCantDeleteFileException : Exception
	{
		public LpCantDeleteFileException()
		{
		}

		public LpCantDeleteFileException(string message)
			: base(message)
		{
		}

		public LpCantDeleteFileException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}

	public class LpCantCreateImageException : Exception
	{
		public LpCantCreateImageException()
		{
		}

		public LpCantCreateImageException(string message)
			: base(message)
		{
		}

		public LpCantCreateImageException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}

	public class LpCantLoadFileException : Exception
	{
		public LpCantLoadFileException()
		{
		}

		public LpCantLoadFileException(string message)
			: base(message)
		{
		}

		public LpCantLoadFileException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}

	public class LpNecessaryTaskFailedException : Exception
	{
		public LpNecessaryTaskFailedException()
		{
		}

		public LpNecessaryTaskFailedException(string message)
			: base(message)
		{
		}

		public LpNecessaryTaskFailedException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}

	public class LpOptionalTaskFailedException : Exception
	{
		public LpOptionalTaskFailedException()
		{
		}

		public LpOptionalTaskFailedException(string message)
			: base(message)
		{
		}

		public LpOptionalTaskFailedException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}

	public class LpCantStartEngineException : Exception
	{
		public LpCantStartEngineException()
		{
		}

		public LpCantStartEngineException(string message)
			: base(message)
		{
		}

		public LpCantStartEngineException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}

	public class LpCantStartLpBackendException : Exception
	{
		public LpCantStartLpBackendException()
		{
		}

		public LpCantStartLpBackendException(string message)
			: base(message)
		{
		}

		public LpCantStartLpBackendException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}

	/// <summary>
	/// Built by LpUnhandledExceptionHandler from reported text alone, so it has no InnerException
	/// and no stack trace of the original failure.
	/// </summary>
	public class LpUnhandledException : Exception
	{
		public LpUnhandledException()
		{
		}

		public LpUnhandledException(string message)
			: base(message)
		{
		}

		public LpUnhandledException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}

	public class LpUnknownTypeException : Exception
	{
		public LpUnknownTypeException()
		{
		}

		public LpUnknownTypeException(string message)
			: base(message)
		{
		}

		public LpUnknownTypeException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}

	public class LpWrongBytesForImageException : Exception
	{
		public LpWrongBytesForImageException()
		{
		}

		public LpWrongBytesForImageException(string message)
			: base(message)
		{
		}

		public LpWrongBytesForImageException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}

	public class LpTaskInitialisationException : Exception
	{
		public LpTaskInitialisationException()
		{
		}

		public LpTaskInitialisationException(string message)
			: base(message)
		{
		}

		public LpTaskInitialisationException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}

	public class LpUnhandledExceptionHandler
	{
		/// <summary>
		/// Being async void, the handler cannot be awaited: control returns to the caller at the
		/// first await while log sending goes on. Both parameters are plain strings despite their
		/// names.
		/// </summary>
		public static async void StartLpUnhandledExceptionHandler(object sender, string exceptionObject,
			string unhandledExceptionEventArgs)
		{
			try
			{
				// The early return still runs the finally block, so a QuitException skips logging
				// and log sending but still creates the restart message.
				if (unhandledExceptionEventArgs.Contains("QuitException"))
					return;

				// The two strings are joined with a newline into a single message.
				var exception = new LpUnhandledException(exceptionObject + "\n" + unhandledExceptionEventArgs);
				LpLogger.LOG_E("== UNHANDLED EXCEPTION WAS CAUGHT ==", exception);

				// The necessary send runs DoTaskAndCatchExceptions on the thread pool and is
				// awaited, so the restart message comes only after the send attempt finishes.
				var sendLogsTask = new SendLogsTask(isNecessarySend: true);
				await System.Threading.Tasks.Task.Run(() => sendLogsTask.DoTaskAndCatchExceptions());
			}
			finally
			{
				// Runs on every path, including when logging or sending throws or
				// unhandledExceptionEventArgs is null.
				ApplicationMessage.CreatePleaseRestartAppMessage();
			}
		}
	}
}
