/*
 * Quits the application seven seconds after Start by running a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CloseOut : MonoBehaviour
{
    void Start()
    {
        StartCoroutine(CloseOutC());
    }

    IEnumerator CloseOutC()
    {
        yield return new WaitForSeconds(7f);
        Application.Quit();
    }
}
