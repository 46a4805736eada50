/*
 * Runs the fade-out and fade-in screen transition as a single object kept across scene loads.
 * FadeOut and FadeIn pick animator states, TransitionEnded marks the end of either, and the
 * Transitioning flag stays true from fade-out until fade-in ends.
 */
using UnityEngine;

public class ScreenTransition : MonoBehaviour
{
	public static ScreenTransition Instance;

	/// <summary>
	/// Called when each fade ends, whether out or in; ClearListener restores the empty default.
	/// </summary>
	public TransitionEndListener OnTransitionEnd = DefaultListener;

	private static TransitionEndListener _fadeOutListener;
	private static TransitionEndListener _fadeInListener;

	private bool fadingIn = false;
	private int transitionCount = 0; // counts the finished screen transition animations

	public bool Transitioning = false;

	public delegate void TransitionEndListener();
	void Awake()
	{
		//If another version of this object exists, destroy it
		if( Instance != null && Instance != this )
		{
			// Only the first instance is kept; later copies from reloaded scenes destroy
			// themselves.
			Destroy(this.gameObject);
			return;
		}
	
		//Persist this object
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}
	
	public void TransitionEnded()
	{
		transitionCount++;
		// Only the end of a fade-in finishes the transition, resetting the animator state to 0 and
		// reopening input.
		if( fadingIn )
		{
			Transitioning = false;
			GetComponent<Animator>().SetInteger("Animation State", 0);
		}
		
		OnTransitionEnd.Invoke();
	}

	public void FadeOut()
	{
		GetComponent<Animator>().SetInteger("Animation State", 1);
		fadingIn = false;
		Transitioning = true;
	}
	
	public void FadeIn()
	{
		GetComponent<Animator>().SetInteger("Animation State", 2);
		fadingIn = true;
	}
	
	public void ClearListener()
	{
		OnTransitionEnd = DefaultListener;
	}
	
	private static void DefaultListener() {}
}
