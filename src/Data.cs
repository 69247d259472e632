/*
 * Serializable data classes. Element places one board piece with a type, state and movable flag.
 * LevelData groups a level's elements with its swipe counts, enabled flag and integer recipe.
 * GameData holds mode, level, puzzle, pack and ad progress.
 */
using System.Collections.Generic;

[System.Serializable]
public class Element 
{
	public float positionX;//set neutron objects to negative values to indicate a direction
	public float positionY;
	public string type;
	public int state;
	public bool movable = true;
}

[System.Serializable]
public class LevelData
{
	public int leastswipes;
	public bool enabled;
	public int minSwipes;
	public List<Element> elements = new List<Element>();
	public List<int> recipe = new List<int>();
}

[System.Serializable]
public class GameData 
{
	public int version = 1;
	public int mode = 1; //cascade is zero, puzzle is 1
	public int currentLevel = 1;
	public int currentPuzzle = 1;
	public int nextAd = 10;
	public bool adsEnabled = true;
	public int cascadePack = 1;
	public int cascadePacksUnlocked = 1;
	public int puzzlePack = 1;
	public int puzzlePacksUnlocked = 1;
}
