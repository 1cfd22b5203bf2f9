/*
 * Each instance is one row of the map list, filled in by MSelectGameController.MapSelect. The
 * first press sets GlobalStaticVariables.mapSelected and stores this row's file name. Later
 * presses on any row change nothing until mapSelected is cleared again.
 */
using UnityEngine;
using UnityEngine.UI;

public class MSelectPrefabController : MonoBehaviour
{
    public string fileName;
    public int mapSlot;
    public Text buttonText;
    public Text mapName;
    public Button buttonSelect;

    public Text textSelect;

    void Awake()
    {
    }

    public void ButtonSelect()
    {
        if (SoundManager.instance != null)
        {
            SoundManager.instance.Play("click");
        }

        if (!GlobalStaticVariables.mapSelected)
        {
            GlobalStaticVariables.mapSelected = true;
            GlobalStaticVariables.selectedNextMapFileName = fileName;
        }
    }
}
