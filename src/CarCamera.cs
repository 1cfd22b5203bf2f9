using UnityEngine;

/// <summary>
/// On the player camera. While enabled it stays behind and above the car, looking at it.
/// </summary>
public class CarCamera : MonoBehaviour {
	public Transform car;
	public float distance = 6f;
	public float height = 2.5f;

	void LateUpdate() {
		if (car == null) {
			return;
		}

		// Behind the car on the ground plane, so a car pitching up or down does not swing the
		// camera under the track.
		Vector3 back = new Vector3(-car.forward.x, 0f, -car.forward.z);
		if (back.sqrMagnitude < 0.0001f) {
			back = -Vector3.forward;
		}
		transform.position = car.position + back.normalized * distance + Vector3.up * height;
		transform.forward = (car.position - transform.position).normalized;
	}
}
