/*
 * Holds the player's sign-in state and the data passed to and from the game server. Auth keeps the
 * current token, the login data and a ready flag in static fields. GetClientUid prefers the server
 * uid and uses the device id until loginData is set. LoginToken reads the server's JSON reply and
 * LoginData copies its two fields, while the request classes name their action and build their
 * JSON body.
 */
using System;
using UnityEngine;
using Boomlagoon.JSON;

public static class GlobalSetup
{
    public static string deviceID
    {
        get { return SystemInfo.deviceUniqueIdentifier; }
    }
}

public static class Auth
{
    public static AuthData currentAuth;
    public static LoginData loginData;
    /// <summary>
    /// SetReady sets it; no method of Auth clears it.
    /// </summary>
    public static bool ready;

    /// <summary>
    /// The player's id on the game server, or the device's until signed in.
    /// </summary>
    public static string GetClientUid()
    {
        return loginData != null ? loginData.uid : GlobalSetup.deviceID;
    }

    public static bool IsAuthEnabled()
    {
        // Only reachability is checked: any connection type counts, and no request to the server
        // is made.
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    public static void SetReady()
    {
        ready = true;
        Debug.Log("Auth ready, signed in: " + (currentAuth != null));
    }
}

public class AuthData
{
    public string loginToken;

    public AuthData(string loginToken)
    {
        this.loginToken = loginToken;
    }
}

public class LoginData
{
    public string uid;
    public string loginToken;

    public LoginData(LoginToken token)
    {
        uid = token.uid;
        loginToken = token.loginToken;
    }
}

public class LoginToken
{
    public string loginToken;
    public string uid;

    public static LoginToken Deserialize(string text)
    {
        var source = JsonObject.Parse(text);
        // Null comes back when the text does not parse or GetString gives null for loginToken; uid
        // is not checked and may end up null.
        if (source == null || source.GetString("loginToken") == null)
            return null;
        return new LoginToken { loginToken = source.GetString("loginToken"), uid = source.GetString("uid") };
    }

    public override string ToString()
    {
        // Example: uid "42" and token "abc" print as "42:abc".
        return uid + ":" + loginToken;
    }
}

public class ErrorException : Exception
{
    public string error;

    public ErrorException(string error)
        : base(error)
    {
        this.error = error;
    }
}

/// <summary>
/// A request to the game server: its action (the address under Server.url) and its JSON.
/// </summary>
public abstract class AbstractRequest
{
    public abstract string GetAction();

    public abstract JsonObject SerializeJson();
}

public abstract class AuthRequest : AbstractRequest
{
    public string email = string.Empty;
    public string password = string.Empty;
}

public class DeviceAuthRequest : AuthRequest
{
    public string deviceId;
    public string platform;

    public DeviceAuthRequest(string deviceId, string platform)
    {
        this.deviceId = deviceId;
        this.platform = platform;
    }

    public override string GetAction()
    {
        return "auth/device";
    }

    public override JsonObject SerializeJson()
    {
        var source = new JsonObject();
        source.Add("deviceId", deviceId);
        source.Add("platform", platform);
        // email and password come from AuthRequest and stay empty strings unless set, so the body
        // always carries four keys.
        source.Add("email", email);
        source.Add("password", password);
        return source;
    }
}

public class AuthorizationInfo
{
    public string userId;
    public string network;

    public AuthorizationInfo(string userId, string network)
    {
        this.userId = userId;
        this.network = network;
    }

    public string Serialize()
    {
        var source = new JsonObject();
        source.Add("userId", userId);
        source.Add("network", network);
        return source.ToString();
    }
}
