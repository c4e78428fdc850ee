/*
 * Validates the username typed in the start menu. An accepted name is stored in playernameHolder,
 * Realtime connects to the Lobby room and the menu is hidden; a rejected name shows an error text
 * for three seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using Normal.Realtime;

public class StartmenuScript : MonoBehaviour
{
    public GameObject canavasMenu;
    public TMPro.TMP_Text textInput;
    public GameObject invalidText;
    public playernameHolder ph;
    public Realtime rt;

    public void startGame()
    {
        // Rejects a name that is exactly empty or a single space, or that contains &, a double
        // quote or %. For example, "a b" passes while "ab%" fails.
        if (textInput.text != "")
        {
            if (textInput.text != " ")
            {
                if(!textInput.text.Contains("&"))
                {
                    if(!textInput.text.Contains('\"'))
                    {
                        if (!textInput.text.Contains('%'))
                        {
                            Debug.Log("Username is valid");
                            ph.name = textInput.text;
                            rt.Connect("Lobby");
                            canavasMenu.SetActive(false);
                        } else
                        {
                            invalidUsername();
                        }
                    } else
                    {
                        invalidUsername();
                    }     
                } else
                {
                    invalidUsername();
                }
            } else
            {
                invalidUsername();
            }
        } else
        {
            invalidUsername();
        }
    }

    public void invalidUsername()
    {
        invalidText.SetActive(true);
        // Each call starts its own timer, so when calls overlap the text is hidden three seconds
        // after the earliest one.
        StartCoroutine(InvalidUsernameTimeout());
    }

    IEnumerator InvalidUsernameTimeout()
    {
        yield return new WaitForSeconds(3f);
        invalidText.SetActive(false);
    }

    public void quitGame()
    {
        Application.Quit();
    }
}
