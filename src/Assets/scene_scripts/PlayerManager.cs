/*
 * Spawns this client's networked player once the Realtime component on this object connects to a
 * room. It labels the player with the name stored in the playernameHolder on the object tagged
 * RealtimeComponent, then removes the start-menu audio and camera.
 */
using UnityEngine;
using Normal.Realtime;
using TMPro;

public class PlayerManager : MonoBehaviour
{
    private Realtime _realtime;
    public AudioSource Scherlock;
    public GameObject startMenuCamera;

    private void Awake()
    {
        _realtime = GetComponent<Realtime>();
        _realtime.didConnectToRoom += DidConnectToRoom;
    }

    public void Start()
    {
        // Keeps this object and its connection handler across scene loads.
        DontDestroyOnLoad(gameObject);
    }

    private void DidConnectToRoom(Realtime realtime)
    {
        GameObject playerObject = Realtime.Instantiate("Player Object", true, true, true, realtime);
        playerObject.GetComponentInChildren<TextMeshPro>().text = GameObject.FindGameObjectWithTag("RealtimeComponent").GetComponent<playernameHolder>().name;
        playerObject.GetComponent<PT_Script>().SetPlayername(GameObject.FindGameObjectWithTag("RealtimeComponent").GetComponent<playernameHolder>().name);
        Destroy(Scherlock);
        startMenuCamera.SetActive(false);
    }
}
