/*
 * Instagram helpers: they build the OAuth authorize and relationship URLs, copy an access token
 * from a redirect URI into the engine model, and check whether the user follows a page.
 * CheckFollow runs asynchronously and reports its result through
 * LpBackend.Instance.OnExitFollowInstagramScreen. It does nothing until GetAccessToken has stored
 * a token.
 */
using System;
using System.Net;
using BackendLibrary;
using BackendLibrary.Backend.EngineFolder;
using ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.LogFolder;
using BackendLibrary.Utils.i18n;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace TorriDor.Modules.SocialNetworks.Instagram
{
	public class InstagramUtils
	{
		public const string AppKey = "YOUR_INSTAGRAM_CLIENT_ID";
		public const string Permissions = "follower_list";


		public static string AuthorizeUri ()
		{
		    return $"https://www.instagram.com/oauth/authorize/?client_id={AppKey}&redirect_uri=http://partner-app.example/facebook_auth&response_type=token&scope={Permissions}";
		}

		public static string CheckFollowUri (string pageId)
		{
		    // The setting LP_INSTAGRAM_API_URL points the check at another server (e.g. a local replacement).
		    return (Environment.GetEnvironmentVariable("LP_INSTAGRAM_API_URL") ?? "https://api.instagram.com/") + "v1/users/" + pageId + "/relationship?access_token=" +
		           Engine.Instance.Model.InstagramAccessToken;
		}

		public static void GetAccessToken (string uri)
		{
			try
			{
				if (string.IsNullOrEmpty(uri) || !uri.Contains("access_token"))
				{
					return;
				}

			    // Takes the text between the first and second '=' signs; for example,
			    // "…#access_token=abc" yields "abc". A URI that contains "access_token" but no '='
			    // throws IndexOutOfRangeException, which the catch below handles.
			    var at = uri.Split('=')[1];
			    Engine.Instance.Model.InstagramAccessToken = at;
			    Engine.ScheduleSaveModelImmediately();
			}
			catch (Exception e)
			{
				LpLogger.LOG_W("Cant get access token for instagram", e);
			    ApplicationMessage.CreateOkMessage(MessageLogicType.SorryFunctionUnvailable,I18N.SORRY_FUNCTION_UNVAILABLE);
			}

		}

		public static void CheckFollow (FollowInstagramCard card)
		{
			if (string.IsNullOrWhiteSpace(Engine.Instance.Model.InstagramAccessToken) || card == null)
			{
				return;
			}

			var wc = new WebClient();

			// On a download error the user sees a sorry message and a sync is scheduled. Failures
			// while parsing or in the callback are only logged.
			wc.DownloadStringCompleted += (o, args) =>
			{
				if (args.Error != null)
				{
					LpLogger.LOG_E("Error while CheckFollow FollowInstagramCard:" + args.Error);
				    ApplicationMessage.CreateOkMessage(MessageLogicType.SorryFunctionUnvailable, I18N.SORRY_FUNCTION_UNVAILABLE);
					Engine.ScheduleSyncImmediately();

					return;
				}

				try
				{
					var s = args.Result;
					var b = IsFollowing(s);
				    LpBackend.Instance.OnExitFollowInstagramScreen(b, card);
				}
				catch (Exception e)
				{
					LpLogger.LOG_E("Cant check instagram follow", e);
				}
			};
		    wc.DownloadStringAsync(new Uri(CheckFollowUri(card.PageId)));
		}

		private static bool IsFollowing(string response)
		{
			try
			{
				// Returns true only when data.outgoing_status is exactly "follows"; any other
				// status, or a missing token, gives false.
				var status = JObject.Parse(response).SelectToken("data.outgoing_status") as JValue;
				return status != null && string.Equals(status.Value as string, "follows", StringComparison.Ordinal);
			}
			catch (JsonException)
			{
				return response.Contains("\"outgoing_status\":\"follows\"");
			}
		}
	}
}
