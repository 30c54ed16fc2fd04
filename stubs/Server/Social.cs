// The social networks' APIs the app asks whether the user joined the partner's group or follows its page
// (VKontakte groups.isMember, Instagram's relationship): plain stand-ins that answer "not joined" unless a test
// says the user joined (POST /control/social?network=vk|instagram&group=ID&member=true|false). VKontakte's
// wall.post (an invite posted on the user's wall) is printed and answered as posted; users.get answers the profile
// of the user an access token was given to (partner.xml's vk-users).
using System.Collections.Specialized;
using System.Text;
using System.Text.Json;

namespace PartnerServer;

static partial class Server
{
    /// <summary>"network/group" the user joined or follows.</summary>
    static readonly HashSet<string> SocialMembers = new HashSet<string>();

    static string SocialControl(NameValueCollection query)
    {
        string key = query["network"] + "/" + query["group"];
        if (query["member"] == "true")
            SocialMembers.Add(key);
        else
            SocialMembers.Remove(key);
        Console.WriteLine("social network: " + key + (SocialMembers.Contains(key) ? " joined" : " left"));
        return SocialMembers.Contains(key) ? "member" : "not a member";
    }

    static byte[] Social(string path, NameValueCollection query)
    {
        if (path.EndsWith("/method/users.get"))
        {
            var user = Data.Element("vk-users")?.Elements().FirstOrDefault(vkUser => (string)vkUser.Attribute("access-token") == query["access_token"]);
            return Encoding.UTF8.GetBytes(user == null ? "{\"error\":{\"error_code\":5,\"error_msg\":\"User authorization failed: invalid access_token\"}}"
                : JsonSerializer.Serialize(new { response = new[] { user.Attributes().Where(a => a.Name != "access-token")
                    .ToDictionary(a => a.Name.LocalName.Replace('-', '_'), a => a.Name == "id" ? (object)(int)a : a.Value) } }));
        }
        if (path.EndsWith("/method/groups.isMember"))
            return Encoding.UTF8.GetBytes("{\"response\":" + (SocialMembers.Contains("vk/" + query["group_id"]) ? 1 : 0) + "}");
        if (path.EndsWith("/method/wall.post"))
        {
            Console.WriteLine("vk wall post: " + query["message"] + " " + query["attachments"]);
            return Encoding.UTF8.GetBytes("{\"response\":{\"post_id\":1}}");
        }
        if (path.EndsWith("/relationship"))
        {
            string page = path.Split('/')[^2];
            return Encoding.UTF8.GetBytes("{\"data\":{\"outgoing_status\":\"" + (SocialMembers.Contains("instagram/" + page) ? "follows" : "none") + "\"}}");
        }
        return null;
    }
}
