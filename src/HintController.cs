/*
 * Shows ResetHint once HintTime seconds have passed since a shot started, checking every frame.
 */
using UnityEngine;

public class HintController : MonoBehaviour
{
    public GameObject ResetHint;
    public float HintTime;

    private bool _shotStarted = false;

    private float _startTime;
    
    // Update is called once per frame
    void Update()
    {
        if (ResetHint != null && _shotStarted)
        {
            if (Time.time - _startTime > HintTime)
            {
                ResetHint.SetActive(true);
            }
        }
    }

    public void SetShotStarted(bool started)
    {
        _shotStarted = started;
        // The timer restarts on every call, including when the shot ends.
        _startTime = Time.time;
        if (!started && ResetHint != null)
        {
            ResetHint.SetActive(false);
        }
    }
}
