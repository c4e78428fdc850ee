/*
 * Hands the player over to the additively loaded Super Gario scene and back. A PlayerS-tagged
 * collider entering this trigger freezes the registered player's controllers and loads the scene
 * once. Update restores control after that scene is unloaded, but only after a one-second timer
 * has passed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Normal.Realtime;
using Normal.Realtime.Examples;

public class cafeLoader : MonoBehaviour
{
    public bool hasStarted = false;

    public bool isAbleToStop = false;

    public GameObject player;
    public GameObject lobby;

    /// <summary>
    /// Called by PlayerController when the local player starts; player must be set before the
    /// trigger fires.
    /// </summary>
    public void SetPlayer(GameObject p)
    {
        player = p;
    }

    void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.tag == "PlayerS")
        {
            if (hasStarted == false)
            {
                player.GetComponent<PlayerController>().enabled = false;
                player.GetComponent<CharacterController>().enabled = false;
                isAbleToStop = false;
                StartCoroutine(isAbleToStopC());
                hasStarted = true;
                SceneManager.LoadScene("Super Gario", LoadSceneMode.Additive);
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (!SceneManager.GetSceneByName("Super Gario").isLoaded)
        {
            if (hasStarted)
            {
                if (isAbleToStop)
                {
                    player.GetComponent<PlayerController>().enabled = true;
                    player.GetComponent<CharacterController>().enabled = true;
                    hasStarted = false;
                }
            }
        }
    }

    IEnumerator isAbleToStopC()
    {
        // LoadScene finishes loading in a later frame, so this gate stops Update from seeing the
        // scene as not loaded and re-enabling control right away.
        yield return new WaitForSeconds(1f);
        isAbleToStop = true;
    }
}
