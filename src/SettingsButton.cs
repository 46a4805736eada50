/*
 * Toggles the settings panel open or closed and swaps the button sprite to match.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsButton : MonoBehaviour
{	
	public GameObject SettingsContainer;
	public Sprite DefaultSprite;
	public Sprite ClickedSprite;

	private bool _settingsOpen = false;

	public void ToggleOptions()
	{
		// Both checks return before toggling, so a missing reference leaves the open flag
		// unchanged.
		if( SettingsContainer == null )
		{
			Debug.LogError("Please assign the SettingsContainer to the Settings Button");
			return;
		}
		if( DefaultSprite == null || ClickedSprite == null )
		{
			Debug.LogError("Please assign the DefaultSprite and ClickedSprite to the Settings Button");
			return;
		}
		
		_settingsOpen = !_settingsOpen;
		SettingsContainer.SetActive(_settingsOpen);
		// The Image component must sit on the same object as this script.
		GetComponent<Image>().sprite = _settingsOpen ? ClickedSprite : DefaultSprite;
	}
}
