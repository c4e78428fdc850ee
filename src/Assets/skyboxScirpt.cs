/*
 * Switches the scene skybox according to the player's position once the Realtime client has joined
 * a room. Start subscribes to didConnectToRoom on the object tagged RealtimeComponent, and the
 * handler sets ready. From then on, Update sets skybox1 every frame while the Player-tagged object
 * is past z = -500, and skybox2 otherwise.
 */
using UnityEngine;
using Normal.Realtime;

public class skyboxScirpt : MonoBehaviour
{
    public Material skybox1, skybox2;
    public bool ready;
    void Start()
    {
        GameObject.FindGameObjectWithTag("RealtimeComponent").GetComponent<Realtime>().didConnectToRoom += DidConnectToRoom;
    }
    void Update()
    {
        // Until the connection happens, the Player lookup is skipped entirely.
        if(ready == false)
        {
            return;
        }
        if(GameObject.FindGameObjectWithTag("Player").transform.position.z < -500)
        {
            RenderSettings.skybox = skybox1;
        }
        else
        {
            RenderSettings.skybox = skybox2;
        }
        
    }
    void DidConnectToRoom(Realtime realtime)
    {
        ready = true;
    }
}
