/*
 * Turns an error reply into an error type, an optional server root, optional forced-update details
 * and a list of wipe actions. Parse maps the error-type attribute and each wipe element's type
 * through fixed string tables, builds UpdateInfo only when an update element is present, and
 * leaves it to the caller to act on the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Network.ResponseParser;

namespace BackendLibrary.Backend.Network.Responses
{
    /// <summary>
    /// &lt;response type="error" error-type="bad-request|force-update|internal-error|not-registered|bad-server|wipe"
    /// [server-root="url"]&gt;[&lt;update version= build= url=/&gt;][&lt;wipe type="wipe-…"/&gt;*]&lt;/response&gt;.
    /// An unknown or missing error type gives ErrorType.Default, which is ignored.
    /// </summary>
    public class ErrorResponse : Response
    {
        public ErrorType ErrorType { get; set; }
        public string ServerRoot { get; set; }
        public UpdateInfo UpdateInfo { get; set; }
        public List<Wipe> Wipes { get; set; }

        public ErrorResponse(string response) : base(response)
        {
        }

        public override void Parse()
        {
            // Wipes is recreated on every Parse, so it is empty rather than null when no wipe
            // element exists.
            Wipes = new List<Wipe>();
            // Matching is exact and case-sensitive, so "Wipe" or "bad_request" falls through to
            // ErrorType.Default.
            switch (RootElement.GetAttributeValue("error-type"))
            {
                case "bad-request":
                    ErrorType = ErrorType.BadRequest;
                    break;
                case "force-update":
                    ErrorType = ErrorType.ForceUpdate;
                    break;
                case "internal-error":
                    ErrorType = ErrorType.InternalError;
                    break;
                case "not-registered":
                    ErrorType = ErrorType.NotRegistered;
                    break;
                case "bad-server":
                    ErrorType = ErrorType.BadServer;
                    break;
                case "wipe":
                    ErrorType = ErrorType.Wipe;
                    break;
                default:
                    ErrorType = ErrorType.Default;
                    break;
            }
            // Read whatever the error type is; it is not tied to any particular case.
            ServerRoot = RootElement.GetAttributeValue("server-root");
            if (RootElement.Contains("update"))
            {
                var updateElement = RootElement.GetElement("update");
                // Update details from an error reply are always marked UpdateType.Force; a build
                // that is not a whole number throws FormatException.
                UpdateInfo = new UpdateInfo(UpdateType.Force,
                                            updateElement.GetAttributeValue("version"),
                                            Convert.ToInt32(updateElement.GetAttributeValue("build")),
                                            updateElement.GetAttributeValue("url"));
            }
            // Wipe elements are handled in document order, and duplicates are added again; for
            // example wipe-logs, wipe-all, wipe-logs gives Logs, All, Logs.
            foreach (var wipeType in RootElement.Elements("wipe").Select(wipe => wipe.GetAttributeValue("type")))
            {
                // An unrecognised wipe type adds nothing and is passed over without error.
                switch (wipeType)
                {
                    case "wipe-model":
                        Wipes.Add(Wipe.Model);
                        break;
                    case "wipe-cards-images":
                        Wipes.Add(Wipe.CardsImages);
                        break;
                    case "wipe-sections-images":
                        Wipes.Add(Wipe.SectionsImages);
                        break;
                    case "wipe-logs":
                        Wipes.Add(Wipe.Logs);
                        break;
                    case "wipe-all":
                        Wipes.Add(Wipe.All);
                        break;
                    case "wipe-keychain":
                        Wipes.Add(Wipe.Keychain);
                        break;
                }
            }
        }
    }
}
