/*
 * Reports a received push message to the server as a "push-received" XML request, then removes the
 * message from the push cache. The constructor marks the message as being sent, and DoActions
 * clears that mark after both success and failure. ExecuteTask starts DoActions without awaiting
 * it, so errors are logged rather than passed to the caller.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using Android.Net;
using BackendLibrary;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.CacheFolder;
using BackendLibrary.LogFolder;
using TorriDor.ModelFolder.Internal;




namespace TorriDor.EngineFolder.TasksFolder
{
	public class PushMessageArrivedTask : Task
	{
		private readonly LpPushMessage _message;

		public PushMessageArrivedTask(LpPushMessage message) : base("PushMessageArrivedTask", false)
		{
		    message.PreparingToSend = true;
			_message = message;
		}

		public override void ExecuteTask()
		{
			DoActions();
		}

		public async System.Threading.Tasks.Task DoActions()
		{
			try
			{
				string clientId;
				// Falls back to the client id kept in the model cache when no engine or model is
				// available.
				if (Engine.Instance == null || Engine.Instance.Model == null)
				{
					clientId = ModelCache.GetLastClientId();
				}
				else
				{
					clientId = Engine.Instance.Model.ClientId;
				}

				string serverUrl = LpBackend.GetServerAddress();
				const string requestType = "push-received";

				var sb = new StringBuilder();
				using (XmlWriter xmlWriter = XmlWriter.Create(sb))
				{
					xmlWriter.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"utf-8\"");
					xmlWriter.WriteStartElement("request");
					xmlWriter.WriteAttributeString("type", requestType);
					xmlWriter.WriteAttributeString("protocol-version", Configuration.Configuration.ProtocolVersion);
					xmlWriter.WriteAttributeString("client-id", clientId);

					// A detailed message (non-zero PushId) is identified by its push id alone. Any
					// other message sends its timestamp, hash and full text as CDATA inside a
					// nested message element.
					if (_message.IsDetailed())
					{
						xmlWriter.WriteAttributeString("push-id", _message.PushId.ToString());
					}
					else
					{
						xmlWriter.WriteStartElement("message");
						xmlWriter.WriteAttributeString("timestamp", _message.Timestamp.ToString());
						xmlWriter.WriteAttributeString("hash", _message.Hash);
						xmlWriter.WriteCData(_message.Message);
						xmlWriter.WriteEndElement();
					}

					xmlWriter.WriteStartElement("application");
					xmlWriter.WriteAttributeString("build", _message.Build.ToString());
					xmlWriter.WriteEndElement();

					xmlWriter.WriteEndElement();
				}


				// Replace rewrites every "utf-16" in the XML text to "utf-8", because a writer
				// backed by a StringBuilder can label its output as UTF-16.
				await ServerRequester.SendPostRequest(sb.ToString().Replace("utf-16", "utf-8"), requestType, 1, serverUrl, true);

				// This line is reached only if the post completes without throwing, so a failed
				// report leaves the message in the cache.
				PushCache.DeleteMessage(_message);

				_message.PreparingToSend = false;
			}
			catch (Exception ex)
			{
				LpLogger.LOG_W("Error at sending info about push: "+_message.Message, ex);
				_message.PreparingToSend = false;
			}
		}
	}
}
