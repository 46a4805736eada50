/*
 * Shows frames per second on a Text component, computed every 10 frames as 10 divided by their
 * summed unscaled time. The lowest and highest lines use the slowest and fastest 10-frame sums,
 * which are reset every 20 windows.
 */
using UnityEngine;
using UnityEngine.UI;

public class FrameCounter : MonoBehaviour
{

    private float lowestDelta = 100000;
    private float currentDelta = 0;
    private float highestDelta = 0;
    private int frameCount = 0;
    private int windowCount = 0;

    private Text text;
    // Use this for initialization
    void Start ()
    {
        text = GetComponent<Text>();
    }
	
    // Update is called once per frame
    void Update ()
    {
        currentDelta += Time.unscaledDeltaTime;
        if (++frameCount == 10)
        {
            frameCount = 0;
            if (highestDelta < currentDelta)
            {
                highestDelta = currentDelta;
            }
            if (lowestDelta > currentDelta)
            {
                lowestDelta = currentDelta;
            }
        
            // E.g. 10 frames taking 0.2 seconds show 50; "lowest" divides by the slowest sum.
            text.text = string.Format("current: {0} \n lowest: {1} \n highest: {2}",10f/currentDelta, 10f/ highestDelta, 10f/ lowestDelta);
            currentDelta = 0;

            if (++windowCount == 20)
            {
                lowestDelta = 10000;
                highestDelta = 0;
                windowCount = 0;
            }
        }


	}
}
