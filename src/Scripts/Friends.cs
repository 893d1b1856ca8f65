/*
 * Keeps the player's friend list and the messages that sync friends with the server.
 * GetFriendsResponse turns the server's JSON into FriendInfo entries, each carrying the friend's
 * best scores as a LevelsStatus. Friends.UpdateFriends swaps the whole stored list for a new one.
 * SyncFriend and SyncFriendsRequest are requests to the same friends/sync action: one with a
 * single friend's profile, the other with only a network name.
 */
using System.Collections.Generic;
using UnityEngine;
using Boomlagoon.JSON;

public static class Friends
{
    public static List<FriendInfo> friends = new List<FriendInfo>();

    public static void UpdateFriends(List<FriendInfo> newFriends)
    {
        // The list is stored by reference, not copied; passing null makes the Count read on the
        // next line throw.
        friends = newFriends;
        Debug.Log("Friends: " + friends.Count);
    }

    public static int GetFriendsCount()
    {
        return friends.Count;
    }
}

public class FriendInfo
{
    public string uid;
    public string name;
    public FriendInfoResponse friendInfoResponse;
}

/// <summary>
/// What the server knows of a friend: the best scores the friend uploaded.
/// </summary>
public class FriendInfoResponse
{
    public LevelsStatus campaigns;
}

/// <summary>
/// Friends' scores of a level, for services that fetch them.
/// </summary>
public class FriendScores
{
}

/// <summary>
/// A gift from the server, for services that process them.
/// </summary>
public class GiftResponse
{
}

public class SyncFriend : AbstractRequest
{
    public string uid;
    public string name;
    public string photo;
    public string lastName;
    public string email;

    public SyncFriend(string uid, string name, string photo, string lastName, string email)
    {
        this.uid = uid;
        this.name = name;
        this.photo = photo;
        this.lastName = lastName;
        this.email = email;
    }

    public static SyncFriend Deserialize(string text)
    {
        var source = JsonObject.Parse(text);
        return new SyncFriend(source.GetString("uid"), source.GetString("name"), source.GetString("photo"), source.GetString("lastName"), source.GetString("email"));
    }

    public override string GetAction()
    {
        return "friends/sync";
    }

    public override JsonObject SerializeJson()
    {
        var source = new JsonObject();
        source.Add("uid", uid);
        source.Add("name", name);
        source.Add("photo", photo);
        source.Add("lastName", lastName);
        source.Add("email", email);
        return source;
    }
}

public class SyncFriendsRequest : AbstractRequest
{
    public string network;

    public static SyncFriendsRequest CreateSyncFriendsRequest(string network)
    {
        // Only null triggers the fallback to PartnerSetup.partner; an empty string is sent as it
        // is.
        return new SyncFriendsRequest { network = network ?? PartnerSetup.partner };
    }

    public override string GetAction()
    {
        return "friends/sync";
    }

    public override JsonObject SerializeJson()
    {
        var source = new JsonObject();
        source.Add("network", network);
        return source;
    }
}

public class GetFriendsResponse
{
    public List<FriendInfo> friends;

    public static GetFriendsResponse Deserialize(string text)
    {
        var res = new GetFriendsResponse();
        var array = JsonObject.Parse(text).GetArray("friends");
        // With no friends array the response keeps friends null rather than an empty list, so
        // callers must check for null.
        if (array == null)
            return res;
        res.friends = new List<FriendInfo>();
        foreach (var value in array)
        {
            res.friends.Add(new FriendInfo
            {
                uid = value.Obj.GetString("uid"),
                name = value.Obj.GetString("name"),
                friendInfoResponse = new FriendInfoResponse { campaigns = LevelsStatus.DeserializeJson(value.Obj.GetObject("campaigns")) }
            });
        }
        return res;
    }
}
