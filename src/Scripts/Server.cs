/*
 * Sends JSON POST requests to the game server and hands each answer to a success or error
 * callback. SendPostRequest and SendPostRequestArray build the request through
 * EncodeRequestWWWPost, which sends it at once, then start SendCoroutine on Integration to wait
 * for the response. Callbacks usually read the answer with DecodeResponse, which turns an
 * {"error": ...} answer into ErrorException. SendCoroutine catches that exception and calls
 * onError instead. UpdateLastLevel reports a level result this way, and only for a logged-in
 * player.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Boomlagoon.JSON;

/// <summary>
/// A request on its way to the game server.
/// </summary>
public class WWWRequest
{
    public HTTP.Request www;
}

public static class WWWRequestEncoder
{
    /// <summary>
    /// The request's JSON, with the login token and the items, if any, posted to its action's address.
    /// </summary>
    public static WWWRequest EncodeRequestWWWPost(AbstractRequest request, List<AbstractRequest> items = null)
    {
        if (request == null)
            return null;
        // The body is the same JsonObject the request returns, so for Server.Request the
        // loginToken and items keys are added to the caller's own data object.
        var body = request.SerializeJson();
        if (Auth.currentAuth != null)
            body.Add("loginToken", Auth.currentAuth.loginToken);
        if (items != null)
        {
            var array = new JSONArray();
            // Each item is serialized by its own SerializeJson and posted as one element of the
            // "items" array.
            foreach (var item in items)
                array.Add(item.SerializeJson());
            body.Add("items", array);
        }
        var res = new WWWRequest { www = new HTTP.Request("POST", Server.url + request.GetAction(), body.ToString()) };
        // The request is already under way here, so SendCoroutine only has to wait for the
        // response.
        res.www.Send();
        return res;
    }

    /// <summary>
    /// The answer read by deserialize; an answer {"error": ...} throws ErrorException.
    /// </summary>
    public static T DecodeResponse<T>(WWWRequest request, Func<string, T> deserialize)
    {
        // A transport failure is rethrown as it stands, before any answer text is read.
        if (request.www.exception != null)
            throw request.www.exception;
        var text = request.www.response.Text;
        var source = JsonObject.Parse(text);
        // An answer is an error only when its text parses as a JSON object that has an "error"
        // key.
        if (source != null && source.ContainsKey("error"))
            throw new ErrorException(source.GetString("error"));
        // The deserializer gets the raw text and parses it again itself, so it may build any type,
        // not only a JsonObject.
        return deserialize(text);
    }
}

public static class Server
{
    public static string url = "http://game.example/api/";

    public class Request : AbstractRequest
    {
        private readonly string action;
        private readonly JsonObject data;

        public Request(string action, JsonObject data)
        {
            this.action = action;
            this.data = data;
        }

        public override string GetAction()
        {
            return action;
        }

        public override JsonObject SerializeJson()
        {
            return data;
        }
    }

    public static void SendPostRequest(AbstractRequest request, Action<WWWRequest> onSuccess, Action<WWWRequest> onError)
    {
        SendPostRequestArray(request, null, onSuccess, onError);
    }

    public static void SendPostRequestArray(AbstractRequest request, List<AbstractRequest> items, Action<WWWRequest> onSuccess, Action<WWWRequest> onError)
    {
        Integration.StartCoroutine(SendCoroutine(WWWRequestEncoder.EncodeRequestWWWPost(request, items), onSuccess, onError));
    }

    private static IEnumerator SendCoroutine(WWWRequest request, Action<WWWRequest> onSuccess, Action<WWWRequest> onError)
    {
        yield return request.www.WaitForResponse();
        // ErrorException is the only exception caught here, typically one thrown by DecodeResponse
        // inside onSuccess, and it reroutes the request to onError. Any other exception thrown by
        // a callback is not caught.
        try
        {
            if (request.www.exception == null)
                onSuccess(request);
            else
                onError(request);
        }
        catch (ErrorException e)
        {
            Debug.LogError("Server: " + request.www.response.Text + " " + e.error);
            onError(request);
        }
    }

    public static void UpdateLastLevel(int index, Campaign campaign, bool completed, int scores)
    {
        if (Auth.currentAuth == null)
            return;
        var data = new JsonObject();
        data.Add("campaign", campaign.ToString());
        data.Add("index", index);
        data.Add("completed", completed);
        data.Add("scores", scores);
        // Sent only when someone is logged in, with the campaign's name, the level index, whether
        // it was completed and its score.
        SendPostRequest(new Request("lastLevel", data), r => Debug.Log("Last level sent: " + campaign + " #" + index), r => Debug.LogWarning("Last level not sent"));
    }
}
