using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnitySampleAssets.CrossPlatformInput;
using UnityEngine.UI;


/// <summary>
/// Touch pad that shows itself where the finger enters and feeds only the vertical virtual axis, so
/// throttle and brake come from the drag height.
/// </summary>
public class ControlTouchPadVer : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IPointerEnterHandler, IPointerExitHandler
	{
		public enum AxisOption
		{
            // Options for which axes to use
			Both, // Use both
			OnlyHorizontal, // Only horizontal
			OnlyVertical // Only vertical
		}

        public AxisOption axesToUse = AxisOption.OnlyVertical;

        public String horizontalAxisName = "Horizontal"; // The name given to the horizontal axis for the cross platform input
		public String verticalAxisName = "Vertical"; // The name given to the vertical axis for the cross platform input

		bool touched;
		int pointerID;

        Vector3 inputVector;


        public GameObject gradientBackgr;


        private Vector3 startPos;
        private bool useX; // Toggle for using the x axis
        private bool useY; // Toggle for using the Y axis
        private CrossPlatformInputManager.VirtualAxis horizontalVirtualAxis; // Reference to the joystick in the cross platform input
        private CrossPlatformInputManager.VirtualAxis verticalVirtualAxis; // Reference to the joystick in the cross platform input

        public GameObject padVer;
        private Vector3 startClickVer = Vector2.zero;

        public GameObject showMaxAccelBrakeReached;

        private bool firstStartPos = true;

        private bool hideObject;
        private float accelOrBrake;

        public CanvasScaler canvasScaler;

        private Vector3 objFirstStartPos;

        /// <summary>
        /// Runs on every enable, so the pad position and axis are reset for each race.
        /// </summary>
        void OnEnable()
        {
            // check which axes are going to be used
            useX = axesToUse == AxisOption.Both || axesToUse == AxisOption.OnlyHorizontal;
            useY = axesToUse == AxisOption.Both || axesToUse == AxisOption.OnlyVertical;

            if(useX)
            {
                // Create new horizontal virtual axis control and register it with the CrossPlatformInput Manager
                horizontalVirtualAxis = CrossPlatformInputManager.VirtualAxisReference(horizontalAxisName) ?? new CrossPlatformInputManager.VirtualAxis(horizontalAxisName);
            }

            if(useY)
            {
                // Create new vertical virtual axis control and register it with the CrossPlatformInput Manager
                verticalVirtualAxis = CrossPlatformInputManager.VirtualAxisReference(verticalAxisName) ?? new CrossPlatformInputManager.VirtualAxis(verticalAxisName);
            }

            gradientBackgr.SetActive(true);
            // The first enable records the designed pad position and later enables put the pad
            // back there, since OnPointerEnter moves it.
            if(firstStartPos){
                objFirstStartPos = padVer.GetComponent<RectTransform>().localPosition;
                firstStartPos = false;
            }else{
                padVer.GetComponent<RectTransform>().localPosition = objFirstStartPos;
            }
            // The vertical axis is used without a check, so axesToUse must include the vertical
            // axis or this throws.
            verticalVirtualAxis.Update(0);
            padVer.SetActive(true);
            hideObject = false;
            // Shows the pad for two seconds as a hint, unless a touch has arrived by then.
            Invoke("HideImageObjectAfterStart", 2.0f);
        }


        void HideImageObjectAfterStart(){
            // A touch sets hideObject, so the timed hide must not switch off a pad the player is
            // using.
            if(!hideObject){
                padVer.SetActive(false);
            }
            gradientBackgr.SetActive(false);
        }

				
        void OnDisable()
        {
            // Stops a pending hide from firing after the object is turned off.
            CancelInvoke("HideImageObjectAfterStart");
            // Zeroes the axis before removing it so the car is not left with throttle or brake
            // held.
            verticalVirtualAxis.Update(0);
            // The object is disabled so remove it from the cross platform input system
            verticalVirtualAxis.Remove();
            padVer.SetActive(false);
        }


        public void OnPointerDown(PointerEventData data)
        {

        }

		
		/// <summary>
		/// Maps the touch to the pad rect and sends its vertical part to the axis.
		/// </summary>
		public void OnDrag(PointerEventData data) {


			Vector2 touchPos;
			if (RectTransformUtility.ScreenPointToLocalPointInRectangle(padVer.GetComponent<Image>().rectTransform,
			                                                            data.position, data.pressEventCamera, out touchPos)) {

                // Divides by the rect size so the local point becomes a fraction of the pad size.
                touchPos.x = touchPos.x / padVer.GetComponent<Image>().rectTransform.sizeDelta.x;
                touchPos.y = touchPos.y / padVer.GetComponent<Image>().rectTransform.sizeDelta.y;

                // Shifts the fractions into roughly -1..1; the y shift of -1 fits a pivot at the
                // top edge, e.g. y fraction -0.25 gives -0.5.
                inputVector = new Vector3(touchPos.x * 2 + 1, touchPos.y * 2 - 1, 0);
                // Clamps to the unit circle, so the axis value stays within -1..1.
                inputVector = (inputVector.magnitude > 1.0f) ? inputVector.normalized : inputVector;

                    verticalVirtualAxis.Update(inputVector.y);
			}

		}

		public void OnPointerEnter(PointerEventData data)
        {
            gradientBackgr.SetActive(false);
			touched = true;
			pointerID = data.pointerId;
            accelOrBrake = 0.0f;

            hideObject = true;
			
			startClickVer = data.position;

            // Screen pixels are scaled to the reference resolution relative to the screen center,
            // then offset by half the pad size so the pad's center sits under the finger; with
            // 1920 wide on a 960-pixel screen, x 720 maps to 480 plus half the width.
            padVer.GetComponent<RectTransform>().localPosition = new Vector2((startClickVer.x - Screen.width / 2) * canvasScaler.referenceResolution.x/Screen.width + 
                                                                              padVer.GetComponent<Image>().rectTransform.sizeDelta.x / 2,
                                                                             (startClickVer.y - Screen.height/2) * canvasScaler.referenceResolution.y/Screen.height - 
                                                                              padVer.GetComponent<Image>().rectTransform.sizeDelta.y / 2);
            
			padVer.SetActive(true);
		}


		public void OnPointerUp(PointerEventData data)
        {


			// Only the pointer that entered may release the pad, so a second finger lifting does
			// not cut throttle.
			if(data.pointerId == pointerID)
            {

                touched = false;
                accelOrBrake = 0.0f;
				inputVector = Vector3.zero;
				
				padVer.SetActive(false);
                verticalVirtualAxis.Update(accelOrBrake);
            }
		}

		/// <summary>
		/// Sliding off the pad counts as letting go.
		/// </summary>
		public void OnPointerExit(PointerEventData data)
			{
            OnPointerUp(data);
			}

    }
