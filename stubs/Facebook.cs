// Stand-in for the Facebook SDK (sign-in and sharing): one made-up local user, signed in at once with
// the permissions asked for. The session is kept in PlayerPrefs across restarts, as the SDK keeps it
// on the phone. Posts, invites and app events are printed, not sent, and answer success.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        bool Cancelled { get; }
        string Error { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult { }
    public interface IAppInviteResult : IResult { }

    class Result : ILoginResult, IAppInviteResult
    {
        public bool Cancelled { get { return false; } }
        public string Error { get { return null; } }
        public string RawResult { get; set; }
    }

    public class AccessToken
    {
        public string TokenString { get; private set; }
        public string UserId { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }

        public static AccessToken CurrentAccessToken
        {
            get
            {
                if (!FB.IsLoggedIn)
                    return null;
                return new AccessToken
                {
                    TokenString = "local-" + SystemInfo.deviceUniqueIdentifier,
                    UserId = "local-user",
                    Permissions = PlayerPrefs.GetString(FB.Session).Split(',')
                };
            }
        }
    }

    public static class FB
    {
        internal const string Session = "FB.session";
        public static bool IsInitialized { get; internal set; }

        public static bool IsLoggedIn
        {
            get { return PlayerPrefs.GetString(Session) != string.Empty; }
        }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            // Here onInitComplete is called before Init returns and onHideUnity is never called,
            // while the SDK calls onHideUnity when its own UI covers the game.
            IsInitialized = true;
            onInitComplete();
        }

        public static void ActivateApp()
        {
            Console.WriteLine("Facebook: app activated");
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            LogIn(permissions, callback);
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            LogIn(permissions, callback);
        }

        /// <summary>
        /// Adds the permissions to the session's.
        /// </summary>
        static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            // Read and publish logins share this path and neither opens a dialog. The permissions
            // asked for are merged with any already held, without duplicates.
            IEnumerable<string> had = IsLoggedIn ? AccessToken.CurrentAccessToken.Permissions : Enumerable.Empty<string>();
            PlayerPrefs.SetString(Session, string.Join(",", had.Union(permissions)));
            PlayerPrefs.Save();
            Console.WriteLine("Facebook: signed in with " + PlayerPrefs.GetString(Session));
            callback(new Result { RawResult = "{}" });
        }

        public static void LogOut()
        {
            PlayerPrefs.SetString(Session, string.Empty);
            PlayerPrefs.Save();
            Console.WriteLine("Facebook: signed out");
        }

        public static void LogAppEvent(string logEvent)
        {
            Console.WriteLine("Facebook event: " + logEvent);
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IResult> callback, WWWForm formData)
        {
            // Form files are shown only by their byte length, and the callback always gets an
            // empty JSON object, whatever the query asks for.
            IEnumerable<string> parts = formData.fields.Select(f => f.Key + "=" + f.Value)
                .Concat(formData.files.Select(f => f.Key + " (" + f.Value.Length + " bytes)"));
            Console.WriteLine("Facebook " + method + " " + query + ": " + string.Join(", ", parts));
            callback(new Result { RawResult = "{}" });
        }

        public static class Mobile
        {
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl, FacebookDelegate<IAppInviteResult> callback)
            {
                Console.WriteLine("Facebook: invite to " + appLinkUrl);
                callback(new Result { RawResult = "{\"didComplete\":true}" });
            }
        }
    }
}
