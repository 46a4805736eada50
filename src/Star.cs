/*
 * Defines a star or antistar. A player touching its death collider dies, and a shot simulation
 * touching it ends its goal search. Its particle system runs on real time. At Start it spawns
 * SpaceLine children whose bends and fades depend on their distance from the center.
 */
using UnityEngine;
using UnityEngine.UI;

public class Star : MonoBehaviour
{

    private ParticleSystem ps;

    public GameObject spaceLinePrefab;
    public CircleCollider2D DeathTrigger;

    public bool drawSpaceLines = true;

    public bool antistar;

    private const float distortionFactor = 2.5f;

    // Start is called before the first frame update
    void Start()
    {
        ps = GetComponent<ParticleSystem>();

        if (drawSpaceLines) {
            generateSpaceLines();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (ps != null) {
            // Unscaled time keeps particles at normal speed while ShotSimulation raises
            // Time.timeScale to 100.
            ps.Simulate(Time.unscaledDeltaTime, true, false);
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Entering any of the star's triggers counts only if the object also touches DeathTrigger.
        if (!other.IsTouching(DeathTrigger))
        {
            return;
        }

        var player = other.gameObject.GetComponent<PlayerObject>();
        if (player != null)
        {
            player.Die(antistar ? PlayerObject.AntistarDeath : PlayerObject.StarDeath);
            return;
        }

        var sim = other.GetComponent<ShotSimulation>();
        if (sim != null)
        {
            sim.GoalPositionFound();
        }
    }

    void generateSpaceLines() {
        string[] orientations = {"vertical", "horizontal"};
        for (int i = 0; i < 2; i++) {
            int numDivisions = 13;
            for (int j = 1; j <= numDivisions; j++) {
                // For j 1 to 13 this gives -0.867 up to 0.733 in steps of 0.133. No value is
                // within 0.01 of zero, so only normal stars skip any lines: the two nearest the
                // center, at ±0.067.
                float coordinate = 1.6f * j / (numDivisions - 1) - 1;
                if (Mathf.Abs(coordinate) < 0.01 || (!antistar && Mathf.Abs(coordinate) < 0.1)) {
                    continue;
                }

                GameObject lineObject = Instantiate(spaceLinePrefab, transform);
                // Horizontal lines are offset along y and vertical lines along x.
                lineObject.transform.localPosition = orientations[i] == "horizontal" ? new Vector3(0, coordinate, 0) : new Vector3(coordinate, 0, 0);
            
                // 2.5 * (1 - c^4) is about 2.5 near the center and about 1.78 at c 0.733. The sign
                // flip makes lines on both sides bend toward the star, and antistars negate this
                // so they bend away.
                float distortion = -distortionFactor * Mathf.Pow(coordinate, 4f) + distortionFactor;
                if (coordinate > 0) {
                    distortion *= -1;
                }

                SpaceLine spaceLine = lineObject.GetComponent<SpaceLine>();
                spaceLine.vertical = orientations[i] == "vertical";
                spaceLine.startCoordinate = -10;
                spaceLine.endCoordinate = 10;
                spaceLine.distortion = antistar ? -distortion : distortion;
                // Lines fade with distance from the center: c 0.067 gives about 0.92 and c 0.733
                // about 0.08.
                spaceLine.alpha = (0.8f - Mathf.Abs(coordinate)) / 0.8f;
            }
        }
    }

}
