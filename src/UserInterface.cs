/*
 * Holds a menu container reference and a menu-active flag hidden from the Inspector.
 */
using UnityEngine;

public class UserInterface : MonoBehaviour
{
    public GameObject MenuContainer;

    [HideInInspector]
    public bool MenuActive;
}
