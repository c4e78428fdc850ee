/*
 * Drives a first-person networked player. The instance owned by this client reads keyboard and
 * mouse input, moves through a CharacterController, and publishes its move mode and velocity
 * through PT_Script. Every other instance only mirrors the synced move mode into its animator. A
 * synced knocked flag swaps the normal model for a ragdoll for five seconds, then clears the flag
 * again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Normal.Realtime;
using TMPro;

[RequireComponent(typeof(CharacterController))]
public class PlayerController : MonoBehaviour
{
    public Camera playerCamera;
    public float walkingSpeed = 7.5f;
    public float runningSpeed = 11.5f;
    public float jumpSpeed = 8.0f;
    public float gravity = 20.0f;
    public float lookSpeed = 2.0f;
    public float lookXLimit = 45.0f;

    public RealtimeView realtimeView;

    public List<GameObject> objectsToRequestOwnership;

    Vector3 moveDirection = Vector3.zero;
    [HideInInspector]
    public bool canMove = true;

    public Animator anim;

    public RuntimeAnimatorController anim2;

    bool isGrounded1;
    bool isGrounded2;

    public Transform head;

    public PT_Script pt;

    public int playerMoveMode = 0;

    private bool ranStart = false;

    public bool dynamicFOV = false;

    public bool hasReset = false;
    
    public TMP_Text playernametag;
    public GameObject mask;

    public StepsManager stepsManager;

    public GameObject normModel;
    public GameObject ragModel;

    private Rigidbody rbo;

    public CharacterController characterController;


    /// <summary>
    /// Runs once, for the owned player only. The Player and MainCamera tags let trigger scripts and
    /// Camera.main find this instance, and a camera depth of 1 draws this camera above others.
    /// </summary>
    private void LocalStart()
    {
        playerCamera.GetComponent<AudioListener>().enabled = true;
        playerCamera.depth = 1;

        gameObject.tag = "Player";
        playerCamera.gameObject.tag = "MainCamera";

        // Needs an object named CoffeMachine with a cafeLoader in the scene, which uses this
        // player to freeze and restore its controllers.
        GameObject.Find("CoffeMachine").GetComponent<cafeLoader>().SetPlayer(gameObject);

        GetComponent<RealtimeTransform>().RequestOwnership();
        foreach (GameObject objectToRequestOwnership in objectsToRequestOwnership)
        {
            objectToRequestOwnership.GetComponent<RealtimeTransform>().RequestOwnership();
        }

        anim.runtimeAnimatorController = anim2;
        

        characterController = GetComponent<CharacterController>();

        SetGameLayerRecursive(gameObject, 6);

        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        
    }

    private float rotationX = 0;

    void Update()
    {
    

        // Shows the mask when the name tag contains a specific substring, compared
        // case-insensitively.
        if (playernametag.text.ToLower().Contains("zorvix"))
        {
            mask.SetActive(true);
        }

        if (realtimeView.isOwnedLocallyInHierarchy)
        {
            LocalUpdate();
            if (!ranStart)
            {
                LocalStart();
                ranStart = true;
            }
        } else
        {
            // Remote copies animate from the move mode synced through PT_Script; any value other
            // than 1 or 2 falls through to idle.
            playerMoveMode = pt._playermovemode;
            if (playerMoveMode == 1)
            {
                anim.SetBool("isWalking", true);
                anim.SetBool("isRunning", false);
            } else if (playerMoveMode == 2)
            {
                anim.SetBool("isWalking", false);
                anim.SetBool("isRunning", true);
            }
            else
            {
                anim.SetBool("isWalking", false);
                anim.SetBool("isRunning", false);
            }
        }
    }

    void LocalUpdate()
    {
        Vector3 forward = transform.TransformDirection(Vector3.forward);
        Vector3 right = transform.TransformDirection(Vector3.right);
        bool isRunning = Input.GetKey(KeyCode.LeftShift);

        // The mode is rebuilt every frame: 1 with any WASD key held, raised to 2 below if Left
        // Shift is also held, and 0 whenever movement is disabled.
        if (canMove)
        {
            if(Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.D))
            {
                playerMoveMode = 1;
            } else
            {
                playerMoveMode = 0;
            }
        } else
        {
            playerMoveMode = 0;
        }

        if (canMove)
        {
            if (isRunning)
            {
                if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.D))
                {
                    playerMoveMode = 2;
                }
            }
        }

        // Speed per axis: for example, full Vertical input gives 11.5 forward when running and 7.5
        // when walking; Vertical maps to forward and Horizontal to right.
        float curSpeedX = canMove ? (isRunning ? runningSpeed : walkingSpeed) * Input.GetAxis("Vertical") : 0;
        float curSpeedY = canMove ? (isRunning ? runningSpeed : walkingSpeed) * Input.GetAxis("Horizontal") : 0;
        // The vertical component carries over from the last frame so jumps and falls build up
        // across frames, while the horizontal part is rebuilt each frame.
        float movementDirectionY = moveDirection.y;
        moveDirection = (forward * curSpeedX) + (right * curSpeedY);

        if (Input.GetButton("Jump") && canMove && characterController.isGrounded)
        {
            moveDirection.y = jumpSpeed;
        }
        else
        {
            moveDirection.y = movementDirectionY;
        }

        isGrounded1 = false;

        // While airborne, gravity lowers the vertical speed; a jump at 8 with gravity 20 stops
        // rising after 0.4 s. Footsteps stay off until the player is grounded again.
        if (!characterController.isGrounded)
        {
            moveDirection.y -= gravity * Time.deltaTime;
            stepsManager.isOn = false;
        } else
        {
            stepsManager.isOn = true;
        }

        if (isGrounded2.Equals(isGrounded1) == false)
        {
            isGrounded2 = isGrounded1;
            moveDirection.y = 0;
        }


        characterController.Move(moveDirection * Time.deltaTime);

        if (canMove)
        {
            // Pitch builds up on the camera and is clamped to plus or minus lookXLimit (45 by
            // default), while yaw turns the whole body.
            rotationX += -Input.GetAxis("Mouse Y") * lookSpeed;
            rotationX = Mathf.Clamp(rotationX, -lookXLimit, lookXLimit);
            playerCamera.transform.localRotation = Quaternion.Euler(rotationX, 0, 0);
            transform.rotation *= Quaternion.Euler(0, Input.GetAxis("Mouse X") * lookSpeed, 0);
        }
        // Field of view eases toward 70, 80 or 90 depending on the mode; at 60 fps with rate 2 it
        // closes about 3% of the gap per frame.
        if (playerMoveMode == 0)
        {
            anim.SetBool("isWalking", false);
            anim.SetBool("isRunning", false);
            playerCamera.fieldOfView = Mathf.Lerp(playerCamera.fieldOfView, 70, Time.deltaTime * 5f);
        }
        else if (playerMoveMode == 1)
        {
            anim.SetBool("isWalking", true);
            anim.SetBool("isRunning", false);
            playerCamera.fieldOfView = Mathf.Lerp(playerCamera.fieldOfView, 80, Time.deltaTime * 2f);
        }
        else if (playerMoveMode == 2)
        {
            anim.SetBool("isWalking", false);
            anim.SetBool("isRunning", true);
            playerCamera.fieldOfView = Mathf.Lerp(playerCamera.fieldOfView, 90f, Time.deltaTime * 3f);
        }

        // Below y = -45 the player is put back at (0, 10, 0); the controller is disabled around
        // the move so that the direct position assignment is not overridden.
        if(transform.position.y < -45)
        {
            characterController.enabled = false;
            playerCamera.fieldOfView = 100;
            transform.position = new Vector3(0, 10, 0);
            characterController.enabled = true;
        }

        head.rotation = playerCamera.transform.rotation;
        head.Rotate(0, 90, -90);

        // Each frame starts two coroutines that send this frame's velocity 0.2 s later, so the
        // synced values trail the actual movement.
        StartCoroutine(SendVelocityX(characterController.velocity.x));
        StartCoroutine(SendVelocityZ(characterController.velocity.z));

        pt.SetPlayermovemode(playerMoveMode);

        // Starts the ragdoll once when the synced knocked flag is set; the check on the active
        // ragdoll keeps it from restarting while the knockout runs.
        if(this.GetComponent<PT_Script>()._isknocked == true && !ragModel.activeSelf)
        {
            StartKnockout();
        }
    }

    void SetGameLayerRecursive(GameObject _go, int _layer)
    {
        _go.layer = _layer;
        foreach (Transform child in _go.transform)
        {
            child.gameObject.layer = _layer;
            if (child.GetComponentInChildren<Transform>() != null)
            {
                SetGameLayerRecursive(child.gameObject, _layer);
            }
        }
    }

    IEnumerator SendVelocityX(float velocityX)
    {
        yield return new WaitForSeconds(0.2f);
        pt.SetVelocityX(velocityX);
    }

    IEnumerator SendVelocityZ(float velocityZ)
    {
        yield return new WaitForSeconds(0.2f);
        pt.SetVelocityZ(velocityZ);
    }

    /// <summary>
    /// Enables the RealtimeTransform on each listed object so the ragdoll parts sync while it is
    /// shown.
    /// </summary>
    public void StartKnockout()
    {
        normModel.SetActive(false);
        ragModel.SetActive(true);
        foreach(GameObject go in objectsToRequestOwnership)
        {
            go.GetComponent<RealtimeTransform>().enabled = true;
        }
        StartCoroutine(Knockout());
    }

    /// <summary>
    /// After five seconds, restores the normal model and clears the synced knocked flag so that a
    /// later knock can trigger again.
    /// </summary>
    IEnumerator Knockout()
    {
        yield return new WaitForSeconds(5f);
        ragModel.SetActive(false);
        normModel.SetActive(true);
        GetComponent<PT_Script>().SetKnocked(false);
    }
}
