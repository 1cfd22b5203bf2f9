/*
 * Runs the start countdown for a race and then hands control to the player's car. OnEnable picks a
 * sequence by match state; in multiplayer and solo play, CountDownWaitSeconds repeats every second
 * and steps countdownTimer down through the images. When the count reaches 0, ReleaseCar makes the
 * car's rigidbody non-kinematic and clears stopCar, and matchGameController starts its timer. Once
 * the countdown is over, the object deactivates itself, and OnDisable hides every image and
 * cancels pending invokes.
 */
using UnityEngine;
using UnityEngine.UI;

public class Countdown : MonoBehaviour {

    public MatchGameController matchGameController;

	private int countdownTimer;

    public GameObject[] countdownImages;

	void OnEnable(){
		if(GlobalStaticVariables.matchState == (int) GlobalStaticVariables.matchStates.multiplayer){
			if(SoundManager.instance != null)
            {
                SoundManager.instance.Play("beep");
            }
			// Image 3 shows at once and countdownTimer is left at 2 for the first tick, so
			// countdownImages needs at least four entries.
			countdownTimer = 3;
            countdownImages[countdownTimer].SetActive(true);
            countdownTimer--;
			InvokeRepeating("CountDownWaitSeconds", 1.0f, 1.0f);	
		}
		// This mode has no numbered count: the car is released after 0.03 seconds and image 0
		// stays up for one second until CountDownGo.
		if(GlobalStaticVariables.matchState == (int) GlobalStaticVariables.matchStates.multiplayerAllAtOnce){
			GlobalStaticVariables.countdown = false;
			Invoke("ReleaseCar", 0.03f);
			matchGameController.timerUpReady = true;
			countdownTimer = 0;
            countdownImages[countdownTimer].SetActive(true);
			Invoke("CountDownGo", 1.0f);
		}
		if(GlobalStaticVariables.matchState == (int) GlobalStaticVariables.matchStates.soloPlay){
			if(SoundManager.instance != null){
				SoundManager.instance.Play("beep");
			}
			countdownTimer = 3;
            countdownImages[countdownTimer].SetActive(true);
            countdownTimer--;
			InvokeRepeating("CountDownWaitSeconds", 1.0f, 1.0f);	
		}
	}

	void OnDisable(){
        for(int i = 0; i < countdownImages.Length; i++){
            countdownImages[i].SetActive(false);
        }
		CancelInvoke();
	}


	/// <summary>
	/// Trace from enable: at 1s it shows 2 with a beep, at 2s it shows 1 with a beep, at 3s it
	/// shows 0 with the pistol sound and releases the car, and at 4s the timer is -1.
	/// </summary>
	void CountDownWaitSeconds(){
        for(int i = 0; i < countdownImages.Length; i++){
            countdownImages[i].SetActive(false);
        }
		if(countdownTimer >= 0){
            countdownImages[countdownTimer].SetActive(true);
			if(countdownTimer > 0 && SoundManager.instance != null){
				SoundManager.instance.Play("beep");
			}
			if(countdownTimer == 0 && SoundManager.instance != null){
				SoundManager.instance.Play("pistol");
			}
		}

		if(countdownTimer == 0){
			GlobalStaticVariables.countdown = false;
			Invoke("ReleaseCar", 0.03f);
			matchGameController.timerUpReady = true;
		}

		// This is the tick after the count reaches 0, so the go image stays up for a full second
		// before the object deactivates.
		if(countdownTimer < 0){
			countdownImages[0].SetActive(false);
			CancelInvoke("CountDownWaitSeconds");
			gameObject.SetActive(false);
		}
        countdownTimer--;
	}

	void CountDownGo(){
		countdownImages[0].SetActive(false);
		gameObject.SetActive(false);
	}

	void ReleaseCar(){
		matchGameController.playerCar.GetComponent<Rigidbody>().isKinematic = false;
		matchGameController.playerCar.GetComponent<UnitySampleAssets.Vehicles.Car.CarUserControl>().stopCar = false;
	}

}
