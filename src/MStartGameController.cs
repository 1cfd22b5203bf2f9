/*
 * Runs the multiplayer menu: quick race, invite, and open invitations. Each button plays a click
 * sound and checks the internet connection first; without one, an info box opens. Start registers
 * this object as MultiplayerController's invitation listener, and IncomingInvitation opens an
 * invitation box when called. The Android back button and ButtonBack both load Home.
 */
using UnityEngine;
using UnityEngine.UI;

public class MStartGameController : MonoBehaviour, MPInvitationListener
{
    public GameObject instantiateParent;
    public GameObject infoBoxPrefab;
    public GameObject invitationPrefab;

    public Text textQuickRace;
    public Text textInvite;
    public Text textInvitations;


    void Awake()
    {
        textQuickRace.text = TextManager.GetText("Quick Race");
        textInvite.text = TextManager.GetText("Invite");
        textInvitations.text = TextManager.GetText("Invitations");

        AdManager.Instance.ShowBanner();
    }

    /// <summary>
    /// The box gets this object as backParentObject and is placed under instantiateParent, keeping
    /// its own layout.
    /// </summary>
    public void IncomingInvitation()
    {
        GameObject invitationBox = Instantiate(invitationPrefab, new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
        invitationBox.GetComponent<InvitationBox>().backParentObject = gameObject;
        invitationBox.transform.SetParent(instantiateParent.transform, false);
    }

    // Use this for initialization
    void Start()
    {
        MultiplayerController.Instance.invitationListener = this;
    }

    // Update is called once per frame
    void Update()
    {
        // Android Back Button
        if (Application.platform == RuntimePlatform.Android)
        {
            // GetKey is true on every frame the key is held, so the Home scene is requested while
            // Escape is down.
            if (Input.GetKey(KeyCode.Escape))
            {
                Application.LoadLevel("Home");
            }
        }
    }

    public void ButtonQuickRace()
    {
        if (SoundManager.instance != null)
        {
            SoundManager.instance.Play("click");
        }

        // Random.Range on floats includes both ends, so checkTime falls between 1.1 and 2.0. The
        // race scene loads only when InterstitialTime returns false.
        float checkTime = 1f + UnityEngine.Random.Range(0.1f, 1f);
        if (!AdManager.Instance.InterstitialTime(checkTime))
        {
            if (MultiplayerController.Instance.CheckForInternetConnection())
            {
                Application.LoadLevel("MultiplayerAutoMatch");
            }
            else
            {
                NoInternetConnection("InfoBoxForwardQuickRace");
            }
        }
    }

    public void ButtonInvite()
    {
        if (SoundManager.instance != null)
        {
            SoundManager.instance.Play("click");
        }

        if (MultiplayerController.Instance.CheckForInternetConnection())
        {
            MultiplayerController.Instance.SignInAndStartMPGame();
        }
        else
        {
            NoInternetConnection("InfoBoxForwardInvite");
        }
    }

    public void ButtonShowInvitations()
    {
        if (SoundManager.instance != null)
        {
            SoundManager.instance.Play("click");
        }

        if (MultiplayerController.Instance.CheckForInternetConnection())
        {
            MultiplayerController.Instance.AcceptFromInbox();
        }
        else
        {
            NoInternetConnection("InfoBoxForwardShowInvitations");
        }
    }

    /// <summary>
    /// The callBackFunction string given to InfoBox matches one of the InfoBoxForward method names
    /// below.
    /// </summary>
    void NoInternetConnection(string callBackFunction)
    {
        // Show info box prefab
        GameObject noInternetConnection = Instantiate(infoBoxPrefab, new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
        noInternetConnection.GetComponent<InfoBox>().textObject.text = TextManager.GetText("No internet connection");

        noInternetConnection.GetComponent<InfoBox>().buttonText.text = TextManager.GetText("Ok");

        noInternetConnection.GetComponent<InfoBox>().callBackFunction = callBackFunction;

        noInternetConnection.GetComponent<InfoBox>().backParentObject = gameObject;
        noInternetConnection.transform.SetParent(instantiateParent.transform, false);
    }

    public void InfoBoxForwardQuickRace()
    {
    }

    public void InfoBoxForwardInvite()
    {
    }

    public void InfoBoxForwardShowInvitations()
    {
    }

    public void ButtonBack()
    {
        if (SoundManager.instance != null)
        {
            SoundManager.instance.Play("click");
        }

        Application.LoadLevel("Home");
    }

    /// <summary>
    /// Starts the interstitial coroutine only when AdManager reports one is ready.
    /// </summary>
    public void CheckInterstitialTimeOK()
    {
        if (AdManager.Instance.interstitialReady)
        {
            StartCoroutine(AdManager.Instance.ShowInterstitialNow());
        }
    }
}
