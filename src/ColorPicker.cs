/*
 * Lets the player repaint three body panels of the car, or the camera background, and remembers
 * the result. A tap on the object named Quad_Texture starts picking: while the button is held,
 * Update samples that texture under the pointer and applies the pixel, and releasing saves it. The
 * RGB buttons call ButtonRGBdown and ButtonRGBup around a hold, and Update repeats the step with a
 * shrinking interval. tmpR, tmpG and tmpB are the shared working color: RGBValueUpdate reads them
 * from the current target, RGBValueApply writes them back, and SaveData stores them as "R,G,B"
 * under a key chosen by activeToggle, which Awake parses on the next load.
 */
using UnityEngine;
using System;
using UnityEngine.UI;


public class ColorPicker : MonoBehaviour {
	
	private string getTouchName = string.Empty;
	private string vehicle = string.Empty;
	/// <summary>
	/// Holds the last value passed to ButtonRGBdown; its name, such as "rdown" or "gup", picks both
	/// the channel and the direction.
	/// </summary>
	private string whichRGB = string.Empty;
	private Ray ray;
	private RaycastHit rayCastHit; 
	private Vector2 fp;
	public GameObject car;
	public GameObject carBody;
	public GameObject carBodyReflection;
	
	public ToggleGroup toggleGroup;
	public string activeToggle;
	public Text rText;
	public Text gText;
	public Text bText;
	public Slider rSlider;
	public Slider gSlider;
	public Slider bSlider;
	
	private int tmpR;
	private int tmpG;
	private int tmpB;
	private Color tmpColor;
	private int sideMaterialIndex;
	private bool pickColor;
	public float fireRate;
	/// <summary>
	/// Copy of the Inspector fireRate, because Update shrinks fireRate while a button is held and
	/// ButtonRGBdown restores it from here.
	/// </summary>
	private float startFireRate;
	private float nextFire;
	private bool changeRGB;
	/// <summary>
	/// Amount subtracted from the chosen channel on each repeat: 1 or -1 when a press starts,
	/// growing in size once the repeat has sped up.
	/// </summary>
	private int rgbStep;
	
	public GameObject toggleButtonImgs1;
	public GameObject toggleButtonImgs2;
	public GameObject toggleButtonImgs3;
	
	void Awake() {
		startFireRate = fireRate;
		// Only "car" makes the car visible and lets panel colors load and change; the Background
		// target works whatever this is.
		vehicle = PlayerPrefs.GetString("vehicle");
		
		if (vehicle == "car") {
			car.SetActive(true);
			
			// Each stored value is "R,G,B" as written by SaveData, so Split(',') gives three parts
			// and Convert.ToByte accepts 0 to 255. Material 2 is the front, 0 the middle and 3 the
			// back, matching ActiveToggle.
			if (PlayerPrefs.HasKey("CarPainted")) {
				string strColor = string.Empty;
				
				if (PlayerPrefs.HasKey("CarColorFront")) {
					strColor = PlayerPrefs.GetString("CarColorFront");
					string[] splitColor = strColor.Split(',');
					carBody.renderer.materials[2].color = new Color32(Convert.ToByte(int.Parse(splitColor[0])), Convert.ToByte(int.Parse(splitColor[1])), Convert.ToByte(int.Parse(splitColor[2])), 1);
					carBodyReflection.renderer.materials[2].color = carBody.renderer.materials[2].color;
				}
				
				if (PlayerPrefs.HasKey("CarColorMiddle")) {
					strColor = PlayerPrefs.GetString("CarColorMiddle");
					string[] splitColor = strColor.Split(',');
					carBody.renderer.materials[0].color = new Color32(Convert.ToByte(int.Parse(splitColor[0])), Convert.ToByte(int.Parse(splitColor[1])), Convert.ToByte(int.Parse(splitColor[2])), 1);
					carBodyReflection.renderer.materials[0].color = carBody.renderer.materials[0].color;
				}
				
				if (PlayerPrefs.HasKey("CarColorBack")) {
					strColor = PlayerPrefs.GetString("CarColorBack");
					string[] splitColor = strColor.Split(',');
					carBody.renderer.materials[3].color = new Color32(Convert.ToByte(int.Parse(splitColor[0])), Convert.ToByte(int.Parse(splitColor[1])), Convert.ToByte(int.Parse(splitColor[2])), 1);
					carBodyReflection.renderer.materials[3].color = carBody.renderer.materials[3].color;
				}
				
				if (PlayerPrefs.HasKey("CarBackgroundColor")) {
					strColor = PlayerPrefs.GetString("CarBackgroundColor");
					string[] splitColor = strColor.Split(',');
					Camera.main.backgroundColor = new Color32(Convert.ToByte(int.Parse(splitColor[0])), Convert.ToByte(int.Parse(splitColor[1])), Convert.ToByte(int.Parse(splitColor[2])), 1);
				}
			}
		}
		
		// Runs after the saved colors are applied, so that RGBValueUpdate shows the restored
		// values of the starting target.
		ActiveToggle(activeToggle);
	}
	
