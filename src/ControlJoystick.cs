using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnitySampleAssets.CrossPlatformInput;

/// <summary>
/// Joystick that appears at the touch point and writes horizontal and vertical axes while dragged;
/// when the finger is released, the horizontal value eases back to zero in Update.
/// </summary>
public class ControlJoystick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IPointerEnterHandler, IPointerExitHandler {
	public enum AxisOption
	{
		Both, OnlyHorizontal, OnlyVertical 	// Option to use both axis
	}
	bool touched;
	float horStep = 3f;
	int pointerID;
	public Image joystickImg;
	Vector3 inputVector;
	Vector3 startPos;
	bool useX;
	bool useY;
	public AxisOption axesToUse = AxisOption.OnlyHorizontal; // The options for the axes that the still will use
	public string horizontalAxisName = "Horizontal";            // The name given to the Virtual Axes that the script uses
	public string verticalAxisName = "Vertical";            // The name given to the Virtual Axes that the script uses
	private UnitySampleAssets.CrossPlatformInput.CrossPlatformInputManager.VirtualAxis horizontalVirtualAxis;    // The virtual axes object created and then added to the API
	private UnitySampleAssets.CrossPlatformInput.CrossPlatformInputManager.VirtualAxis verticalVirtualAxis;    // The virtual axes object created and then added to the API
	public GameObject joystick;
	bool hideObject;
	public CanvasScaler canvasScaler;
	private Vector3 objFirstStartPos;
	private Vector3 startClickHor = Vector3.zero;
	private bool firstStartPos = true;

	void OnEnable(){
		// Both flags decide which axes are looked up and updated.
		useX = axesToUse == AxisOption.Both || axesToUse == AxisOption.OnlyHorizontal;
		useY = axesToUse == AxisOption.Both || axesToUse == AxisOption.OnlyVertical;
		if (useX)    // Check if it is used
		{
			horizontalVirtualAxis = CrossPlatformInputManager.VirtualAxisReference(horizontalAxisName);    // Get the platform-dependent current virtual Axis
			if (horizontalVirtualAxis == null)    // If no axis currently exists in the scene with this name
				horizontalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(horizontalAxisName);  // Create a new axis with this name
		}
		if (useY)    // Check if it is used            
		{
			verticalVirtualAxis = CrossPlatformInputManager.VirtualAxisReference(verticalAxisName);   // Get the platform-dependent current virtual Axis
			if (verticalVirtualAxis == null)    // If no axis currently exists in the scene with this name
				verticalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(verticalAxisName);  // Create a new axis with this name
		}

		// Update the reference axis value
		if (useX) horizontalVirtualAxis.Update(0f);
		if (useY) verticalVirtualAxis.Update(0f);

		if (firstStartPos) {
			objFirstStartPos = joystick.GetComponent<RectTransform> ().localPosition;
			firstStartPos = false;	//do not enter next time
		} else {
			joystick.GetComponent<RectTransform> ().localPosition = objFirstStartPos;
		}
		joystick.SetActive (true);
		hideObject = false;
		Invoke ("HideImageObjectAfterStart", 2f);
	}

	void HideImageObjectAfterStart (){
		if (!hideObject) {	//if not turn right or left
			joystick.SetActive (false);
		}
	}

	void OnDisable(){
		CancelInvoke ("HideImageObjectAfterStart");
		// release the axis:
		if (useX) horizontalVirtualAxis.Update(0f);
		if (useY) verticalVirtualAxis.Update(0f);
		if (useX) horizontalVirtualAxis.Remove();
		if (useY) verticalVirtualAxis.Remove();
		joystick.SetActive (false);
	}
		
	public void OnPointerDown(PointerEventData data)
	{

	}

	public void OnDrag(PointerEventData data)
	{
		Vector2 direction;
		// Returns false when the point cannot be mapped into the joystick rect; in that case this
		// drag event leaves the axes unchanged.
		if(RectTransformUtility.ScreenPointToLocalPointInRectangle(joystick.GetComponent<Image>().rectTransform, data.position, data.pressEventCamera, out direction))
		{
			direction.x = (direction.x / joystick.GetComponent<Image>().rectTransform.sizeDelta.x) ;
			direction.y = (direction.y / joystick.GetComponent<Image>().rectTransform.sizeDelta.y);
		
			// After dividing by size the point is in rect units; the +1 and -1 offsets undo the
			// half-size shift of OnPointerEnter, so the point where the finger came down gives (0, 0).
			// Example: that point, at (-0.5, 0.5) from the pivot, gives (0, 0).
			inputVector = new Vector3(direction.x * 2 + 1, direction.y * 2 - 1, 0);
		
			// Clamps the input to the unit circle, so each axis stays within -1..1 and diagonals
			// are no longer than 1.
			inputVector = (inputVector.magnitude > 1) ? inputVector.normalized : inputVector;
			// The knob moves at most a third of the background width, and both axes use the width.
			joystickImg.rectTransform.anchoredPosition = new Vector3 (inputVector.x * (joystick.GetComponent<Image> ().rectTransform.sizeDelta.x / 3), inputVector.y * (joystick.GetComponent<Image> ().rectTransform.sizeDelta.x / 3),0f);
				
			if (useX) horizontalVirtualAxis.Update(inputVector.x);
			if (useY) verticalVirtualAxis.Update(inputVector.y);
		}
	}

	public void OnPointerEnter(PointerEventData data){
		touched = true;
		pointerID = data.pointerId;
		hideObject = true;

		startClickHor = data.position;
		// Shifts by half the size, right and down, so the pad centre lands under the finger, given
		// a bottom-right pivot.
		joystick.GetComponent<RectTransform> ().localPosition = new Vector2((startClickHor.x - Screen.width/2) * canvasScaler.referenceResolution.x / Screen.width + joystick.GetComponent<Image>().rectTransform.sizeDelta.x/2, (startClickHor.y - Screen.height/2) * canvasScaler.referenceResolution.y / Screen.height - joystick.GetComponent<Image>().rectTransform.sizeDelta.y/2);
		joystick.SetActive (true);
	}

	public void OnPointerUp(PointerEventData data){
		// Only the finger that entered may release the joystick.
		if (data.pointerId == pointerID) {		//only for one pointer movement 		
			touched = false;
			inputVector = Vector3.zero;
			joystick.SetActive (false);
			if (useX) horizontalVirtualAxis.Update(0f);
			if (useY) verticalVirtualAxis.Update(0f);
			joystickImg.rectTransform.anchoredPosition =  Vector3.zero;
		}
	}

	public void OnPointerExit(PointerEventData data){
		OnPointerUp (data);
	}

	/// <summary>
	/// With no finger down, the horizontal axis moves toward zero at horStep per second; with
	/// horStep 3, full lock takes about 0.33 s, and the value is clamped so it never overshoots
	/// past zero.
	/// </summary>
	void Update(){
		if (!touched && useX) {
			if (horizontalVirtualAxis.GetValue != 0f) {
				if (horizontalVirtualAxis.GetValue < 0f) {
					inputVector.x =	horizontalVirtualAxis.GetValue + horStep * Time.deltaTime;
					if (inputVector.x > 0f)
						inputVector.x = 0f;
					horizontalVirtualAxis.Update(inputVector.x);
				}
				if (horizontalVirtualAxis.GetValue > 0f) {
					inputVector.x =	horizontalVirtualAxis.GetValue - horStep * Time.deltaTime;
					if (inputVector.x < 0f)
						inputVector.x = 0f;
					horizontalVirtualAxis.Update(inputVector.x);
				}
			}
		}
	}
}
