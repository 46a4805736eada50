/*
 * Asks the GameControl instance to fade out the info panel.
 */
using UnityEngine;

public class InfoPanelCloseButton : MonoBehaviour
{
    public void CloseInfoPanel()
    {
        GameControl.Instance.FadeOutInfoPanel();
    }
}
