/*
 * Moves a Rigidbody in the x-y plane. Each frame it sets the x velocity from the raw horizontal
 * axis, keeps y and zeroes z, and pressing space sets the y velocity to jumpPower.
 */
using UnityEngine;

public class ddplayer : MonoBehaviour
{
    private Rigidbody _playerRigidbody;
    [SerializeField] private float playerSpeed = 17f;
    [SerializeField] private float jumpPower = 10f;
    void Start()
    {
        _playerRigidbody = GetComponent<Rigidbody>();
    }

    // Update is called once per frame
    void Update()
    {
        MovePlayer();
        if(Input.GetKeyDown("space"))
        {
            Jump();
        }
    }

    private void MovePlayer()
    {
        Vector3 movement;
        float horizontal = Input.GetAxisRaw("Horizontal");
        // With a keyboard the raw axis is -1, 0 or 1, so holding right gives 17 units/s and
        // releasing stops movement at once.
        movement = new Vector3(horizontal * playerSpeed, _playerRigidbody.velocity.y, 0f);
        _playerRigidbody.velocity = movement;
     }

    private void Jump()
    {
        _playerRigidbody.velocity = new Vector3(_playerRigidbody.velocity.x, jumpPower, 0);
    }

    
}
