/*
 * Unloads the Super Gario scene whenever the assigned player stands inside a fixed box (x between
 * 0.25 and 1.6, y between 493.79 and 496.13), which cafeLoader then detects.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Normal.Realtime;

public class cafescript : MonoBehaviour
{
    public GameObject player;

    public void Update()
    {
        if(player.transform.position.x > 0.25f)
        {
            if(player.transform.position.x < 1.6f)
            {
                if (player.transform.position.y > 493.79f)
                {
                    if (player.transform.position.y < 496.13f)
                    {
                        SceneManager.UnloadScene("Super Gario");

                    }
                }
            }
        }
    }
}
