using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ScenesSwitch : MonoBehaviour {

	public void LevelSelect()
	{
		// A win sets timeScale to 0 and it carries over scene loads, so it is reset here. Build
		// index 1 is level select, 2 the game, 0 the main menu.
		Time.timeScale = 1;
		SceneManager.LoadScene (1);
	}

	public void Game()
	{
		Time.timeScale = 1;
		SceneManager.LoadScene (2);
	}

	public void MainMenu()
	{
		Time.timeScale = 1;
		SceneManager.LoadScene (0);
	}

	public void ExitGame()
	{
		Time.timeScale = 1;
		Application.Quit ();
	}

	public void Restart()
	{
		Time.timeScale = 1;
		SceneManager.LoadScene (SceneManager.GetActiveScene().name);
	}

	public void LoadLevel(int l)
	{
		SceneManager.LoadScene (l+1);
	}

	public void NextLevel()
	{
		// After 60 it wraps back to 1, as the level select's pages do, since BuildLevelBoard builds
		// no board past 60.
		PlayerPrefs.SetInt ("CurLvl",PlayerPrefs.GetInt("CurLvl")%60+1);
		Restart ();
	}
}
