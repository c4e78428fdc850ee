/*
 * Exposes a RealtimeView field to assign in the Inspector and has no behaviour of its own.
 */
using UnityEngine;
using Normal.Realtime;

public class StubsScript : MonoBehaviour
{
    public RealtimeView realtimeviw;
}
