using UnityEngine;

/// <summary>
/// Resets rotation every frame so the object stays level even when its parent spins.
/// </summary>
public class KeepUpright : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        transform.rotation = Quaternion.identity;
    }
}
