/*
 * Drives a virtual input axis as an automatic throttle. While enabled, the axis holds the
 * accelerate value. A pointer entering this element switches the axis to the brake value and moves
 * a brake marker under the finger. Releasing or leaving with that pointer restores acceleration.
 * Disabling zeroes and removes the axis.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnitySampleAssets.CrossPlatformInput;

public class ControlAutoAccelAndBrake : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
    private bool touched;
    private int pointerID;
    public string axisName = "Vertical";
    public float axisValueAccel = 1f;
    public float axisValueBrake = -1f;
    public GameObject brake;
    private bool brakeOnce;
    public GameObject gradientBackgr;
    private Vector3 startClick = Vector2.zero;
    private CrossPlatformInputManager.VirtualAxis axis;
    private bool firstStartPos = true;
    public CanvasScaler canvasScaler;
    private Vector3 objFirstStartPos;

    private void OnEnable()
    {
        gradientBackgr.SetActive(true);
        if (firstStartPos)
        {
            // The marker's first position is captured only once, so later enables can put it back
            // after touches have moved it.
            objFirstStartPos = brake.GetComponent<RectTransform>().localPosition;
            firstStartPos = false;
        }
        else
        {
            brake.GetComponent<RectTransform>().localPosition = objFirstStartPos;
        }                      
        brake.SetActive(true);
        brakeOnce = false;
        // Reuses an axis already registered under axisName, otherwise creates a new one.
        axis = CrossPlatformInputManager.VirtualAxisReference(axisName) ?? new CrossPlatformInputManager.VirtualAxis(axisName);
        axis.Update(axisValueAccel);
        Invoke("HideBrakeAfterStart", 2f);
    }

    private void HideBrakeAfterStart()
    {
        // brakeOnce turns true on any touch, so the marker is hidden only if nobody braked during
        // the first two seconds; the gradient is hidden regardless.
        if(!brakeOnce){brake.SetActive(false);}
        gradientBackgr.SetActive(false);
    }

    private void OnDisable()
    {
        CancelInvoke("HideBrakeAfterStart");
        axis.Update(0);
        axis.Remove();
        brake.SetActive(false);
    }

    public void OnPointerDown(PointerEventData data){}

    public void OnPointerEnter(PointerEventData data)
    {
        gradientBackgr.SetActive(false);
        touched = true;                                                                  //Ускорение убираем (нажатие)
        pointerID = data.pointerId;
        brakeOnce = true;
        startClick = data.position;
        // Maps screen pixels to canvas reference units around the screen centre. For example,
        // x=1440 on a 1920-wide screen with reference width 1280 gives (1440-960)*1280/1920 = 320.
        brake.GetComponent<RectTransform>().localPosition = new Vector2((startClick.x - Screen.width / 2) * canvasScaler.referenceResolution.x / Screen.width, (startClick.y - Screen.height / 2) * canvasScaler.referenceResolution.y / Screen.height);
        brake.SetActive(true);
        axis.Update(axisValueBrake);
    }


    public void OnPointerUp(PointerEventData data)
    {
        // Only the pointer that last entered ends braking; other pointers are ignored.
        if (data.pointerId == pointerID)
        {
            touched = false;
            brake.SetActive(false);
            axis.Update(axisValueAccel);
        }
    }

    public void OnPointerExit(PointerEventData data)
    {
           // Sliding off the element counts as a release.
           OnPointerUp(data);
    }


}
