/*
 * Shows a counter in this object's Text, starting at zero in Start; Subtract clamps at zero, so
 * subtracting 5 from 3 shows 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class Tally : MonoBehaviour
{
	private Text text;
	public int type;
	public int qty;
	
	// Use this for initialization
	void Start ()
	{
		text = GetComponent<Text>();
		qty = 0;
		text.text = qty.ToString();
	}
	
	public void Add(int amount)
	{
		qty += amount;
		text.text = qty.ToString();
	}
	
	public void Subtract(int amount)
	{		
		qty -= amount;
		if (qty < 0)
			qty = 0;
		text.text = qty.ToString();
	}
}
