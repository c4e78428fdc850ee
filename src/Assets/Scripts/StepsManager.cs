/*
 * Plays footstep sounds that follow the player's movement mode and the surface underneath. Each
 * frame, Update reads pc.playerMoveMode and starts a looping walk coroutine (a step every 0.5 s)
 * or a run coroutine (every 0.25 s), or stops both. The wiR and riR flags record which loop is
 * running. The same frame casts a ray downward to set mat, which each loop iteration reads to pick
 * the grass, wood or cloud sound list. isOn turns the whole thing off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Normal.Realtime;
public class StepsManager : MonoBehaviour
{
    public PlayerController pc;
    public List<AudioSource> grassSteps, woodSteps, cloudSteps;
    /// <summary>
    /// True while the walk loop is running, so Update does not restart it every frame.
    /// </summary>
    public bool wiR;
    /// <summary>
    /// True while the run loop is running; it is cleared whenever the walk loop takes over.
    /// </summary>
    public bool riR;
    private void Start()
    {

    }

    private void Update()
    {
        // When disabled, the running loop is stopped and both flags are cleared, so the correct
        // loop starts again once isOn returns to true.
        if (!isOn)
        {
            StopAllCoroutines();
            wiR = false;
            riR = false;
        }
        else
        {
            if (pc.playerMoveMode == 0)
            {
                StopAllCoroutines();
                wiR = false;
                riR = false;
            }
            else
            {
                if (pc.playerMoveMode == 1)
                {
                    // Starting only on a change of mode matters: restarting every frame would play
                    // a sound each frame and reset the half-second wait.
                    if (!wiR)
                    {
                        StopAllCoroutines();
                        StartCoroutine(WalkSteps());
                        wiR = true;
                        riR = false;
                    }

                }
                if (pc.playerMoveMode == 2)
                {
                    if (!riR)
                    {

                        StopAllCoroutines();
                        StartCoroutine(RunSteps());
                        riR = true;
                        wiR = false;
                    }
                }
            }
        }
        RaycastHit hit;
        // The ray reaches 10 units down. With no hit, or a hit object without a Renderer, mat
        // keeps its last value.
        if (Physics.Raycast(new Ray(transform.position, Vector3.down), out hit, 10f))
        {
            Renderer hitRenderer = hit.transform.gameObject.GetComponent<Renderer>();
            if (hitRenderer == null) return;
            // Every check below runs in turn, so the last match wins. A name containing both
            // "Wood" and "Cloud" gives "cloud". "Bambo" and "Planks" both count as wood.
            if (hitRenderer.material.name.Contains("Grass"))
            {
                mat = "grass";
            }
            if (hitRenderer.material.name.Contains("Wood"))
            {
                mat = "wood";
            }
            if (hitRenderer.material.name.Contains("Bambo"))
            {
                mat = "wood";
            }
            if (hitRenderer.material.name.Contains("Planks"))
            {
                mat = "wood";
            }
            if (hitRenderer.material.name.Contains("Cloud"))
            {
                mat = "cloud";
            }
        }
    }
    /// <summary>
    /// Each pass plays one random clip from the list for the current surface. Random.Range with int
    /// bounds excludes the upper bound, so the index runs from 0 to Count-1, and each list needs at
    /// least one source.
    /// </summary>
    IEnumerator WalkSteps()
    {
        if(mat == "grass")
        {
            grassSteps[Random.Range(0, grassSteps.Count)].Play();
        }
        if(mat == "wood")
        {
            woodSteps[Random.Range(0, woodSteps.Count)].Play();
        }
        if(mat == "cloud")
        {
            cloudSteps[Random.Range(0, cloudSteps.Count)].Play();
        }
        yield return new WaitForSeconds(.5f);
        // The loop continues by starting a fresh coroutine instead of looping in place, and
        // StopAllCoroutines in Update ends that chain.
        StartCoroutine(WalkSteps());
    }
    IEnumerator RunSteps()
    {
        if(mat == "grass")
        {
            grassSteps[Random.Range(0, grassSteps.Count)].Play();
        }
        if(mat == "wood")
        {
            woodSteps[Random.Range(0, woodSteps.Count)].Play();
        }
        if(mat == "cloud")
        {
            cloudSteps[Random.Range(0, cloudSteps.Count)].Play();
        }
        yield return new WaitForSeconds(.25f);
        StartCoroutine(RunSteps());
    }
    /// <summary>
    /// Defaults to grass so steps have a sound before the first raycast finds a surface.
    /// </summary>
    public string mat = "grass";
    public bool isOn = true;
}
