// Stand-in for the Facebook Graph API's answers about the signed-in test user, taken from the setting
// GAME_FB_IDENTITY ("id;name;email"). Shared by FB.API (Facebook SDK stand-in) and the web API server
// stand-in (plain HTTP requests to graph.facebook.com mapped to this machine). Plain C#, no Unity.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    internal class GraphIdentity
    {
        public string Id, Name, Email;

        /// <summary>The test identity from GAME_FB_IDENTITY, or null when none is set.</summary>
        public static GraphIdentity FromSetting()
        {
            string[] parts = (Environment.GetEnvironmentVariable("GAME_FB_IDENTITY") ?? "").Split(';');
            if (parts.Length < 2 || parts[0].Trim().Length == 0)
                return null;
            return new GraphIdentity { Id = parts[0].Trim(), Name = parts[1].Trim(), Email = parts.Length > 2 ? parts[2].Trim() : "" };
        }

        /// <summary>Splits "/me/picture?type=square" into node "me", edge "picture" and the query values.</summary>
        public static void ParseQuery(string request, out string node, out string edge, out Dictionary<string, string> query)
        {
            int q = request.IndexOf('?');
            string path = q < 0 ? request : request.Substring(0, q);
            var segments = new List<string>(path.Split('/', StringSplitOptions.RemoveEmptyEntries));
            if (segments.Count > 0 && segments[0].Length > 1 && segments[0][0] == 'v' && char.IsDigit(segments[0][1]))
                segments.RemoveAt(0);
            node = segments.Count > 0 ? segments[0] : "";
            edge = segments.Count > 1 ? segments[1] : "";
            query = new Dictionary<string, string>();
            if (q < 0)
                return;
            foreach (string pair in request.Substring(q + 1).Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                // A bare word such as "?name,email" is a key with no value, as the Graph reads it.
                query[Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
            }
        }

        public bool IsNode(string node)
        {
            return node == "me" || node == Id;
        }

        /// <summary>The user's fields for a "fields=" list (id always comes too); without one the Graph returns only id and name.</summary>
        public Dictionary<string, object> Fields(string fields, out string error)
        {
            error = null;
            var result = new Dictionary<string, object> { ["id"] = Id };
            foreach (string field in SplitTopLevel(string.IsNullOrEmpty(fields) ? "id,name" : fields))
            {
                int cut = field.IndexOfAny(new[] { '.', '{', '(' });
                string name = (cut < 0 ? field : field.Substring(0, cut)).Trim();
                int space = Name.IndexOf(' ');
                switch (name)
                {
                    case "": break;
                    case "id": break;
                    case "name": result["name"] = Name; break;
                    case "first_name": result["first_name"] = space < 0 ? Name : Name.Substring(0, space); break;
                    case "last_name": result["last_name"] = space < 0 ? "" : Name.Substring(space + 1); break;
                    case "email": if (Email.Length > 0) result["email"] = Email; break;
                    case "picture":
                        result["picture"] = new Dictionary<string, object> { ["data"] = new Dictionary<string, object> {
                            ["height"] = 50, ["width"] = 50, ["is_silhouette"] = true,
                            ["url"] = "https://graph.facebook.com/" + Id + "/picture?width=50&height=50" } };
                        break;
                    case "friends":
                        result["friends"] = new Dictionary<string, object> { ["data"] = new List<object>(),
                            ["summary"] = new Dictionary<string, object> { ["total_count"] = 0 } };
                        break;
                    default:
                        error = "(#100) Tried accessing nonexisting field (" + name + ") on node type (User)";
                        return null;
                }
            }
            return result;
        }

        /// <summary>Side of the square picture asked for: width/height, else the size of its type.</summary>
        public static int PictureSize(Dictionary<string, string> query)
        {
            string value;
            int size;
            if ((query.TryGetValue("width", out value) || query.TryGetValue("height", out value)) && int.TryParse(value, out size) && size > 0)
                return size;
            query.TryGetValue("type", out value);
            return value == "normal" ? 100 : value == "large" ? 200 : 50;
        }

        public static Dictionary<string, object> ErrorBody(string message, string type, int code)
        {
            return new Dictionary<string, object> { ["error"] = new Dictionary<string, object> { ["message"] = message, ["type"] = type, ["code"] = code } };
        }

        static IEnumerable<string> SplitTopLevel(string list)
        {
            int depth = 0, start = 0;
            for (int i = 0; i <= list.Length; i++)
            {
                if (i == list.Length || (list[i] == ',' && depth == 0))
                {
                    yield return list.Substring(start, i - start).Trim();
                    start = i + 1;
                }
                else if (list[i] == '(' || list[i] == '{') depth++;
                else if (list[i] == ')' || list[i] == '}') depth--;
            }
        }
    }
}
