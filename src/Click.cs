/*
 * Drives one level-select button. It shows the level number and sets interactability from
 * isEnabled. In mode 0 it lights up to three stars, based on how close leastSwipes is to
 * minSwipes. A click on an enabled button raises Out, has GameController remove the current level,
 * raises GetLevel with this level number, and plays the attached AudioSource. SetData is public so
 * the display can be refreshed after the fields change.
 */
using UnityEngine;
using UnityEngine.UI;

public class Click : MonoBehaviour
{
	GameController gc;
	public int level;
	public int leastSwipes;
	public int minSwipes;
	public Text levelText;
	public Image star1;
	public Image star2;
	public Image star3;
	public Color starOffColor;
	public Color starOnColor;
	public delegate void ClickEventHandler(int level);
	public static event ClickEventHandler GetLevel;
	public delegate void Transition();
	public static event Transition Out;
	public bool isEnabled;
	private Button button;

	public void Start()
	{
		gc = GameController.instance;
		button = GetComponent<Button>();
		button.onClick.AddListener(TaskOnClick);
		
		star1.GetComponent<Image>().color = starOffColor;
		star2.GetComponent<Image>().color = starOffColor;
		star3.GetComponent<Image>().color = starOffColor;

		SetData ();
	}
	
	public void SetData()
	{
		levelText.text = level.ToString();
		button = GetComponent<Button>();
		if (isEnabled) {
			button.interactable = true;
		} else {
			button.interactable = false;
		}

		gc = GameController.instance;
		switch (GameController.Mode) {
		case 0:
				levelText.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 22);
				star1.enabled = true;
				star2.enabled = true;
				star3.enabled = true;
				break;
		case 1:
				levelText.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
				star1.enabled = false;
				star2.enabled = false;
				star3.enabled = false;
				// Mode 1 hides the stars and returns before the star colouring below.
				return;
		}

		// Zero leastSwipes leaves every star off; otherwise leastSwipes 7 with minSwipes 6 gives a
		// difference of 1, lighting star1 and star2.
		if (leastSwipes == 0 )
		{
			star1.GetComponent<Image>().color = starOffColor;
			star2.GetComponent<Image>().color = starOffColor;
			star3.GetComponent<Image>().color = starOffColor;
				
		}else{
			
			if (leastSwipes - minSwipes <= 2)
				star1.GetComponent<Image>().color = starOnColor;
			if (leastSwipes - minSwipes <= 1)
				star2.GetComponent<Image>().color = starOnColor;
			if (leastSwipes - minSwipes <= 0)
				star3.GetComponent<Image>().color = starOnColor;
		}
	}
	
	void TaskOnClick()
	{
		if (isEnabled) {
			Out();
			gc.RemoveLevel();
			GetLevel(level);
			GetComponent<AudioSource>().Play();
		}
	}
}
