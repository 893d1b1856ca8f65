/*
 * Tests start-up: sign-in through the server, the payment service chosen, handling of a rejected
 * sign-in, retry after a failed connection, Google sign-in wrapping the service in a proxy, and
 * friend syncing with server scores. Each test runs only Game.Start, without NewProgress. Several
 * tests change shared statics, such as Auth.currentAuth, The.paymentService,
 * HttpClient.DefaultProxy or the friend list, and put them back before ending.
 */
using System.Net;
using System.Net.Http;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
    public StartTests() { Game.Start(); }

    [Fact]
    public void StartSignsInThroughTheServerAndLoadsTheMenu()
    {
        Assert.Equal("1.0", The.config.Version);
        Assert.NotNull(The.progress);
        Assert.IsType<AndroidPlayStore>(The.paymentService);
        Assert.NotNull(Auth.currentAuth);
        // The login uid equals the social local user's id, so sign-in used that identity.
        Assert.Equal(Social.localUser.id, Auth.loginData.uid);
        Assert.Equal(1, Game.sceneAfterStart);
    }

    [Fact]
    public void InvalidArgumentsTellsThePlayerAndClearsTheSavedLogin()
    {
        PlayerPrefs.SetString("login", "someone");
        // An empty device id is expected to be rejected as InvalidArguments. The coroutine then
        // deletes the saved login, clears the request's email and shows a confirm naming the
        // error.
        var request = new DeviceAuthRequest(string.Empty, "ANDROID") { email = "someone" };
        Integration.StartCoroutine(The.paymentService.RequestAuthCoroutine(request));
        Game.Run();
        Assert.False(PlayerPrefs.HasKey("login"));
        Assert.Equal(string.Empty, request.email);
        var popup = Game.Popup<ConfirmPopup>();
        Assert.Contains("InvalidArguments", popup.shown);
        popup.Ok();
    }

    [Fact]
    public void SignInIsTriedAgainAfterAConnectionProblemAndAnErrorAnswer()
    {
        var auth = Auth.currentAuth;
        var request = new DeviceAuthRequest(string.Empty, "ANDROID");
        // The proxy points at a closed local port, so the first request cannot connect. Frames
        // then run until wwwGlobalFallback is cleared.
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:1");
        HTTP.Request.wwwGlobalFallback = true;
        Integration.StartCoroutine(The.paymentService.RequestAuthCoroutine(request));
        while (HTTP.Request.wwwGlobalFallback) PlayerLoop.Frame();
        // With the working proxy and the real device id restored, 61 * 30 = 1830 frames run. The
        // replaced Auth.currentAuth shows a later attempt succeeded.
        HttpClient.DefaultProxy = Game.server;
        Game.Run();
        request.deviceId = SystemInfo.deviceUniqueIdentifier;
        for (var frame = 0; frame < 61 * 30; frame++) PlayerLoop.Frame();
        Game.Run();
        Assert.NotSame(auth, Auth.currentAuth);
    }

    [Fact]
    public void GoogleLoginPutsGooglePlusInFrontOrRestoresTheServiceOnFailure()
    {
        var service = The.paymentService;
        // While the social user refuses, the payment service stays the same and no
        // ProxyPaymentService object remains.
        Social.localUser.refuse = true;
        IntegrationCallbacks.OnGoogleLoginButton();
        Game.Run();
        Social.localUser.refuse = false;
        Assert.Same(service, The.paymentService);
        Assert.Empty(Object.FindObjectsOfType(typeof(ProxyPaymentService)));

        // On success, The.paymentService becomes a ProxyPaymentService wrapping the previous
        // service, and auth_info mentions GOOGLE. Both are undone at the end.
        IntegrationCallbacks.OnGoogleLoginButton();
        Game.Run();
        var proxy = Assert.IsAssignableFrom<ProxyPaymentService>(The.paymentService);
        Assert.Same(service, proxy.paymentService);
        Assert.Contains("GOOGLE", PlayerPrefs.GetString("auth_info"));
        The.paymentService = service;
        Object.Destroy(proxy);
    }

    [Fact]
    public void FriendsSyncTakesTheFriendsAndScoresTheServerKnows()
    {
        var auth = Auth.currentAuth;
        // A second device signs in and posts 777 for None level 1 under its own token. The
        // original auth is restored afterwards.
        var friend = WWWRequestEncoder.EncodeRequestWWWPost(new DeviceAuthRequest("friend-device", "ANDROID"));
        Integration.StartCoroutine(friend.www.WaitForResponse());
        Game.Run();
        Auth.currentAuth = new AuthData(WWWRequestEncoder.DecodeResponse(friend, LoginToken.Deserialize).loginToken);
        Server.UpdateLastLevel(1, Campaign.None, true, 777);
        Game.Run();
        Auth.currentAuth = auth;

        var cheats = Game.AddCheatsPaymentService();
        // Of the two uids in the JSON, only "friend-device" has signed in to the server, and only
        // it becomes a friend. Its score is 777 for level 1 and 0 for the unplayed level 2.
        cheats.SyncFriends("[{\"uid\":\"friend-device\",\"name\":\"Ann\"},{\"uid\":\"stranger\",\"name\":\"Bob\"}]");
        Game.Run();
        Object.Destroy(cheats);
        Assert.Equal(1, Friends.GetFriendsCount());
        Assert.Equal(777, ProgressLogic.GetScore(Friends.friends.Single(), Game.Level(Campaign.None, 1)));
        Assert.Equal(0, ProgressLogic.GetScore(Friends.friends.Single(), Game.Level(Campaign.None, 2)));
        // The friend list is emptied for other tests.
        Friends.UpdateFriends(new System.Collections.Generic.List<FriendInfo>());
    }
}
