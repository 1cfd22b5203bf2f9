// Player, Paint, Please wait, Quit and ads (jobs 12-17) through the host's scenes and commands.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Exercises single screens through the host's commands, then reads back saved prefs, named UI
/// objects, files in the test's data folder and the driver's reports. Player and Paint cover
/// nickname and colour editing, PleaseWait and Quit cover timed scene changes and quitting, and two
/// tests cover the share and interstitial hooks.
/// </summary>
public class ScreenTests : GameTest
{
	[Fact]
	public void Nickname_RefusesBarAndHash_SavedTrimmed()
	{
		// Typing " A|n#n " must drop bars and hashes and trim spaces, leaving Ann; typing nothing
		// afterwards must keep Ann.
		Run("scene Player", "type inputFieldNickName  A|n#n ");
		Assert.Equal("Ann", PlayerPrefs.GetString("nickname"));
		InputField field = Obj("inputFieldNickName").GetComponent<InputField>();
		Assert.Equal("Ann", field.text);
		Run("type inputFieldNickName");
		Assert.Equal("Ann", field.text);
	}

	[Fact]
	public void ColourButtons_ClampAt0And255_SavedAsRgb()
	{
		PlayerPrefs.SetString("vehicle", "car");
		PlayerPrefs.SetString("CarPainted", "true");
		PlayerPrefs.SetString("CarColorFront", "10,250,0");
		// Holding down for 1.5 seconds from R 10 and up from G 250 runs past both ends, which must
		// stop at 0 and 255; the front colour is saved as "R,G,B".
		Run("scene Paint", "click ButtonRGBdown rdown", "wait 1.5", "click ButtonRGBup",
			"click ButtonRGBdown gup", "wait 1.5", "click ButtonRGBup");
		Assert.Equal("0,255,0", PlayerPrefs.GetString("CarColorFront"));
		Assert.Equal("R (0)", Obj("rText").GetComponent<Text>().text);
		Assert.Equal("G (255)", Obj("gText").GetComponent<Text>().text);
	}

	[Fact]
	public void Share_WritesPng_StartsShareChooser()
	{
		Run("scene Paint", "click ButtonCamera");
		Assert.False(Obj("Quad_Texture").activeSelf);
		Run("click ButtonShare", "wait 0.1");
		byte[] png = File.ReadAllBytes(Path.Combine(Driver.dataPath, "Screenshot.png"));
		// These eight bytes are the standard PNG file signature.
		Assert.Equal(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, png.Take(8));
		string intent = Reports.Single(r => r.StartsWith("intent: chooser"));
		Assert.Contains("action=android.intent.action.SEND type=image/png", intent);
		Assert.Contains("android.intent.extra.STREAM=file://" + Path.Combine(Driver.dataPath, "Screenshot.png"), intent);
		Assert.Contains("android.intent.extra.SUBJECT=", intent);
	}

	[Fact]
	public void PleaseWait_LoadsSceneAfterTenthOfSecond_ClearsIt()
	{
		// At 0.05 seconds PleaseWait is still showing; by 0.15 Player has loaded and loadScene is
		// emptied.
		Run("scene PleaseWait Player", "wait 0.05");
		Assert.Equal("PleaseWait", Driver.sceneName);
		Run("wait 0.1");
		Assert.Equal("Player", Driver.sceneName);
		Assert.Equal(string.Empty, GlobalStaticVariables.loadScene);
	}

	[Fact]
	public void QuitScreen_QuitsAtPoint9Seconds()
	{
		// At 0.8 seconds the logo is at full scale and no quit yet; by 1.0 the quit has been
		// requested.
		Run("scene Quit", "wait 0.8");
		Assert.False(Driver.quitRequested);
		Assert.Equal(1f, Obj("Logo").transform.localScale.x, 2);
		Run("wait 0.2");
		Assert.True(Driver.quitRequested);
	}

	[Fact]
	public void Interstitial_ShownWhenDue_InsteadOfPaint()
	{
		Run("scene Player");
		// An interval of 0 makes an interstitial due at once, so clicking Paint must show it and
		// stay on Player.
		AdManager.Instance.interstitialInterval = 0f;
		Run("click ButtonPaint", "wait 2.1");
		Assert.Contains("ad: interstitial shown", Reports);
		Assert.Equal("Player", Driver.sceneName);
	}

	[Fact]
	public void SwatchDrag_PaintsChosenSide()
	{
		PlayerPrefs.SetString("vehicle", "car");
		Run("scene Paint", "click ActiveToggle Side2", "mouse down 600 300", "mouse hold 700 400", "mouse up 700 400");
		// The texture pixel read back after dragging on Side2 must match both the saved middle
		// colour and the car body's first material.
		Color32 c = ((Texture2D)Obj("Quad_Texture").GetComponent<Renderer>().sharedMaterial.mainTexture).GetPixel(188, 168);
		Assert.Equal(c.r + "," + c.g + "," + c.b, PlayerPrefs.GetString("CarColorMiddle"));
		Assert.Equal((Color)c, Obj("CarBody").GetComponent<Renderer>().materials[0].color);
	}
}
