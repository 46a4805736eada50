/*
 * Flips a music flag on each toggle, passes it to GameControl and swaps the checkbox sprite;
 * SetOption lets saved state set it directly.
 */
using UnityEngine;
using UnityEngine.UI;

/**
 * Toggles music off / on and shows a checkbox icon
 */
public class MusicToggle : MonoBehaviour
{
    public Image image;

    public Sprite EnabledSprite;
    public Sprite DisabledSprite;

    private bool isEnabled = true;

    public void OnToggle()
    {
        SetOption(!isEnabled);
    }

    public void SetOption(bool shouldEnable)
    {
        isEnabled = shouldEnable;
        GameControl.Instance.ToggleMusic(shouldEnable);
        image.sprite = isEnabled ? EnabledSprite : DisabledSprite;
    }
}
