/*
 * Builds a memory-match card board for the level stored in PlayerPrefs "CurLvl", runs an optional
 * time limit and judges pairs of clicked cards. Start copies the ten inspector board settings into
 * FinalDiff, then BuildLevelBoard picks a settings index and face count and BoardStat fills the
 * "Board" object with shuffled cards. When PlayerPrefs "Time" is 0, Update drains the timer images
 * and shows the lose panel at the limit. click keeps the two open cards in slot1 and slot2, and
 * ReturnSlot hides matched pairs and, once no active "Cart"-tagged object remains, records the
 * win, sets Steam achievements and stops game time.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour {
	public GameObject win, lose;
	public Image TimerTopImg, TimerBotImg;
	public GameObject CardPrefab;
	[Serializable]
	public class Board
	{
		public float SizeX;
		public float SizeY;
		public int Count;
	}
	[Serializable]
	public class Boards
	{
		public Board Board1;
		public Board Board2;
		public Board Board3;
		public Board Board4;
		public Board Board5;
		public Board Board6;
		public Board Board7;
		public Board Board8;
		public Board Board9;
		public Board Board10;
	}
	/// <summary>
	/// Holds Board1..Board10 at indexes 0..9, so the difficulty passed to BoardStat must be 0 to 9.
	/// </summary>
	Board[] FinalDiff = new Board[10];
	/// <summary>
	/// Face image of the first open card, or null when no card is open; slot2 is the same for the
	/// second.
	/// </summary>
	Image slot1;
	Image slot2;
	public Boards AllDiff;

	/// <summary>
	/// Seconds elapsed on the level timer, clamped to AllTime; AllTime is the limit, set only in
	/// timed mode.
	/// </summary>
	float timetimer = 0;
	float AllTime = 0;
	public GameObject Rock;

	void BuildLevelBoard(){
	// Levels 1 to 60 map to a settings index and face count in runs; any other value, such as 0
	// when the key was never set, matches no branch and builds no board.
	int lvl = PlayerPrefs.GetInt ("CurLvl");
		if (lvl == 1) {
			this.BoardStat (0, 3);
		}
		if (lvl == 2) {
			this.BoardStat (0, 3);
		}
		if (lvl == 3) {
			this.BoardStat (0, 6);
		}
		if (lvl == 4) {
			this.BoardStat (0, 6);
		}
		if (lvl == 5) {
			this.BoardStat (0, 6);
		}
		if (lvl == 6) {
			this.BoardStat (1, 7);
		}
		if (lvl == 7) {
			this.BoardStat (1, 7);
		}
		if (lvl == 8) {
			this.BoardStat (1, 7);
		}
		if (lvl == 9) {
			this.BoardStat (1, 7);
		}
		if (lvl == 10) {
			this.BoardStat (1, 7);
		}
		if (lvl == 11) {
			this.BoardStat (2, 12);
		}
		if (lvl == 12) {
			this.BoardStat (2, 12);
		}
		if (lvl == 13) {
			this.BoardStat (2, 12);
		}
		if (lvl == 14) {
			this.BoardStat (2, 12);
		}
		if (lvl == 15) {
			this.BoardStat (2, 12);
		}
		if (lvl == 16) {
			this.BoardStat (3, 15);
		}
		if (lvl == 17) {
			this.BoardStat (3, 15);
		}
		if (lvl == 18) {
			this.BoardStat (3, 15);
		}
		if (lvl == 19) {
			this.BoardStat (3, 15);
		}
		if (lvl == 20) {
			this.BoardStat (3, 15);
		}
		if (lvl == 21) {
			this.BoardStat (4, 20);
		}
		if (lvl == 22) {
			this.BoardStat (4, 20);
		}
		if (lvl == 23) {
			this.BoardStat (4, 20);
		}
		if (lvl == 24) {
			this.BoardStat (4, 20);
		}
		if (lvl == 25) {
			this.BoardStat (4, 20);
		}
		if (lvl == 26) {
			this.BoardStat (5, 24);
		}
		if (lvl == 27) {
			this.BoardStat (5, 24);
		}
		if (lvl == 28) {
			this.BoardStat (5, 24);
		}
		if (lvl == 29) {
			this.BoardStat (5, 24);
		}
		if (lvl == 30) {
			this.BoardStat (5, 24);
		}
		if (lvl == 31) {
			this.BoardStat (6, 26);
		}
		if (lvl == 32) {
			this.BoardStat (6, 26);
		}
		if (lvl == 33) {
			this.BoardStat (6, 26);
		}
		if (lvl == 34) {
			this.BoardStat (6, 26);
		}
		if (lvl == 35) {
			this.BoardStat (6, 26);
		}
		if (lvl == 36) {
			this.BoardStat (6, 26);
		}
		if (lvl == 37) {
			this.BoardStat (6, 26);
		}
		if (lvl == 38) {
			this.BoardStat (6, 26);
		}
		if (lvl == 39) {
			this.BoardStat (7, 30);
		}if (lvl == 40) {
			this.BoardStat (7, 30);
		}
		if (lvl == 41) {
			this.BoardStat (7, 45);
		}
		if (lvl == 42) {
			this.BoardStat (7, 45);
		}
		if (lvl == 43) {
			this.BoardStat (7, 45);
		}
		if (lvl == 44) {
			this.BoardStat (7, 45);
		}
		if (lvl == 45) {
			this.BoardStat (7, 45);
		}
		if (lvl == 46) {
			this.BoardStat (7, 45);
		}
		if (lvl == 47) {
			this.BoardStat (7, 45);
		}
		if (lvl == 48) {
			this.BoardStat (8, 36);
		}
		if (lvl == 49) {
			this.BoardStat (8, 48);
		}
		if (lvl == 50) {
			this.BoardStat (8, 48);
		}
		if (lvl == 51) {
			this.BoardStat (8, 72);
		}
		if (lvl == 52) {
			this.BoardStat (8, 72);
		}
		if (lvl == 53) {
			this.BoardStat (8, 72);
		}
		if (lvl == 54) {
			this.BoardStat (9, 55);
		}
		if (lvl == 55) {
			this.BoardStat (9, 55);
		}
		if (lvl == 56) {
			this.BoardStat (9, 110);
		}
		if (lvl == 57) {
			this.BoardStat (9, 110);
		}
		if (lvl == 58) {
			this.BoardStat (9, 110);
		}
		if (lvl == 59) {
			this.BoardStat (9, 110);
		}
		if (lvl == 60) {
			this.BoardStat (9, 110);
		}
	}

	void Start () 
	{
		// These must be filled before BuildLevelBoard, since BoardStat reads FinalDiff.
		FinalDiff [0] = AllDiff.Board1;
		FinalDiff [1] = AllDiff.Board2;
		FinalDiff [2] = AllDiff.Board3;
		FinalDiff [3] = AllDiff.Board4;
		FinalDiff [4] = AllDiff.Board5;
		FinalDiff [5] = AllDiff.Board6;
		FinalDiff [6] = AllDiff.Board7;
		FinalDiff [7] = AllDiff.Board8;
		FinalDiff [8] = AllDiff.Board9;
		FinalDiff [9] = AllDiff.Board10;
		this.BuildLevelBoard ();
		if (PlayerPrefs.GetInt ("Time") == 0)
		{
		// Four seconds per card, not counting the Board's first child; 12 cards give 48 seconds.
		AllTime = (GameObject.Find("Board").transform.childCount-1)*4;
			Rock.SetActive (true);
		} 
		else
		{
			Rock.SetActive (false);
		}
	}

	void Update () 
	{
		if(PlayerPrefs.GetInt ("Time")==0){//таймер
			if(timetimer < AllTime)
			{
				timetimer += Time.deltaTime;
				// The top image falls from full to 0.43 as time runs out while the bottom one
				// fills; halfway they stand at 0.715 and 0.5.
				TimerTopImg.fillAmount = 1 - ((timetimer / AllTime) * 0.57f);
				TimerBotImg.fillAmount = timetimer/AllTime;
			}
			else
			{
				// Clamping makes the equality check below exact once the limit is passed.
				timetimer = AllTime;
			}
			if(timetimer == AllTime)
			{
				// timetimer stays at AllTime, so this branch repeats on every later frame.
				lose.SetActive (true); 
				if (SteamManager.Initialized) {
					Steamworks.SteamUserStats.SetAchievement ("ACHIVEMENT_TIME_OUT");
					Steamworks.SteamUserStats.StoreStats ();
				}
			}
		}
	}
	/// <summary>
	/// faces is the number of distinct faces. Each face 001..faces appears Count/faces times and
	/// the remainder is dropped. For example, Count 20 with 6 faces gives three of each, 18 cards.
	/// </summary>
	public void BoardStat(int difficulty,int faces){
		GameObject Board = GameObject.Find ("Board");
		// Made active so its copies start active; it is deactivated again after the cards are
		// built.
		CardPrefab.SetActive (true);
		Board.GetComponent<GridLayoutGroup> ().enabled = true;
		// Child 0 is kept; Destroy takes effect after the current frame, so indexes stay valid
		// during the loop.
		if(Board.transform.childCount>1){
			for (int i = 1; i < Board.transform.childCount; i++) {
				Destroy (Board.transform.GetChild (i).gameObject);
			}
		}
		int crds = 0;
		Debug.Log (Board);
		Board.GetComponent<GridLayoutGroup> ().cellSize = new Vector2 (FinalDiff[difficulty].SizeX, FinalDiff[difficulty].SizeY);
		// Each pass adds one card of every face, Count/faces passes in all.
		for (int i = 0; i < FinalDiff[difficulty].Count/faces; i++) {
			int uniquecard = 0;
			for (int e = 0; e < faces; e++) {
				GameObject n = Instantiate (CardPrefab)as GameObject;
				n.transform.SetParent(Board.transform);
				n.transform.localScale = Vector3.one;
				n.name = "Card " + (++crds);
				// uniquecard restarts each pass, so face 1 loads "Cards/001" and face 12 loads
				// "Cards/012".
				n.transform.GetChild (0).gameObject.GetComponent<Image> ().sprite = Resources.Load<Sprite>("Cards/" + ((++uniquecard).ToString("000")) );
			}
		}
		Shafle ();
		CardPrefab.SetActive (false);
		// The grid places the cards first; turning it off after 0.1 s keeps their positions fixed
		// when matched cards are later deactivated.
		StartCoroutine(OffGrid(Board));
	}
	IEnumerator OffGrid(GameObject board){
		yield return new WaitForSeconds (0.1f);
		board.GetComponent<GridLayoutGroup> ().enabled = false;
	}

	public void Shafle ()
	{
		int j = GameObject.Find ("Board").transform.childCount;
		for (int i = 0; i < 200; i++) {
			// Integer Range excludes the upper bound, so indexes run 0..j-1 and the Board's first
			// child can move too.
			int j1 = UnityEngine.Random.Range (0, j);
			int j2 = UnityEngine.Random.Range (0, j);
			if (j2 == j1) {
				while(j2 == j1)
					j2 = UnityEngine.Random.Range (0, j);
			}
			// Each of the 200 passes moves one child to another sibling index.
			GameObject.Find ("Board").transform.GetChild (j1).transform.SetSiblingIndex (j2);
		}
	}

	public void click()
	{
		// The card button that raised this click.
		GameObject btn = EventSystem.current.currentSelectedGameObject;
		// A card whose face (child 0) is already showing is ignored.
		if(!btn.transform.GetChild(0).gameObject.activeSelf)
		{
			if(slot1 == null)
			{
				btn.transform.GetChild(0).gameObject.SetActive(true);
				slot1 = btn.transform.GetChild(0).GetComponent<Image>();
			}
			else if(slot2 == null)
			{
				btn.transform.GetChild(0).gameObject.SetActive(true);
				slot2 = btn.transform.GetChild(0).GetComponent<Image>();

				// The same face loads the same sprite asset, so reference equality marks a pair.
				if(slot1.sprite == slot2.sprite)
				{
					StartCoroutine(ReturnSlot(slot1, slot2,true));
				}
				else
				{
					// A mismatched pair stays face up until the next click turns it back.
					StartCoroutine(ReturnSlot(slot1, slot2,false));
				}
			}
			else
			{
				// Matched cards were already hidden by ReturnSlot, so only a mismatched pair is
				// turned face down; the slots are cleared and the recursive call treats this click
				// as a new first pick.
				if(slot1.sprite != slot2.sprite)
				{
					slot1.gameObject.SetActive(false);
					slot2.gameObject.SetActive(false);
				}
				slot1 = null;
				slot2 = null;
				click();
			}
		}
	}

	IEnumerator ReturnSlot(Image sl1, Image sl2, bool res)
	{
			// Waits in scaled time, so it stalls while timeScale is 0.
			yield return new WaitForSeconds(1);
		if(res)
		{
		sl1.transform.parent.gameObject.SetActive(false);
		sl2.transform.parent.gameObject.SetActive(false);
		}
		// Hidden cards are inactive and not found, so an empty result means every pair is matched.
		GameObject[] AllCart = GameObject.FindGameObjectsWithTag("Cart");
		if(AllCart.Length == 0)
		{
			win.SetActive(true);
			// Marks the level as won; LevelSelectCtrl reads this key to show the won mark.
			PlayerPrefs.SetInt("Level"+PlayerPrefs.GetInt("CurLvl"), 1);
			// Highest level won so far, read by nextCtrl to enable the Next button.
			PlayerPrefs.SetInt("Maxlvl", Math.Max(PlayerPrefs.GetInt("Maxlvl"), PlayerPrefs.GetInt("CurLvl")));
			if (PlayerPrefs.GetInt ("Time") == 0 && SteamManager.Initialized)
			{
				Steamworks.SteamUserStats.SetAchievement("ACHIVEMENT_WITH_TIMER");
				Steamworks.SteamUserStats.StoreStats();
			}
			
			if (PlayerPrefs.GetInt ("CurLvl") == 60 && SteamManager.Initialized)
			{
				Steamworks.SteamUserStats.SetAchievement("ACHIVEMENT_LEVEL_ALL");
				Steamworks.SteamUserStats.StoreStats();
			}
			if (SteamManager.Initialized)
			{
				Steamworks.SteamUserStats.SetAchievement("ACHIVEMENT_LEVEL_"+PlayerPrefs.GetInt("CurLvl"));
				Steamworks.SteamUserStats.StoreStats();
			}
			// Zero timeScale makes deltaTime 0, which freezes the timer in Update.
			Time.timeScale = 0;
		}
	}

}
