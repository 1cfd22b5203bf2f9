/*
 * Moves a networked opponent car from '|'-separated state messages. SetCarInformation validates
 * and parses a message, drops any whose number is not above the last accepted one, and sets a
 * start and destination pose plus a velocity. FixedUpdate interpolates from start to destination
 * over _timePerUpdate seconds after each message, then keeps extrapolating with the last velocity
 * until the next one arrives. Wheel spin runs only while OpponentCarVisibleCheck reports the
 * renderer visible and the camera is close.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class OpponentCarController : MonoBehaviour{

	
	private int _lastMessageNum = 0; //for stop wrong package         
	private float wheelSteerAngle;
	public Sprite[] carSprites;
	private Vector3 _startPos;
	private Vector3 _destinationPos;
	private Quaternion _startRot;
	private Quaternion _destinationRot;
	
	
	/// <summary>
	/// Resets the message counter and collapses start and destination onto the current pose, so a
	/// re-enabled car holds still until a new message arrives; it also copies the shared preset
	/// positions used to snap stopped cars.
	/// </summary>
	private void OnEnable(){
		_lastMessageNum = 0 ;
		_lastUpdateTime = Time.time;
		
		_startPos = transform.position;
		_startRot = transform.rotation;
		_destinationPos = transform.position;
		_destinationRot = transform.rotation;
		_velocity = Vector3.zero;
		
		foreach( Vector3 sv in GlobalStaticVariables.opponentVehicleSetPositions){
			opVehicleSetPositions.Add(sv);
		}
		     
	}
	
	//READ ALL VISUAL INFORMATION COMES FROM NETWORK
	public void SetCarNumber(int carNum) {
	}
	
	public void SetCarInformation(string carPosRot) {
		string[] posRot = carPosRot.Split("|"[0]);
		// Fields: 1 message number, 2-4 position, 5-7 Euler rotation, 8-10 velocity, 11 steer
		// angle, 12 and 13 stop flags; field 0 is not read here.
		if (posRot.Length < 14) {
			return;
		}
		int messageNum;
		if (!int.TryParse(posRot[1], out messageNum)) {
			return;
		}
		float posX, posY, posZ, rotX, rotY, rotZ, steerAngle;
		if (!TryParseFloat(posRot[2], out posX) || !TryParseFloat(posRot[3], out posY) || !TryParseFloat(posRot[4], out posZ) ||
		    !TryParseFloat(posRot[5], out rotX) || !TryParseFloat(posRot[6], out rotY) || !TryParseFloat(posRot[7], out rotZ) ||
		    !TryParseFloat(posRot[11], out steerAngle)) {
			return;
		}
		bool stopped = posRot[12] == "t" || posRot[13] == "t";
		float velX = 0f, velY = 0f, velZ = 0f;
		// Velocity is parsed only while moving; a stopped message may carry anything in fields
		// 8-10.
		if (!stopped && (!TryParseFloat(posRot[8], out velX) || !TryParseFloat(posRot[9], out velY) || !TryParseFloat(posRot[10], out velZ))) {
			return;
		}
		
		// Checked after parsing, so a malformed message never advances the counter; after OnEnable
		// the first accepted number must be above 0.
		if (messageNum <= _lastMessageNum) {
			return; //for stop wrong package
		} else {
			_lastMessageNum = messageNum;
		}
		_startPos = transform.position;
		_startRot = transform.rotation;
		_destinationPos = new Vector3( posX, posY, posZ);
		_destinationRot = Quaternion.Euler(rotX, rotY, rotZ);
		
		_lastUpdateTime = Time.time;
		
		
		if(stopped){
			// A stopped car snaps straight to its pose only if the rounded position is one of the
			// preset positions, e.g. (12.3, 0.2, -3.8) becomes (12, 0, -4).
			Vector3 roundDestPos = new Vector3(Mathf.Round(_destinationPos.x),Mathf.Round(_destinationPos.y),Mathf.Round(_destinationPos.z));
			_velocity = Vector3.zero;
			if(opVehicleSetPositions.Contains(roundDestPos)){
				_startPos = roundDestPos;
				_startRot = _destinationRot;
				
				transform.position = roundDestPos;
				transform.rotation = _destinationRot;
			}
		}else{
			_velocity = new Vector3(velX, velY, velZ);
		}
		wheelSteerAngle = steerAngle;
	}
	
	/// <summary>
	/// Non-finite values are rejected so they never reach the transform. The sender writes
	/// invariant numbers, whatever either device's locale.
	/// </summary>
	private static bool TryParseFloat(string s, out float value) {
		return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value) && !float.IsNaN(value) && !float.IsInfinity(value);
	}
	
	public void HideCar(){
		gameObject.SetActive(false);
	}
	
	public void ShowCar(){
	}
	
	/// <summary>
	/// Interpolation window in seconds after each message.
	/// </summary>
	private float _timePerUpdate = 0.16f;
	
	public float lastUpdateTime { get { return _lastUpdateTime; } }
	private float _lastUpdateTime = 0.0f;
	private Vector3 _velocity;
    private List<Vector3> opVehicleSetPositions = new List<Vector3>();
	
	public bool rendererVisible = false;
	public GameObject frontWheelLeftYRot, frontWheelLeftXRot, frontWheelRightYRot, frontWheelRightXRot, rearWheelLeft, rearWheelRight;
	public Camera m_Camera;
	public float rotWheelRimDistance;
	
	void FixedUpdate() {
		//get wheel rotations via velocity
		//camera distance then fixedUpdate
		
		if(rendererVisible){
			float sqrDist = (transform.position - m_Camera.transform.position).sqrMagnitude;
			// rotWheelRimDistance is compared with a squared distance, so it is set in squared
			// units.
			if(sqrDist < rotWheelRimDistance){
				Vector3 localVelocity = transform.InverseTransformDirection(_velocity);
				if(localVelocity.z > 0){
					// Spin direction follows the sign of the forward local velocity; speed times
					// three gives degrees per physics step.
					float turnAmount = _velocity.magnitude * 3f;
					frontWheelLeftXRot.transform.Rotate(turnAmount,0f,0f,Space.Self);
					frontWheelRightXRot.transform.Rotate(turnAmount,0f,0f,Space.Self);
					rearWheelLeft.transform.Rotate(turnAmount,0f,0f,Space.Self);
					rearWheelRight.transform.Rotate(turnAmount,0f,0f,Space.Self);
				}else{
					float turnAmount = -(_velocity.magnitude * 3f);
					frontWheelLeftXRot.transform.Rotate(turnAmount,0f,0f,Space.Self);
					frontWheelRightXRot.transform.Rotate(turnAmount,0f,0f,Space.Self);
					rearWheelLeft.transform.Rotate(turnAmount,0f,0f,Space.Self);
					rearWheelRight.transform.Rotate(turnAmount,0f,0f,Space.Self);
				}
			}
		}
		
		
		// For example, 0.08 s after a message gives 0.5, halfway between start and destination;
		// past 0.16 s the branch below extrapolates instead.
		float lerpValue = (Time.time - _lastUpdateTime) / _timePerUpdate;
		
		if(lerpValue <= 1.0f){
			transform.position = Vector3.Lerp(_startPos, _destinationPos, lerpValue);
			transform.rotation = Quaternion.Slerp(_startRot, _destinationRot, lerpValue);
			
			frontWheelLeftYRot.transform.localRotation = Quaternion.Slerp(frontWheelLeftYRot.transform.localRotation,Quaternion.Euler(new Vector3(0f, wheelSteerAngle, 0f)),lerpValue);
			frontWheelRightYRot.transform.localRotation = Quaternion.Slerp(frontWheelRightYRot.transform.localRotation,Quaternion.Euler(new Vector3(0f, wheelSteerAngle, 0f)),lerpValue);
		}else{
			transform.position = transform.position + _velocity * Time.deltaTime;
		}
	}
}
