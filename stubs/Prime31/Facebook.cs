// Stand-in for the Prime31 Facebook plugin for Android (FacebookAndroid, FacebookManager, and the
// Graph API helper Prime31.Facebook). Login succeeds only for the account that the environment
// setting GAME_FACEBOOK_ACCOUNT gives as "id;name;email" (id in digits); otherwise it is refused.
// An empty email stands for a profile that shows none: the profile then has no email field.
// The pages the account likes are those GAME_FACEBOOK_LIKES lists as "page;page" (none by default).
// Answers arrive on a later frame, as the native plugin's do.
using System;
using System.Collections.Generic;
using Prime31;
using UnityEngine;

public enum FacebookSessionLoginBehavior
{
    SuppressSSO
}

// src names only the type.
public enum FacebookSessionDefaultAudience
{
}

// The events are plain delegate fields; the code only adds and removes handlers.
public static class FacebookManager
{
    public static Action sessionOpenedEvent;
    public static Action<P31Error> loginFailedEvent;
    public static Action<string> dialogCompletedWithUrlEvent;
    public static Action<P31Error> dialogFailedEvent;
    public static Action<bool> facebookComposerCompletedEvent;
    public static Action<object> graphRequestCompletedEvent;
    public static Action<P31Error> graphRequestFailedEvent;
}

public static class FacebookAndroid
{
    // Stand-in only: the environment setting naming the one account that can log in.
    public const string AccountSetting = "GAME_FACEBOOK_ACCOUNT";

    // Stand-in only: the environment setting listing the pages the account likes.
    public const string LikesSetting = "GAME_FACEBOOK_LIKES";

    // The open session: the account's id, name and email, its token and permissions (null when closed).
    internal static string[] sessionAccount;
    internal static string sessionToken;
    private static List<object> sessionPermissions = new List<object>();
    private static int logins;
    private static int posts;

    // Stand-in only: the dialogs the player completed (posted), with their parameters, in order.
    public static readonly List<Dictionary<string, string>> Posted = new List<Dictionary<string, string>>();

    public static void init(bool printKeyHash)
    {
        UnityEngine.Debug.Log("[Facebook] init");
    }

    public static bool isSessionValid()
    {
        return sessionToken != null;
    }

    public static void setSessionLoginBehavior(FacebookSessionLoginBehavior loginBehavior)
    {
        // The stand-in has no native login screen, so the behaviour changes nothing.
    }

    public static void loginWithReadPermissions(string[] permissions)
    {
        string setting = Environment.GetEnvironmentVariable(AccountSetting);
        string[] account = parseAccount(setting);
        HostLoop.Later(delegate
        {
            if (account == null)
            {
                closeSession();
                if (FacebookManager.loginFailedEvent != null)
                {
                    FacebookManager.loginFailedEvent(new P31Error(string.IsNullOrEmpty(setting)
                        ? "Login refused: no Facebook account is set up"
                        : "Login refused: the Facebook account setting is not \"id;name;email\""));
                }
                return;
            }
            logins++;
            sessionAccount = account;
            sessionToken = "standin-token-" + account[0] + "-" + logins;
            sessionPermissions = new List<object>();
            addPermissions(permissions);
            Facebook.instance.accessToken = sessionToken;
            if (FacebookManager.sessionOpenedEvent != null)
            {
                FacebookManager.sessionOpenedEvent();
            }
        });
    }

    public static void reauthorizeWithReadPermissions(string[] permissions)
    {
        HostLoop.Later(delegate { addPermissions(permissions); });
    }

    public static void reauthorizeWithPublishPermissions(string[] permissions, FacebookSessionDefaultAudience defaultAudience)
    {
        HostLoop.Later(delegate { addPermissions(permissions); });
    }

    public static List<object> getSessionPermissions()
    {
        return new List<object>(sessionPermissions);
    }

