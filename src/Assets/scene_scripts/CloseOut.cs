using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CloseOut : MonoBehaviour
{

    IEnumerator CloseOutC()
    {
        yield return new WaitForSeconds(7f);
        Application.Quit();
    }
}
