// Stand-in for the engine sample assets' CarController: a plain drive, not a wheel simulation.
// Throttle speeds the car up along its forward, the foot brake slows it and then backs it up slowly,
// steering turns it about Y in proportion to its speed, and the result is written to the
// rigidbody's velocity, which the engine applies each fixed step.
using UnityEngine;

namespace UnitySampleAssets.Vehicles.Car
{
    public class CarController : MonoBehaviour
    {
        /// <summary>
        /// Front left, front right, rear left, rear right.
        /// </summary>
        public WheelCollider[] wheelColliders = new WheelCollider[4];

        public float topSpeed = 30f;            // units per second
        public float acceleration = 8f;         // units per second², full throttle
        public float brakeDeceleration = 20f;   // units per second², full brake
        public float reverseSpeed = 5f;         // top speed backwards
        public float coastDeceleration = 2f;    // rolling loss with no input
        public float maxSteerAngle = 25f;       // degrees, front wheels at full lock
        public float wheelBase = 2.5f;          // distance between the axles; sets the turn radius
        public float maxMotorTorque = 400f;
        public float maxBrakeTorque = 2000f;
        public int noOfGears = 5;

        // Read by the game and reset by it when the car is put back.
        public int GearNum;
        public float CurrentSpeed;
        public float CurrentSteerAngle;
        public float AccelInput;
        public float BrakeInput;
        public float GearFactor;
        public float AvgPowerWheelRpmFactor;
        public float AvgSkid;
        public float RevsFactor;
        public float SpeedFactor;

        private Rigidbody body;

        void Awake()
        {
            body = GetComponent<Rigidbody>();
        }

        /// <summary>
        /// steering -1..1 (right positive), accel 0..1, footbrake -1..0, handbrake 0..1. Values out
        /// of range are clamped, so the vertical axis can be passed for both accel and footbrake.
        /// </summary>
        public void Move(float steering, float accel, float footbrake, float handbrake)
        {
            steering = Mathf.Clamp(steering, -1f, 1f);
            AccelInput = accel = Mathf.Clamp(accel, 0f, 1f);
            BrakeInput = footbrake = footbrake < 0f ? Mathf.Min(1f, -footbrake) : 0f;
            handbrake = Mathf.Clamp(handbrake, 0f, 1f);
            CurrentSteerAngle = steering * maxSteerAngle;

            SetWheels(accel, footbrake, handbrake);

            if (body == null || body.isKinematic)
            {
                return;
            }

            float dt = Time.deltaTime;
            float speed = Vector3.Dot(body.velocity, transform.forward);

            if (accel > 0f)
            {
                // Throttle while rolling backwards brakes first.
                speed += (speed < 0f ? brakeDeceleration : acceleration) * accel * dt;
                speed = Mathf.Min(speed, topSpeed);
            }
            if (footbrake > 0f)
            {
                if (speed > 0f)
                {
                    speed = Mathf.Max(0f, speed - brakeDeceleration * footbrake * dt);
                }
                else
                {
                    speed = Mathf.Max(-reverseSpeed, speed - acceleration * 0.5f * footbrake * dt);
                }
            }
            if (handbrake > 0f)
            {
                speed = Toward0(speed, brakeDeceleration * handbrake * dt);
            }

            // Turn rate of a car with this wheel base and steer angle: speed * tan(angle) / base.
            float yaw = speed * Mathf.Tan(CurrentSteerAngle * Mathf.Deg2Rad) / wheelBase * Mathf.Rad2Deg * dt;
            if (yaw != 0f)
            {
                transform.Rotate(0f, yaw, 0f);
            }

            Drive(speed);
        }

        /// <summary>
        /// With nobody at the controls the car rolls out and stops.
        /// </summary>
        void FixedUpdate()
        {
            if (body == null || body.isKinematic)
            {
                return;
            }
            float speed = Vector3.Dot(body.velocity, transform.forward);
            Drive(Toward0(speed, coastDeceleration * Time.deltaTime));
        }

        private void Drive(float speed)
        {
            body.velocity = transform.forward * speed;

            CurrentSpeed = Mathf.Abs(speed);
            SpeedFactor = Mathf.Clamp01(CurrentSpeed / topSpeed);
            float gears = SpeedFactor * noOfGears;
            GearNum = Mathf.Min(noOfGears - 1, (int)gears);
            GearFactor = Mathf.Clamp01(gears - GearNum);
            RevsFactor = GearFactor;
            AvgPowerWheelRpmFactor = SpeedFactor;
            AvgSkid = 0f;
        }

        private void SetWheels(float accel, float footbrake, float handbrake)
        {
            for (int i = 0; i < wheelColliders.Length; i++)
            {
                WheelCollider wheel = wheelColliders[i];
                if (wheel == null)
                {
                    continue;
                }
                if (i < 2)
                {
                    wheel.steerAngle = CurrentSteerAngle;
                }
                wheel.motorTorque = accel * maxMotorTorque / wheelColliders.Length;
                wheel.brakeTorque = footbrake * maxBrakeTorque + (i >= 2 ? handbrake * maxBrakeTorque : 0f);
            }
        }

        private static float Toward0(float value, float step)
        {
            return value > 0f ? Mathf.Max(0f, value - step) : Mathf.Min(0f, value + step);
        }
    }
}