    public static void showDialog(string dialogType, Dictionary<string, string> parameters)
    {
        List<string> pairs = new List<string>();
        if (parameters != null)
        {
            foreach (KeyValuePair<string, string> pair in parameters)
            {
                pairs.Add(pair.Key + "=" + pair.Value);
            }
        }
        UnityEngine.Debug.Log("[Facebook] dialog " + dialogType + ": " + string.Join(", ", pairs.ToArray()));
        string token = sessionToken;
        Dictionary<string, string> post = new Dictionary<string, string>(parameters ?? new Dictionary<string, string>());
        HostLoop.Later(delegate
        {
            if (token == null || token != sessionToken)
            {
                if (FacebookManager.dialogFailedEvent != null)
                {
                    FacebookManager.dialogFailedEvent(new P31Error("No open Facebook session"));
                }
                return;
            }
            posts++;
            Posted.Add(post);
            if (FacebookManager.dialogCompletedWithUrlEvent != null)
            {
                FacebookManager.dialogCompletedWithUrlEvent("fbconnect://success?post_id=" + sessionAccount[0] + "_" + posts);
            }
        });
    }

    public static string getAccessToken()
    {
        return sessionToken ?? string.Empty;
    }

    public static void logout()
    {
        closeSession();
        Facebook.instance.accessToken = string.Empty;
    }

    // Stand-in only: no session, no token, counters back to zero.
    public static void Reset()
    {
        closeSession();
        logins = 0;
        posts = 0;
        Posted.Clear();
        Facebook.instance.accessToken = null;
        Facebook.instance.appAccessToken = null;
    }

    private static void closeSession()
    {
        sessionAccount = null;
        sessionToken = null;
        sessionPermissions = new List<object>();
    }

    private static void addPermissions(string[] permissions)
    {
        if (sessionToken == null || permissions == null)
        {
            return;
        }
        foreach (string permission in permissions)
        {
            if (!sessionPermissions.Contains(permission))
            {
                sessionPermissions.Add(permission);
            }
        }
    }

    private static string[] parseAccount(string setting)
    {
        if (string.IsNullOrEmpty(setting))
        {
            return null;
        }
        string[] parts = setting.Split(';');
        if (parts.Length != 3 || parts[0].Length == 0 || parts[1].Length == 0)
        {
            return null;
        }
        foreach (char c in parts[0])
        {
            if (c < '0' || c > '9')
            {
                return null;
            }
        }
        return parts;
    }
}

namespace Prime31
{
    public class Facebook
    {
        private static Facebook _instance;

        public static Facebook instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Facebook();
                }
                return _instance;
            }
        }

        public string accessToken { get; set; }

        public string appAccessToken { get; set; }

        // Answers "me" (GET) with the logged-in account and "me/likes/<page>" with the page when the
        // account likes it (else no page), when the request carries the session's token.
        public void graphRequest(string path, HTTPVerb verb, Action<string, object> completionHandler)
        {
            string token = accessToken;
            HostLoop.Later(delegate
            {
                string error = null;
                object result = null;
                if (string.IsNullOrEmpty(token) || token != FacebookAndroid.sessionToken)
                {
                    error = "OAuthException: An active access token must be used";
                }
                else if (path.TrimStart('/').StartsWith("me/likes/") && verb == HTTPVerb.GET)
                {
                    string page = path.TrimStart('/').Substring("me/likes/".Length);
                    string likes = Environment.GetEnvironmentVariable(FacebookAndroid.LikesSetting) ?? string.Empty;
                    List<object> pages = new List<object>();
                    if (page.Length > 0 && Array.IndexOf(likes.Split(';'), page) >= 0)
                    {
                        pages.Add(new Dictionary<string, object> { { "id", page } });
                    }
                    result = new Dictionary<string, object> { { "data", pages } };
                }
                else if (path.TrimStart('/') != "me" || verb != HTTPVerb.GET)
                {
                    error = "GraphMethodException: Unsupported request " + verb + " " + path;
                }
                else
                {
                    string[] account = FacebookAndroid.sessionAccount;
                    Dictionary<string, object> me = new Dictionary<string, object>();
                    me["id"] = account[0];
                    me["name"] = account[1];
                    if (account[2].Length > 0)
                    {
                        me["email"] = account[2];
                    }
                    result = me;
                }
                if (completionHandler != null)
                {
                    completionHandler(error, result);
                }
            });
        }
    }
}
