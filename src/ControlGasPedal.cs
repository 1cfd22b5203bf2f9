using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnitySampleAssets.CrossPlatformInput;

/// <summary>
/// Gas pedal that appears where the finger enters and drives the shared vertical axis positive; it
/// mirrors the brake pedal and hands the axis back to it on release.
/// </summary>
public class ControlGasPedal : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler {
	public bool touched;
	private int pointerID;
	public GameObject gas;		//object image	
	private bool gasOnce;
	public GameObject brakeObj;
	public GameObject gradientBackgr;	// image gradient darkblue-lightblue for gas-brake
	private UnitySampleAssets.CrossPlatformInput.CrossPlatformInputManager.VirtualAxis axis;	// The virtual axes object created and then added to the API
	public string axisName = "Vertical";			// The name given to the Virtual Axes that the script uses
	public float axisValueAccel = 1f;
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
			objFirstStartPos = gas.GetComponent<RectTransform> ().localPosition;
			firstStartPos = false;	//do not enter next time
		} else {
			gas.GetComponent<RectTransform> ().localPosition = objFirstStartPos;
		}
		gas.SetActive (true);
		gasOnce = false;	//set it back for next event. It is on "true" when done one a pedal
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
		if (!gasOnce) {		//not done on a pedal yet
			gas.SetActive (false);
		}
		gradientBackgr.SetActive (false);
	}

	/// <summary>
	/// Zeroes the axis before removing it so no leftover throttle stays on the shared axis.
	/// </summary>
	void OnDisable(){
		CancelInvoke ("HideImageObjectAfterStart");

		axis.Update(0f);	//otherwise the car will still move just a little bit!
		axis.Remove ();
		gas.SetActive (false);
	}
	public void OnPointerDown(PointerEventData data){
	}

	public void OnPointerEnter(PointerEventData data){
		gradientBackgr.SetActive (false);
		touched = true;
		pointerID = data.pointerId;
		gasOnce = true;	//done at least once on a pedal now

		startClick = data.position;
		// Converts screen pixels to canvas units around the screen centre, the same way the brake
		// pedal does, so the image sits under the finger.
		gas.GetComponent<RectTransform> ().localPosition = new Vector2((startClick.x - Screen.width/2) * canvasScaler.referenceResolution.x / Screen.width, (startClick.y - Screen.height/2) * canvasScaler.referenceResolution.y / Screen.height);
		gas.SetActive (true);

		axis.Update(axisValueAccel);
	}

	public void OnPointerExit(PointerEventData data){
		OnPointerUp (data);
	}

	public void OnPointerUp(PointerEventData data){
		// Only the finger that entered may release the pedal; other fingers' up or exit events are
		// ignored.
		if (data.pointerId == pointerID) {
			touched = false;
			gas.SetActive (false);
			axis.Update (0f);
			// The brake writes the same axis, so if it is still held, full brake is restored
			// instead of leaving the axis at zero.
			if (brakeObj.GetComponent<ControlBrakePedal> ().touched) {
				axis.Update (-1f);
			}
		}
	}
}
