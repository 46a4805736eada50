/*
 * Moves any object entering this trigger to the connected teleporter, first telling a
 * ShotSimulation so its path records the jump.
 */
using UnityEngine;

public class Teleporter : MonoBehaviour
{
    public Teleporter ConnectedTeleporter;
    public SpriteRenderer BackgroundRenderer;

    [HideInInspector]
    public bool IgnoreTrigger;

    private void OnTriggerEnter2D(Collider2D other) {
        if (IgnoreTrigger)
            return;

        var sim = other.GetComponent<ShotSimulation>();
        if (sim != null)
        {
            sim.OnTeleporterHit();
        }
        
        // Set on the destination before moving the object, so arriving inside that trigger does
        // not send it straight back. The destination's OnTriggerExit2D clears the flag once the
        // object leaves.
        ConnectedTeleporter.IgnoreTrigger = true;
        other.transform.position = ConnectedTeleporter.transform.position;
    }

    private void OnTriggerExit2D(Collider2D other) {
        IgnoreTrigger = false;
    }

    public void SetBackgroundColor(Color c) {
        BackgroundRenderer.color = c;
    }

}
