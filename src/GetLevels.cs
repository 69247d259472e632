/*
 * Fills one pack's level buttons from the level JSON files in persistent storage. GetData() picks
 * the saved pack for the current mode. GetData(pack) stores that pack in GameController's statics
 * and saves game data. It then gives each button, in order, a level number, swipe records and an
 * enabled flag, and calls SetData. Start must run first, since it caches the controller and the
 * pack size.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

// Simple level selection script, gets the size of the level directory and 
// sends the data to the different pack select elements

public class GetLevels : MonoBehaviour {

    private int packSize;
    public GameObject levelPreset;
    GameController gc;
    public GameObject[] go;

    private void Start () {
        gc = GameController.instance;
        packSize = GameController.packSize;
    }

    public void GetData () {

        // Modes other than 0 or 1 leave the buttons unchanged.
        switch (GameController.Mode) {
            case 0:
                GetData (GameController.cascadePack);
                break;
            case 1:
                GetData (GameController.puzzlePack);
                break;
        }
    }

    public void GetData (int pack) {
        string prefix = string.Empty;

        switch (GameController.Mode) {
            case 0:
                prefix = string.Empty;
                GameController.cascadePack = pack;
                break;
            case 1:
                GameController.puzzlePack = pack;
                prefix = "P";
                break;
        }

        // With packSize 32, pack 2 covers levels 33 to 64.
        int counter = 1 + packSize * (pack - 1);
        int lastElement = packSize * (pack);
        gc.SaveGameData ();
        int index = 0;
        // Stops at the first missing file or after the pack's last level, so later buttons are not
        // updated here.
        while (File.Exists (Application.persistentDataPath + "/" + prefix + (counter).ToString () + ".json") && counter <= lastElement) {
            go [index].GetComponent<Click> ().level = counter;
            string path = Application.persistentDataPath + "/" + prefix + (counter).ToString () + ".json";
            string json = System.IO.File.ReadAllText (path);
            LevelData levelData = new LevelData ();
            JsonUtility.FromJsonOverwrite (json, levelData);
            Click click = go [index].GetComponent<Click> ();
            click.leastSwipes = levelData.leastswipes;
            click.minSwipes = levelData.minSwipes;
            if (levelData.enabled == true) {
                click.isEnabled = true;
            } else {
                click.isEnabled = false;
            }
            go [index].GetComponent<Click> ().SetData ();
            counter++;
            index++;
        }
    }
}
