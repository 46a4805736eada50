/*
 * Forwards a button press to GameControl to load a random level.
 */
using UnityEngine;

public class RandomLevelButton : MonoBehaviour
{		
	public void CreateRandomLevel()
	{
		GameControl.Instance.LoadRandomLevelScene();
	}
}
