using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnitySampleAssets.CrossPlatformInput;

/// <summary>
/// Horizontal touch pad that appears at the touch point and writes only the horizontal axis while
/// dragged; after release, the value eases back to zero in Update.
/// </summary>
public class ControlTouchPadHor : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IPointerEnterHandler, IPointerExitHandler {
	public enum AxisOption
	{
		Both, OnlyHorizontal, OnlyVertical 	// Option to use both axis
	}
	bool touched;
	float horStep = 3f;
	int pointerID;
	Vector3 inputVector;
	public GameObject gradientBackgr;
	Vector3 startPos;
	bool useX;
	bool useY;
	public AxisOption axesToUse = AxisOption.OnlyHorizontal; // The options for the axes that the still will use
	public string horizontalAxisName = "Horizontal";            // The name given to the Virtual Axes that the script uses
	public string verticalAxisName = "Vertical";            // The name given to the Virtual Axes that the script uses
	private UnitySampleAssets.CrossPlatformInput.CrossPlatformInputManager.VirtualAxis 	horizontalVirtualAxis;    // The virtual axes object created and then added to the API
	private UnitySampleAssets.CrossPlatformInput.CrossPlatformInputManager.VirtualAxis 	verticalVirtualAxis;    // The virtual axes object created and then added to the API
	public GameObject padHor;
	public GameObject showMaxLeftRightReached;
	bool hideObject;
	public CanvasScaler canvasScaler;
	private Vector3 objFirstStartPos;
	private Vector3 startClickHor = Vector3.zero;
	private bool firstStartPos = true;

	void OnEnable(){
		useX = axesToUse == AxisOption.Both || axesToUse == AxisOption.OnlyHorizontal;
		useY = axesToUse == AxisOption.Both || axesToUse == AxisOption.OnlyVertical;
		// Only the horizontal axis is updated and removed below, so a horizontal option is needed
		// for it to resolve.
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
		gradientBackgr.SetActive (true);
		//set start position
		if (firstStartPos) {
			objFirstStartPos = padHor.GetComponent<RectTransform> ().localPosition;
			firstStartPos = false;	//do not enter next time
		} else {
			padHor.GetComponent<RectTransform> ().localPosition = objFirstStartPos;
		}
		// Update the reference axis value
		horizontalVirtualAxis.Update(0f);
		padHor.SetActive (true);
		hideObject = false;
		Invoke ("HideImageObjectAfterStart", 2f);
	}

	void HideImageObjectAfterStart (){
		if (!hideObject) {	//if not turn right or left
			padHor.SetActive (false);
		}
		gradientBackgr.SetActive (false);
	}

	void OnDisable(){
		CancelInvoke ("HideImageObjectAfterStart");
		// release the axis:
		horizontalVirtualAxis.Update(0f);
		horizontalVirtualAxis.Remove();
		padHor.SetActive (false);
	}

	public void OnPointerDown(PointerEventData data)
	{

	}

	public void OnDrag(PointerEventData data)
	{
		Vector2 direction;
		if(RectTransformUtility.ScreenPointToLocalPointInRectangle(padHor.GetComponent<Image>().rectTransform, data.position, data.pressEventCamera, out direction))
		{
			direction.x = (direction.x / padHor.GetComponent<Image>().rectTransform.sizeDelta.x) ;
			direction.y = (direction.y / padHor.GetComponent<Image>().rectTransform.sizeDelta.y);

			// The same mapping as the joystick: the point where the finger came down gives 0, and
			// the vertical part only feeds the magnitude clamp.
			inputVector = new Vector3(direction.x * 2 + 1, direction.y * 2 - 1, 0);
			// Normalising the 2D vector means a vertical offset also shrinks the horizontal value.
			inputVector = (inputVector.magnitude > 1) ? inputVector.normalized : inputVector;

			horizontalVirtualAxis.Update(inputVector.x);
		}
	}

	public void OnPointerEnter(PointerEventData data){
		gradientBackgr.SetActive (false);
		touched = true;
		pointerID = data.pointerId;
		hideObject = true;	//do not turn off object

		startClickHor = data.position;
		// Shifts by half the size, right and down, so the pad centre lands under the finger.
		padHor.GetComponent<RectTransform> ().localPosition = new Vector2((startClickHor.x - Screen.width/2) * canvasScaler.referenceResolution.x / Screen.width + padHor.GetComponent<Image>().rectTransform.sizeDelta.x/2, (startClickHor.y - Screen.height/2) * canvasScaler.referenceResolution.y / Screen.height - padHor.GetComponent<Image>().rectTransform.sizeDelta.y/2);
		padHor.SetActive (true);
	}

	/// <summary>
	/// The axis is not zeroed here; Update eases it back to zero once touched is false.
	/// </summary>
	public void OnPointerUp(PointerEventData data){
		if (data.pointerId == pointerID) {
			touched = false;
			inputVector = Vector3.zero;
			padHor.SetActive (false);
		}
	}

	public void OnPointerExit(PointerEventData data){
		OnPointerUp (data);
	}

	/// <summary>
	/// Returns the axis to zero at horStep per second, about 0.33 s from full lock, clamped so it
	/// never crosses zero.
	/// </summary>
	void Update(){
		if (!touched) {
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