	void Update() {
		if (Input.GetMouseButtonDown(0)) {			
			getTouchName = string.Empty;
						
			fp = Input.mousePosition;
			ray = Camera.main.ScreenPointToRay(fp);
			// Picking starts only if the press lands on Quad_Texture; a press elsewhere leaves
			// pickColor unchanged.
			if (Physics.Raycast(ray, out rayCastHit)) { 
				if (rayCastHit.transform.name == "Quad_Texture") {
					getTouchName = rayCastHit.transform.name;
					pickColor = true;
				}
			}
		}
		
		// Saves only when the release ends a press that began on the texture, as getTouchName was
		// cleared on every press.
		if (Input.GetMouseButtonUp(0) && getTouchName == "Quad_Texture") {
			getTouchName = string.Empty;
			pickColor = false;
			SaveData();
		}
		
		// use for RGB button :
		if (changeRGB && Time.time > nextFire) {
			// use a little trick for speed up and turn down realtime :
			nextFire = Time.time + fireRate;
			if (fireRate > 0) {
				fireRate -= 0.1f;
				if (fireRate < 0) {
					fireRate = 0;
				}
			}
			if (fireRate <= 0) {
				// From here every gap is 0.05 s and the step grows by one each tick: a held
				// "rdown" on R = 200 subtracts 1 per tick at first, then 2, 3, 4, giving 199, 197,
				// 194, 190.
				fireRate = 0.05f;
				// rgbStep is subtracted, so "down" keeps it positive and lowers the value, and
				// "up" keeps it negative and raises it.
				if (whichRGB == "rdown" || whichRGB == "gdown" || whichRGB == "bdown") {
					rgbStep++;
				}
				if (whichRGB == "rup" ||  whichRGB == "gup" || whichRGB == "bup") {
					rgbStep += -1;
				}
			}
			
			if (whichRGB == "rdown" || whichRGB == "rup") {
				if (tmpR >= 0 && tmpR <= 255) {
					tmpR -= rgbStep;
					// Clamps the channel to 0 to 255, so the Convert.ToByte calls in RGBValueApply
					// and SaveData get an in-range value.
					if (tmpR < 0) {
						tmpR = 0;
					}
					if (tmpR > 255) {
						tmpR = 255;
					}
				}
			}
			
			if (whichRGB == "gdown" || whichRGB == "gup") {
				if (tmpG >= 0 && tmpG <= 255) {
					tmpG -= rgbStep;
					if (tmpG < 0) {
						tmpG = 0;
					}
					if (tmpG > 255) {
						tmpG = 255;
					}
				}
			}
			
			if (whichRGB == "bdown" || whichRGB == "bup") {
				if (tmpB >= 0 && tmpB <= 255) {
					tmpB -= rgbStep;
					if (tmpB < 0) {
						tmpB = 0;
					}
					if (tmpB > 255) {
						tmpB = 255;
					}
				}
			}
			
			RGBValueApply();
		}
		// end change RGB.
		
		if (!pickColor) { return; }
		
		if (Input.GetMouseButton(0)) {
			fp = Input.mousePosition;
			ray = Camera.main.ScreenPointToRay(fp);
			if (Physics.Raycast(ray, out rayCastHit)) {
				if (rayCastHit.transform.name == "Quad_Texture") {
					Renderer rend = rayCastHit.collider.renderer;
					// RaycastHit.textureCoord is only filled in for a MeshCollider, so a hit on
					// any other collider type is ignored.
					MeshCollider meshCollider = rayCastHit.collider as MeshCollider;
					
					if (rend == null || rend.sharedMaterial == null || rend.sharedMaterial.mainTexture == null || meshCollider == null) {
						return;
					}
					
					Texture2D tex = (Texture2D)rend.material.mainTexture;
					// Turns the UV into pixel coordinates: UV (0.25, 0.5) on a 256 x 256 texture
					// gives pixel (64, 128).
					Vector2 pixelUV = rayCastHit.textureCoord;
					pixelUV.x *= rend.material.mainTexture.width;
					pixelUV.y *= rend.material.mainTexture.height;
					
					// Panels are painted only for the car; the Background toggle paints the camera
					// instead, and RGBValueUpdate refreshes the labels from the new color.
					if (vehicle == "car" && activeToggle != "Background") {
						carBody.renderer.materials[sideMaterialIndex].color = tex.GetPixel((int)pixelUV.x, (int)pixelUV.y);
						carBodyReflection.renderer.materials[sideMaterialIndex].color = carBody.renderer.materials[sideMaterialIndex].color;
						RGBValueUpdate();
					}
					
					if (activeToggle == "Background") {
						Camera.main.backgroundColor = tex.GetPixel((int)pixelUV.x, (int)pixelUV.y);
						RGBValueUpdate();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Starts a hold on an RGB button: the sign of rgbStep follows the direction and fireRate goes
	/// back to its start value, so every new hold begins slowly.
	/// </summary>
	public void ButtonRGBdown(string wRGB) {
		if (SoundManager.instance != null) { SoundManager.instance.Play("click"); }
		whichRGB = wRGB;
		if (whichRGB == "rdown" || whichRGB == "gdown" || whichRGB == "bdown") {
			rgbStep = 1;
		}
		if (whichRGB == "rup" ||  whichRGB == "gup" || whichRGB == "bup") {
			rgbStep = -1;
		}
		
		fireRate = startFireRate;
		changeRGB = true;
	}
	
	/// <summary>
	/// Ends the repeat and saves the color reached.
	/// </summary>
	public void ButtonRGBup() {
		changeRGB = false;
		SaveData();
	}
	
	
	/// <summary>
	/// Maps the toggle to a material index. "Background" leaves sideMaterialIndex unchanged and
	/// paints the camera instead.
	/// </summary>
	public void ActiveToggle(string str) {
		activeToggle = str;
		
		if (vehicle == "car") {
			if (activeToggle == "Side1") {
				sideMaterialIndex = 2;
			} 
			if (activeToggle == "Side2") {
				sideMaterialIndex = 0;
			} 
			if (activeToggle == "Side3") {
				sideMaterialIndex = 3;
			} 
		}
			
		RGBValueUpdate();
	}
	
	/// <summary>
	/// Plays the click sound if a SoundManager instance is present.
	/// </summary>
	public void PlayClickSound() {
		if (SoundManager.instance != null) { SoundManager.instance.Play("click"); }
	}
	
	/// <summary>
	/// Pushes tmpR, tmpG and tmpB to the active target and labels; the reflection copy keeps its
	/// matching material the same color as the body.
	/// </summary>
	public void RGBValueApply() {
		if (vehicle == "car" && activeToggle != "Background") {
			carBody.renderer.materials[sideMaterialIndex].color = new Color32(Convert.ToByte(tmpR), Convert.ToByte(tmpG), Convert.ToByte(tmpB), 1);
			carBodyReflection.renderer.materials[sideMaterialIndex].color = carBody.renderer.materials[sideMaterialIndex].color;
		}
		
		if (activeToggle == "Background") {
			Camera.main.backgroundColor = new Color32(Convert.ToByte(tmpR), Convert.ToByte(tmpG), Convert.ToByte(tmpB), 1);
		}
		
		rText.text = "R (" + tmpR.ToString()+")";
		gText.text = "G (" + tmpG.ToString()+")";
		bText.text = "B (" + tmpB.ToString()+")";
	} 
	
	/// <summary>
	/// For Background the camera color overwrites the panel values read just before, so the labels
	/// show the target the player is editing.
	/// </summary>
	public void RGBValueUpdate() {
		if (vehicle == "car") {
			tmpR = (int)(carBody.renderer.materials[sideMaterialIndex].color.r*255);
			tmpG = (int)(carBody.renderer.materials[sideMaterialIndex].color.g*255);
			tmpB = (int)(carBody.renderer.materials[sideMaterialIndex].color.b*255);
		}
		
		if (activeToggle == "Background") {
			tmpR = (int)(Camera.main.backgroundColor.r*255);
			tmpG = (int)(Camera.main.backgroundColor.g*255);
			tmpB = (int)(Camera.main.backgroundColor.b*255);
		}
		
		rText.text = "R (" + tmpR.ToString()+")";
		gText.text = "G (" + tmpG.ToString()+")";
		bText.text = "B (" + tmpB.ToString()+")";
	} 
	
	public void SaveData() {
		if (vehicle == "car") {
			string strSaveName = string.Empty;
			PlayerPrefs.SetString("CarPainted", "true");
			if (activeToggle == "Side1") { strSaveName = "CarColorFront"; }
			if (activeToggle == "Side2") { strSaveName = "CarColorMiddle"; }
			if (activeToggle == "Side3") { strSaveName = "CarColorBack"; }
			if (activeToggle == "Background") { strSaveName = "CarBackgroundColor"; }
			// Stores the same "R,G,B" text format that Awake splits and parses.
			PlayerPrefs.SetString(strSaveName, Convert.ToByte(tmpR).ToString() + "," + Convert.ToByte(tmpG).ToString() + "," + Convert.ToByte(tmpB).ToString());
		}
	}
}
