using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnitySampleAssets.CrossPlatformInput;

/// <summary>
/// Brake pedal that appears where the finger enters and drives the shared vertical axis negative;
/// it shares that axis with the gas pedal, so release hands the axis back to the gas if it is still
/// held.
/// </summary>
public class ControlBrakePedal : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler {
	public bool touched;
	private int pointerID;
	public GameObject brake;	//object image
	private bool brakeOnce;
	public GameObject gasObj;
	public GameObject gradientBackgr;	// image gradient darkblue-lightblue for gas-brake
	public string axisName = "Vertical";			// The name given to the Virtual Axes that the script uses
	public float axisValueBrake = -1f;
	private UnitySampleAssets.CrossPlatformInput.CrossPlatformInputManager.VirtualAxis axis;	// The virtual axes object created and then added to the API
	private Vector2 startClick = Vector2.zero;
	public CanvasScaler canvasScaler;
	private Vector3 objFirstStartPos;
	private bool firstStartPos = true;

	void OnEnable(){
		gradientBackgr.SetActive (true);
		//set start position
		if (firstStartPos) {
			// The first enable records the editor-placed position; later enables restore it,
			// because touches move the image around the screen.
			objFirstStartPos = brake.GetComponent<RectTransform> ().localPosition;
			firstStartPos = false;	//do not enter next time
		} else {
			brake.GetComponent<RectTransform> ().localPosition = objFirstStartPos;
		}
		brake.SetActive (true);
		brakeOnce = false;

		axis = CrossPlatformInputManager.VirtualAxisReference (axisName);	// Get the platform-dependent current virtual Axis
		if(axis == null)	// If no axis currently exists in the scene with this name
			axis = new CrossPlatformInputManager.VirtualAxis (axisName);	// Create a new axis with this name

		// Update the reference axis value
		axis.Update(0f);		// very important to first set "0f", AND AFTER that "axisValue"

		// Shows the pedal and gradient hint for 2 seconds after enabling, unless the player has
		// already touched it.
		Invoke ("HideImageObjectAfterStart", 2f);
	}

	void HideImageObjectAfterStart (){
		if (!brakeOnce) {
			brake.SetActive (false);
		}
		gradientBackgr.SetActive (false);
	}

	void OnDisable(){
		CancelInvoke ("HideImageObjectAfterStart");

		axis.Update(0f);	//otherwise the car will still move just a little bit!
		axis.Remove ();
		brake.SetActive (false);
	}
	public void OnPointerDown(PointerEventData data){
		
	}

	public void OnPointerEnter(PointerEventData data){
		gradientBackgr.SetActive (false);
		touched = true;
		pointerID = data.pointerId;
		brakeOnce = true;

		startClick = data.position;
		// Converts screen pixels to canvas units around the screen centre. Example: a 1920x1080
		// screen with a 1280x720 reference, touch at (1440, 270), gives ((1440-960)*1280/1920,
		// (270-540)*720/1080) = (320, -180).
		brake.GetComponent<RectTransform> ().localPosition = new Vector2((startClick.x - Screen.width/2) * canvasScaler.referenceResolution.x / Screen.width, (startClick.y - Screen.height/2) * canvasScaler.referenceResolution.y / Screen.height);
		brake.SetActive (true);

		axis.Update(axisValueBrake);
	}

	/// <summary>
	/// Only the finger that entered may release the pedal; other fingers' up or exit events are
	/// ignored.
	/// </summary>
	public void OnPointerUp(PointerEventData data){
		if (data.pointerId == pointerID) {
			touched = false;
			brake.SetActive (false);
			axis.Update (0f);
			// Gas and brake both write the same axis, so zeroing it here would stop the car even
			// while the gas is still held; restore full throttle in that case.
			if (gasObj.GetComponent<ControlGasPedal> ().touched) {
				axis.Update (1f);
			}
		}
	}

	public void OnPointerExit(PointerEventData data){
		OnPointerUp (data);
	}
}
