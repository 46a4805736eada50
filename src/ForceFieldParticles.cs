/*
 * Once at start, sizes two burst particle systems to the sprite. It sets a lifetime long enough
 * for particles to cross the scaled sprite height, and derives particle count, radius and spread
 * from the scaled width, then plays both systems.
 */
using UnityEngine;

public class ForceFieldParticles : MonoBehaviour
{
    public ParticleSystem ParticleSystem1;
    public ParticleSystem ParticleSystem2;

    // Use this for initialization
    private void Start()
    {

        var emitterWidth = GetComponent<SpriteRenderer>().size;
        var emitterScale = transform.lossyScale;

        // E.g. height 2, scale 1, start size 0.5 and speed 5 give (2 + 0.5) / 5 = 0.5 seconds.
        var lifetimeWithMassDrag = (emitterWidth.y * emitterScale.y + ParticleSystem1.main.startSizeMultiplier) /
            ParticleSystem1.main.startSpeedMultiplier;

        var particleSystemMain1 = ParticleSystem1.main;
        var particleSystemMain2 = ParticleSystem2.main;
        particleSystemMain1.startLifetimeMultiplier = lifetimeWithMassDrag;
        particleSystemMain2.startLifetimeMultiplier = lifetimeWithMassDrag;

        // opdater antal. 
        var burst1 = ParticleSystem1.emission.GetBurst(0);
        var burst2 = ParticleSystem2.emission.GetBurst(0);

        var particleSystemShape1 = ParticleSystem1.shape;
        var particleSystemShape2 = ParticleSystem2.shape;


        // Spacing comes from the first system's configured spread, e.g. spread 0.25 gives width /
        // 9.
        var particleSpawnX = emitterWidth.x / (2f / (particleSystemShape1.radiusSpread) + 1);
        var particlesPerRow = Mathf.RoundToInt(emitterWidth.x * emitterScale.x / particleSpawnX);

        particleSystemShape1.radiusSpread = 1f / ((particlesPerRow + 1) / 2f - 1);
        particleSystemShape2.radiusSpread = 1f / ((particlesPerRow - 1) / 2f - 1);

        particleSystemShape1.radius = (particlesPerRow - 1) * particleSpawnX / (2 * emitterScale.x);
        particleSystemShape2.radius = (particlesPerRow - 3) * particleSpawnX / (2 * emitterScale.x);

        // E.g. 9 particles per row split into (9 + 1) / 2 = 5 and (9 - 1) / 2 = 4, with minimums
        // of 2 and 1.
        burst1.count = (short) Mathf.Max((particlesPerRow + 1) / 2,2); 
        burst2.count = (short) Mathf.Max((particlesPerRow - 1) / 2,1);

        // Bursts are structs returned by value, so the changed copies must be written back.
        ParticleSystem1.emission.SetBurst(0, burst1);
        ParticleSystem2.emission.SetBurst(0, burst2);


        ParticleSystem1.Play();
        ParticleSystem2.Play();
    }


}
