using System.Collections;
using UnityEngine;

/// <summary>
/// Scene 0: starts the game. Fills the prefab library, loads the progress, creates the platform's
/// payment service, which signs the player in, and loads the menu.
/// </summary>
public class Integration : MonoBehaviour
{
    public static Integration instance;

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        Debug.Log("Version " + The.config.FullVersion + " (" + The.config.bundleID + ", " + The.config.TargetPlatform + ")");
        PrefabLibrary.Add((Resources.Load("PrefabConfigList") as GameObject).GetComponent<PrefabConfigList>().PrefabConfigs);
        The.progress = Saves.LoadProgress();
        The.paymentService = CreatePaymentService();
        The.paymentService.Init(GlobalSetup.deviceID);
        ScenesLogic.LoadMenu();
    }

    private AbstractPaymentService CreatePaymentService()
    {
        if (Application.isEditor)
            return gameObject.AddComponent<CheatsPaymentService>();
        if (The.config.TargetPlatform == BuildTargetGroup.AndroidPlayStoreLegacy)
            return gameObject.AddComponent<AndroidPlayStoreLegacy>();
        return gameObject.AddComponent<AndroidPlayStore>();
    }

    public static new Coroutine StartCoroutine(IEnumerator routine)
    {
        return ((MonoBehaviour)instance).StartCoroutine(routine);
    }

    public static void OnAuthorizationSuccessSaveReady()
    {
        Debug.Log("Signed in as " + Auth.GetClientUid());
        Auth.SetReady();
    }
}

/// <summary>
/// What the player is told of sign-in, and the login buttons.
/// </summary>
public static class IntegrationCallbacks
{
    public static void OnLoginFailed(string error)
    {
        ConfirmPopup.ShowPopup(Localization.Get("LoginFailed") + " " + error, string.Empty, null, null);
    }

    public static void OnConnectionFailed(string error)
    {
        ConfirmPopup.ShowPopup(Localization.Get("ConnectionFailed") + " " + error, string.Empty, null, null);
    }

    public static void SyncAllLoginButtons()
    {
        Debug.Log("Login with Google " + (The.paymentService.CanLoginWithGoogle() ? "offered" : "not offered"));
    }

    /// <summary>
    /// The Google login button: puts GooglePlus in front of the current payment service.
    /// </summary>
    public static void OnGoogleLoginButton()
    {
        var googlePlus = Integration.instance.gameObject.AddComponent<GooglePlus>();
        googlePlus.paymentService = The.paymentService;
        The.paymentService = googlePlus;
        googlePlus.Init(GlobalSetup.deviceID);
    }
}
