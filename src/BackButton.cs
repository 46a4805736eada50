/*
 * Forwards a back press to the game controller, ignoring it during screen transitions.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackButton : MonoBehaviour {
    public void ButtonClicked()
    {
        if (ScreenTransition.Instance.Transitioning)
            return;

        GameControl.Instance.HandleBackButtonPressed();
    }
}
