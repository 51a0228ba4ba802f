using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps one music object across scenes and applies the stored toggles to the buttons and volume.
/// </summary>
public class SoundManager : MonoBehaviour {

	void Start()
	{
		GameObject[] objs = GameObject.FindGameObjectsWithTag("MusicObj");
		// The first MusicObj survives scene loads, and a copy brought in by a later load is
		// destroyed. The tag search keeps no order, so the kept one is told by its scene.
		if(objs.Length == 1)
			DontDestroyOnLoad(GameObject.Find ("MusicObj"));
		else 
			Destroy(objs[1].scene.name == "DontDestroyOnLoad" ? objs[0] : objs[1]);
	}

	/// <summary>
	/// Time 0 means the countdown is on. Any stored value other than 0 becomes 0.
	/// </summary>
	public void ToggleTime()
	{
		if (PlayerPrefs.GetInt ("Time") == 0) {
			PlayerPrefs.SetInt ("Time", 1);
		} 
		else 
		{
			PlayerPrefs.SetInt ("Time", 0);
		}
	}
	public void ToggleSound()
	{
		if (PlayerPrefs.GetInt ("Sound") == 0) {
			PlayerPrefs.SetInt ("Sound", 1);
		} 
		else {
			PlayerPrefs.SetInt ("Sound", 0);
		}
	}
	public void ToggleMusic()
	{
		if (PlayerPrefs.GetInt ("Music") == 0) {
			PlayerPrefs.SetInt ("Music", 1);
		} 
		else {
			PlayerPrefs.SetInt ("Music", 0);
		}
	}

	/// <summary>
	/// Applied every frame, so toggles take effect at once. Music 1 mutes the music, and Time 1
	/// greys the timer button.
	/// </summary>
	void Update ()
	{
		if (PlayerPrefs.GetInt ("Time") == 1) {
			GameObject.Find ("Time").GetComponent<Image>().color = Color.gray;
		} 
		else {
			GameObject.Find ("Time").GetComponent<Image>().color = Color.white;
		}
		if (PlayerPrefs.GetInt ("Music") == 1) {
			GameObject.Find ("Music").GetComponent<Image>().color = Color.gray;
			GameObject.Find ("MusicObj").GetComponent<AudioSource>().volume = 0;
		} 
		else {
			GameObject.Find ("Music").GetComponent<Image>().color = Color.white;
			GameObject.Find ("MusicObj").GetComponent<AudioSource>().volume = 1;
		}
	}
}
