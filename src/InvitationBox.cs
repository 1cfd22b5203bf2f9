using UnityEngine;

/// <summary>
/// Shown when an invitation arrives: Accept joins the newest invitation from the inbox, Decline
/// only closes.
/// </summary>
public class InvitationBox : MonoBehaviour {
	public GameObject backParentObject;

	public void ButtonAccept() {
		if (SoundManager.instance != null) {
			SoundManager.instance.Play("click");
		}
		MultiplayerController.Instance.AcceptFromInbox();
		Destroy(gameObject);
	}

	public void ButtonDecline() {
		if (SoundManager.instance != null) {
			SoundManager.instance.Play("click");
		}
		Destroy(gameObject);
	}
}
