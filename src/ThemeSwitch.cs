using UnityEngine;

/// <summary>
/// Switches the screen between its day and night looks.
/// </summary>
public class ThemeSwitch : MonoBehaviour {

	public GameObject dayTheme;
	public GameObject nightTheme;

	public void SwitchThemeDay() {
		nightTheme.SetActive(false);
		dayTheme.SetActive(true);
	}

	public void SwitchThemeNight() {
		dayTheme.SetActive(false);
		nightTheme.SetActive(true);
	}
}
