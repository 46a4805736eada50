/*
 * Either resets the shot or ends the level, then sets the Animator flags so the panel fades out.
 */
using UnityEngine;

public class StayLeaveButton : MonoBehaviour
{
    public UserInterface UInterface;
    public bool stay;
    public void ButtonClicked() {
        if (stay)
            GameControl.Instance.ResetShot();
        else
            GameControl.Instance.EndLevel();

        // The search begins at the parent, so the Animator is found on the parent or one of its
        // ancestors.
        transform.parent.GetComponentInParent<Animator>().SetBool("fade_out", true);
        transform.parent.GetComponentInParent<Animator>().SetBool("fade_in", false);
        
    }
}
