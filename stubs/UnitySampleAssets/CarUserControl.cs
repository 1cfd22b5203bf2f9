// Stand-in for the engine sample assets' CarUserControl: drives the car from the virtual axes.
using UnityEngine;
using UnitySampleAssets.CrossPlatformInput;

namespace UnitySampleAssets.Vehicles.Car
{
    public class CarUserControl : MonoBehaviour
    {
        /// <summary>
        /// Set while the car must not take input (countdown, finish, respawn).
        /// </summary>
        public bool stopCar;

        private CarController car;

        void Awake()
        {
            car = GetComponent<CarController>();
        }

        void FixedUpdate()
        {
            if (stopCar)
            {
                return;
            }
            float h = CrossPlatformInputManager.GetAxis("Horizontal");
            float v = CrossPlatformInputManager.GetAxis("Vertical");
            car.Move(h, v, v, 0f);
        }
    }
}
