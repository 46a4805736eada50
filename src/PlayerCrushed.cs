/*
 * On start, pushes and spins each direct child's Rigidbody2D with a small random impulse,
 * scattering the pieces.
 */
using UnityEngine;

public class PlayerCrushed : MonoBehaviour
{
    void Start()
    {
        foreach (Transform t in transform)
        {
            t.GetComponent<Rigidbody2D>().AddForce(Random.insideUnitCircle * 0.5f, ForceMode2D.Impulse);
            t.GetComponent<Rigidbody2D>().AddTorque(Random.Range(0f, 2f), ForceMode2D.Impulse);
        }
    }
}
