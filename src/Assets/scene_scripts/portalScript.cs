/*
 * When a Player-tagged collider enters, teleports the object tagged Player to knobl and turns it
 * 180 degrees; the CharacterController is disabled during the move so the new position holds.
 */
using UnityEngine;
using Normal.Realtime;

public class portalScript : MonoBehaviour
{

    public Vector3 knobl;

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            GameObject.FindGameObjectWithTag("Player").GetComponent<CharacterController>().enabled = false;
            GameObject.FindGameObjectWithTag("Player").transform.Rotate(0f, 180f, 0f);
            GameObject.FindGameObjectWithTag("Player").transform.position = knobl;
            GameObject.FindGameObjectWithTag("Player").GetComponent<CharacterController>().enabled = true;
        }
    }
}
