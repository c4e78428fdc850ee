/*
 * Plays the meow audio source while an object tagged Player is inside this trigger, and stops it
 * on exit.
 */
using UnityEngine;

public class BlehCatScript : MonoBehaviour
{
    public AudioSource meow;
    void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.tag == "Player")
        {
            meow.Play();
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            meow.Stop();
        }
    }
}
