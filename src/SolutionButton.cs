/*
 * On click, asks the scene object named "Level Generator" to toggle its proposed path.
 */
using UnityEngine;

public class SolutionButton : MonoBehaviour
{
    public void ButtonClicked() {
        GameObject.Find("Level Generator").GetComponent<LevelGenerator>().ToggleProposedPath();
    }
}
