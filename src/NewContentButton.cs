/*
 * Holds one public UnlockNewContent method whose body is empty.
 */
using TMPro;
using UnityEngine;

public class NewContentButton : MonoBehaviour
{
    public void UnlockNewContent()
    {
    }
}
