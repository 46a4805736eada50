/*
 * Switches sound on or off through GameControl and swaps the button image between the enabled and
 * disabled sprites.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundToggle : MonoBehaviour
{

    public Image image;
    public Sprite EnabledSprite;
    public Sprite DisabledSprite;
    private bool isEnabled = true;


    public void OnToggle() {
        SetOption(!isEnabled);
    }

    /// <summary>
    /// Sets a given state rather than flipping it, so the button can be put into a known state.
    /// </summary>
    public void SetOption(bool shouldEnable) {
        isEnabled = shouldEnable;
        GameControl.Instance.ToggleSound(shouldEnable);
        image.sprite = isEnabled ? EnabledSprite : DisabledSprite;
    }

}
