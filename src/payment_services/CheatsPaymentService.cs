using System;
using System.Collections.Generic;
using System.Security.Cryptography;
#if UNITY_WSA
using Facebook.Unity;
#endif
using UnityEngine;
using Boomlagoon.JSON;

class CheatsPaymentService : StandalonePaymentService {
	#region implemented abstract members of AbstractPaymentService

	public override AuthRequest GetAuthRequest () {
		return new DeviceAuthRequest (GlobalSetup.deviceID, "ANDROID");
	}

	public override void Auth (string userID) {
		StartCoroutine (RequestAuthCoroutine (GetAuthRequest ()));
	}

	public override void ParseParams (string userid = "") { }

	public override void InviteFriends () {
		Debug.Log ("Inviting friends:" + GetPartnerName ());
	}

	public override string GetPartnerName () {
		return "DUA";
	}

	public override void OverwriteUserId (string userid) { }

	public override void Init (string userid) {
		base.Init (userid);
		Auth (userid);
	}

	public override void Purchase (PurchaseKind type) {
		switch (type) {
		case PurchaseKind.premium_account:
			Payments.PurchaseMade (type, 1, 1);
			break;
		case PurchaseKind.no_ads:
			Payments.PurchaseMade (type, 1, 1);
			break;
		default:
			Payments.PurchaseMade (type, Wealth.Get (WealthType.RUBIES) + Payments.GetItemValue (type),
			                       Payments.GetItemValue (type));
			break;
		}
	}

	public override void OnFirstRun () { }

	public override void SyncFriends (string syncData) {
		if (String.IsNullOrEmpty (syncData) || syncData == "TestVKFriends")
			return;

		JSONArray array = JSONArray.Parse (syncData);
		if (array.Length > 0) {
			List<SyncFriend> friends = new List<SyncFriend> ();
			foreach (JSONValue value in array) {
				SyncFriend syncFriend = SyncFriend.Deserialize (value.ToString ());
				friends.Add (syncFriend);
			}

			List<AbstractRequest> syncFriendsList = new List<AbstractRequest> ();

			foreach (SyncFriend friend in friends) {
				syncFriendsList.Add (new SyncFriend (friend.uid, friend.name, friend.photo, friend.lastName, null));
			}

			Server.SendPostRequestArray (SyncFriendsRequest.CreateSyncFriendsRequest (null),
			                             syncFriendsList,
			                             request => {
				                             GetFriendsResponse response = WWWRequestEncoder.DecodeResponse (request, GetFriendsResponse.Deserialize);
				                             if (response.friends != null) {
					                             Friends.UpdateFriends (response.friends);
				                             }
			                             },
			                             request => { });
		}
	}

	public override string GetClientId () {
		return GlobalSetup.deviceID;
	}

	public override Language GetDefaultLanguage () {
		return Language.English;
	}

	#endregion

	public override bool EnabledLeaderboards () {
		return true;
	}
}
