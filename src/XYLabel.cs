/*
 * Shows a force vector as text. If SetLabel runs before Start has found the label, the text is
 * kept and applied in Start.
 */
using TMPro;
using UnityEngine;

public class XYLabel : MonoBehaviour
{
    private TMP_Text label;

    private string _startingVector;
    // Start is called before the first frame update
    void Start()
    {
        label = GetComponentInChildren<TMP_Text>();
        label.text = _startingVector;
    }

    public void SetLabel(Vector2 forceVector) {
        if (label != null) {
            label.text = forceVector.ToString();
        } else {
            _startingVector = forceVector.ToString();
        }
    }
}
