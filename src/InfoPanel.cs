/*
 * Forwards the panel's finished fade-out to the GameControl instance.
 */
using UnityEngine;

public class InfoPanel : MonoBehaviour
{
    public void OnFadeOutDone()
    {
        GameControl.Instance.InfoPanelFadeoutDone();
    }
}
