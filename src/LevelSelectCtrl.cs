/*
 * Shows a page of level buttons starting at value, cycling through 60 levels, marks the won ones
 * and stores a clicked level in "CurLvl".
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LevelSelectCtrl : MonoBehaviour {

	public Sprite[] ButtonSprite;
	public Text[] Textlvl;
	/// <summary>
	/// First level on the page; Right and Left step it by 15, so it is 1, 16, 31 or 46.
	/// </summary>
	private int value=1;

	void Start () 
	{
		UpdateLevel ();
	}
	void UpdateLevel()
	{
		for(int i = 0; i < Textlvl.Length; i++) 
		{
			// Numbers past 60 wrap: value 46 with i 15 gives 61, shown as 1.
			if(value + i <= 60)
			Textlvl [i].text = (value + i).ToString ();
			else
				Textlvl [i].text = (value + i- 60).ToString ();
			// Child 1 of the button is the won mark, shown when GameManager stored 1 under "Level"
			// plus the number.
			if (PlayerPrefs.GetInt ("Level" + Textlvl [i].text) == 1)
				Textlvl [i].transform.parent.transform.GetChild(1).gameObject.SetActive(true);
			else
				Textlvl [i].transform.parent.transform.GetChild(1).gameObject.SetActive(false);	
		}

			for(int i = 0; i < Textlvl.Length; i++) 
			{
				// Each of the four page starts gets its own button sprite.
				if (value == 1)
					Textlvl [i].transform.parent.gameObject.GetComponent<Image> ().sprite = ButtonSprite [0];
				else if (value == 16)
					Textlvl [i].transform.parent.gameObject.GetComponent<Image> ().sprite = ButtonSprite [1];
				else if (value == 31)
					Textlvl [i].transform.parent.gameObject.GetComponent<Image> ().sprite = ButtonSprite [2];
				else if (value == 46)
					Textlvl [i].transform.parent.gameObject.GetComponent<Image> ().sprite = ButtonSprite [3];
			}
	}

	public void SelectLvl()
	{
		int x = int.Parse (EventSystem.current.currentSelectedGameObject.transform.GetChild (0).GetComponent<Text> ().text);
		PlayerPrefs.SetInt ("CurLvl",x);	
	}

	public void Right()
	{
		// From 46, 61 is not below 60, so value wraps to 1; Left turns 1 into 46.
		if (value + 15 < 60)
			value += 15;
		else
			value = value + 15 - 60;
		UpdateLevel ();
	}
	public void Left()
	{
		if (value - 15 > 0)
			value -= 15;
		else
			value = value - 15 + 60;
		UpdateLevel ();
	}


}
