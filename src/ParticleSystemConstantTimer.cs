/*
 * Advances the listed particle systems by unscaled frame time, so they keep running regardless of
 * Time.timeScale.
 */
using UnityEngine;

public class ParticleSystemConstantTimer : MonoBehaviour
{
    public ParticleSystem[] ParticleSystems;

    void Update()
    {
        foreach (ParticleSystem ps in ParticleSystems)
        {
            ps.Simulate(Time.unscaledDeltaTime, true, false);
        }
    }
}
