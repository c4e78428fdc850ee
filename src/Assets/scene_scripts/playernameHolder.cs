/*
 * Carries the chosen username from the start menu to PlayerManager.
 */
using UnityEngine;
using Normal.Realtime;
using TMPro;

public class playernameHolder : MonoBehaviour
{
    public string name;
}
