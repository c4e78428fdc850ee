using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class VersionChecker : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(VersionCheck());
    }

    // Update is called once per frame
    void Update()
    {

    }
    /// <summary>
    /// After 1.5 s, fetches a version string; any text not exactly equal to the expected value,
    /// even by a trailing newline or space, loads the UpdateEM scene.
    /// </summary>
    IEnumerator VersionCheck()
    {
        yield return new WaitForSeconds(1.5f);
        WWW www = new WWW("https://cdn2.versionhost.example/lmo/version.txt");
        yield return www;
        if (www.text != "1.0.2")
        {
            SceneManager.LoadScene("UpdateEM");
        }
    }
}
