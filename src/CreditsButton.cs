/*
 * Rolls the credits on click unless a screen transition is running.
 */
using JetBrains.Annotations;
using UnityEngine;

public class CreditsButton : MonoBehaviour
{
    [UsedImplicitly]
    public void ButtonClicked ()
    {
        if (ScreenTransition.Instance.Transitioning)
            return;

        GameControl.Instance.RollCredits();
    }
}
