/*
 * Draws a curved line of 20 points as a quadratic Bezier curve running along one axis from
 * startCoordinate to endCoordinate. The curve is pulled sideways at its middle by distortion. It
 * is white, fading from transparent at both ends to alpha at the middle. All fields must be set
 * before Start builds the line, as Star does right after instantiating it.
 */
using UnityEngine;

public class SpaceLine : MonoBehaviour
{

    //distortion: distance between the middle of the line and the distort point
    public bool vertical;
    public float startCoordinate;
    public float endCoordinate;
    public float distortion;
    public float alpha;

    private LineRenderer lineRenderer;

    private const int numPositions = 20;

    // Start is called before the first frame update
    void Start()
    {
        lineRenderer = GetComponent<LineRenderer>();
        lineRenderer.sortingLayerName = "Middleground";
        lineRenderer.sortingOrder = 10;

        lineRenderer.positionCount = numPositions;
        lineRenderer.SetPositions(generateLine());
        lineRenderer.colorGradient = GetColorGradient();
    }

    Vector3[] generateLine() {
        Vector3[] positions = new Vector3[numPositions];

        Vector3 start;
        Vector3 mid;
        Vector3 end;
        if (vertical) {
            start = new Vector3(0, startCoordinate, 0);
            // The middle control point sits distortion away from the axis, but the curve itself
            // reaches only half that: at t 0.5 it is 0.25 start + 0.5 mid + 0.25 end.
            mid = new Vector3(distortion, (endCoordinate + startCoordinate) / 2f, 0);
            end = new Vector3(0, endCoordinate, 0);
        } else {
            start = new Vector3(startCoordinate, 0, 0);
            mid = new Vector3((endCoordinate + startCoordinate) / 2f, distortion, 0);
            end = new Vector3(endCoordinate, 0, 0);
        }

        for (int i = 0; i < numPositions; i++) {
            // t runs 0 to 1, so the line ends at endCoordinate.
            float t = (float)i / (numPositions - 1);
            // Nested lerps evaluate the quadratic Bezier curve: i 0 gives start, i 19 gives end,
            // and points between bend toward mid.
            positions[i] = Vector3.Lerp(Vector3.Lerp(start, mid, t), Vector3.Lerp(mid, end, t), t);
        }

        return positions;
    }

    private Gradient GetColorGradient() {
        Gradient grad = new Gradient();
        GradientColorKey[] colors = new GradientColorKey[2];

        colors[0].color = Color.white;
        colors[0].time = 0.0f;

        colors[1].color = Color.white;
        colors[1].time = 1.0f;

        // The alpha peaks at the line's middle and drops to 0 at both ends, so lines fade out
        // instead of ending abruptly.
        GradientAlphaKey[] alphas = new GradientAlphaKey[3];

        alphas[0].alpha = 0f;
        alphas[0].time = 0f;

        alphas[1].alpha = alpha;
        alphas[1].time = 0.5f;

        alphas[2].alpha = 0f;
        alphas[2].time = 1.0f;

        grad.SetKeys(colors, alphas);

        return grad;
    }
}
