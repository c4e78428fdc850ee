using UnityEngine;

public class nameTagStyleScript : MonoBehaviour
{

    // Update is called once per frame
    void Update()
    {
        // LookAt aims the forward axis at the camera tagged MainCamera; the 180° turn makes the
        // text face it rather than away.
        transform.LookAt(Camera.main.transform);
        transform.Rotate(0f, 180f, 0f);
    }
}
