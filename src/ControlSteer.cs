using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnitySampleAssets.CrossPlatformInput;

/// <summary>
/// Left or right steering button. axisValue -1 or 1 sets its direction, and leftRightCheckTouched
/// is the opposite button; both share the horizontal axis.
/// </summary>
public class ControlSteer : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler {
	public bool pauseTouched;
	public bool touched;
	private int pointerID;
	public GameObject steer;	//object image
	private bool steerOnce;
	private float steerValue;
	public string axisName = "Horizontal";			// The name given to the Virtual Axes that the script uses
	public GameObject leftRightCheckTouched;
	public GameObject gradientBackgr;	// image gradient darkblue-lightblue for gas-brake
	public float axisValue;
	private UnitySampleAssets.CrossPlatformInput.CrossPlatformInputManager.VirtualAxis axis;	// The virtual axes object created and then added to the API
	float steerStep = 3f;
	private Vector2 startClick = Vector2.zero;
	public CanvasScaler canvasScaler;
	private Vector3 objFirstStartPos;
	private bool firstStartPos = true;

	void OnEnable(){
		//set start position
		gradientBackgr.SetActive (true);
		if (firstStartPos) {
			objFirstStartPos = steer.GetComponent<RectTransform> ().localPosition;
			firstStartPos = false;	//do not enter next time
		} else {
			steer.GetComponent<RectTransform> ().localPosition = objFirstStartPos;
		}
		steer.SetActive (true);
		steerOnce = false;

		axis = CrossPlatformInputManager.VirtualAxisReference (axisName);	// Get the platform-dependent current virtual Axis
		if(axis == null)	// If no axis currently exists in the scene with this name
			axis = new CrossPlatformInputManager.VirtualAxis (axisName);	// Create a new axis with this name

		// Update the reference axis value
		axis.Update(0f);		// very important to first set "0f", AND AFTER that "axisValue"

		Invoke ("HideImageObjectAfterStart", 2f);
	}
	void HideImageObjectAfterStart (){
		if (!steerOnce) {
			steer.SetActive (false);
		}
		gradientBackgr.SetActive (false);
	}

	void OnDisable(){
		CancelInvoke ("HideImageObjectAfterStart");
		axis.Update(0f);	//otherwise once stop dragging, the car continue to move the way it moved last time
		axis.Remove ();
		steer.SetActive (false);
	}
		
	public void OnPointerDown(PointerEventData data){
	}

	public void OnPointerEnter(PointerEventData data){
		gradientBackgr.SetActive (false);
		touched = true;
		pointerID = data.pointerId;
		steerOnce = true;
	
		startClick = data.position;
		steer.GetComponent<RectTransform> ().localPosition = new Vector2((startClick.x - Screen.width/2) * canvasScaler.referenceResolution.x / Screen.width, (startClick.y - Screen.height/2) * canvasScaler.referenceResolution.y / Screen.height);
		steer.SetActive (true);

		// While both buttons are held, the button held first stops ramping, so the newest press
		// takes over the steering.
		if (leftRightCheckTouched.GetComponent<ControlSteer> ().touched) {	//if other is also touched
			leftRightCheckTouched.GetComponent<ControlSteer> ().pauseTouched = true;
		}
	}

	public void OnPointerUp(PointerEventData data){
		if (data.pointerId == pointerID) {
			touched = false;
			steer.SetActive (false);
			// Releasing either button resumes ramping on the other one if it is still held.
			leftRightCheckTouched.GetComponent<ControlSteer> ().pauseTouched = false;
			pauseTouched = false;
		}
	}

	public void OnPointerExit(PointerEventData data){
		OnPointerUp (data);
	}

	void Update(){
		if (!touched) {
			// Easing back to centre runs only when neither button is held, so it does not fight
			// the other button's ramp.
			if ( !leftRightCheckTouched.GetComponent<ControlSteer> ().touched && axis.GetValue != 0f) {
				//turn right
				if (axisValue == -1f && axis.GetValue < 0f) {
					steerValue = axis.GetValue + steerStep * Time.deltaTime;
					if (steerValue > 0f)	//if it reaches zero
						steerValue = 0f;
					axis.Update (steerValue);	//bring it to zero so steer is in middle
				}
				//turn left
				if (axisValue == 1f && axis.GetValue > 0f) {
					steerValue = axis.GetValue - steerStep * Time.deltaTime;
					if (steerValue < 0f)
						steerValue = 0f;
					axis.Update (steerValue);
				}
			}
		}else if (touched && !pauseTouched) {	//touched && not the other steer is touched as well
			//turn right
			if (axisValue == -1f) {
				if (axis.GetValue > -1f) {
					steerValue = axis.GetValue - steerStep * Time.deltaTime;
				}
				if (steerValue < -1f) {
					steerValue = -1f;
				}
			}
			//turn left
			if (axisValue == 1f) {
				if (axis.GetValue < 1f) {
					steerValue = axis.GetValue + steerStep * Time.deltaTime;
				}
				if (steerValue > 1f) {
					steerValue = 1f;
				}
			}

			// steerValue keeps its last value when the axis is already at the limit, so writing it
			// holds the axis at full lock.
			axis.Update (steerValue);

		}

	}
}
