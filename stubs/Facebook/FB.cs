// Stand-in for the Facebook SDK for Unity (Facebook.Unity): a sign-in stand-in. The signed-in test
// identity comes from GAME_FB_IDENTITY ("id;name;email"); without one, login is cancelled. FB.API
// answers the Graph queries from that identity. Callbacks arrive in the next frame, as the SDK's do.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult { }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; internal set; }
        public string UserId { get; internal set; }
        internal GraphIdentity identity;
    }

    class Result : ILoginResult, IGraphResult
    {
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public string RawResult { get; set; }
        public bool Cancelled { get; set; }
        public Texture2D Texture { get; set; }

        public Result(Dictionary<string, object> body, string error = null)
        {
            ResultDictionary = body;
            RawResult = JsonSerializer.Serialize(body);
            Error = error;
        }
    }

    public static class FB
    {
        static int callbackId;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            // The stand-in never covers the game with an overlay, so onHideUnity is never called.
            IsInitialized = true;
            if (onInitComplete != null)
                Engine.Post(() => onInitComplete());
        }

        public static void ActivateApp()
        {
            // Only logs an app-activation event to Facebook Analytics; nothing to do here.
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            // The SDK fails when FB.Init has not been called first, but this stub logs in
            // regardless; it also grants every permission asked for, where a real user may decline
            // some.
            GraphIdentity identity = GraphIdentity.FromSetting();
            var body = new Dictionary<string, object> { ["callback_id"] = (++callbackId).ToString() };
            if (identity == null)
                body["cancelled"] = true;
            else
            {
                AccessToken.CurrentAccessToken = new AccessToken { identity = identity, UserId = identity.Id, TokenString = Guid.NewGuid().ToString("N") };
                body["access_token"] = AccessToken.CurrentAccessToken.TokenString;
                body["user_id"] = identity.Id;
                body["granted_permissions"] = (permissions ?? new[] { "public_profile" }).ToList();
            }
            var result = new Result(body) { Cancelled = identity == null };
            if (callback != null)
                Engine.Post(() => callback(result));
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
        {
            // method is ignored, so POST and DELETE are answered as reads, whereas the SDK sends
            // them to the Graph API as such.
            Result result = Graph(query);
            if (callback != null)
                Engine.Post(() => callback(result));
        }

        static Result Graph(string query)
        {
            string node, edge, error;
            Dictionary<string, string> values;
            GraphIdentity.ParseQuery(query, out node, out edge, out values);
            GraphIdentity identity = IsLoggedIn ? AccessToken.CurrentAccessToken.identity : null;
            if (identity == null)
                return Fail("An active access token must be used to query information about the current user.", "OAuthException", 2500);
            if (!identity.IsNode(node) || (edge != "" && edge != "picture"))
                return Fail("Unsupported get request. Object with ID '" + node + (edge == "" ? "" : "/" + edge) + "' does not exist.", "GraphMethodException", 100);
            if (edge == "picture")
            {
                int size = GraphIdentity.PictureSize(values);
                // The SDK's Texture holds the downloaded picture; here only a new Texture2D of the
                // asked side is returned.
                return new Result(new Dictionary<string, object>()) { Texture = new Texture2D(size, size) };
            }
            string fields;
            values.TryGetValue("fields", out fields);
            Dictionary<string, object> body = identity.Fields(fields, out error);
            return body == null ? Fail(error, "OAuthException", 100) : new Result(body);
        }

        static Result Fail(string message, string type, int code)
        {
            return new Result(GraphIdentity.ErrorBody(message, type, code), message);
        }
    }
}
