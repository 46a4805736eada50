using UnityEngine;
using UnityEngine.UI;

/**
 * Manages the ingame options menu / overlay, and updates it when loading game state and when
 * an option has been changed.
 */
public class OptionsManager : MonoBehaviour
{
    public static OptionsManager Instance;

    public Image MusicBtn;
    public Image SoundBtn;


    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;

        DontDestroyOnLoad(gameObject);
    }

    public void UpdateSettings(GameState gs)
    {
        // With no saved state the toggles keep their current values.
        if (gs == null)
        {
            return;
        }
        
        MusicBtn.GetComponent<MusicToggle>().SetOption(gs.MusicEnabled);
        SoundBtn.GetComponent<SoundToggle>().SetOption(gs.SoundsEnabled);
    }
}
