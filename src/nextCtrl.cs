/*
 * Each frame enables and whitens the Next button while "CurLvl" is at most "Maxlvl", the highest
 * level won; otherwise it grays and disables it.
 */
using UnityEngine;
using UnityEngine.UI;

public class nextCtrl : MonoBehaviour {
	// Используется для инициализации
	void Start () {

	}
	
	// Update вызывается каждый кадр
	void Update () {

			if(PlayerPrefs.GetInt("CurLvl")<=PlayerPrefs.GetInt("Maxlvl"))
			{
				gameObject.GetComponent<Image> ().color = Color.white;
				gameObject.GetComponent<Button> ().enabled = true;
			} 
			else
			{
				gameObject.GetComponent<Image> ().color = Color.gray;
				gameObject.GetComponent<Button> ().enabled = false;
			}

	}
}
