/*
 * Controls a flying player with a rigidbody, on the owning client only. Update reads input: it
 * turns the camera target from the mouse, turns WASD into a world-space target velocity relative
 * to the camera's yaw, and latches a jump press. FixedUpdate uses that shared state: it eases the
 * rigidbody's horizontal velocity toward the target, applies the jump, and rotates the visible
 * character to face its velocity with a banking tilt.
 */
using UnityEngine;
using Normal.Realtime;

namespace Normal.Realtime.Examples {
    public class HoverbirdPlayer : MonoBehaviour {
        public Transform cameraTarget;
        private float _mouseLookX;
        private float _mouseLookY;

        private Vector3 _targetMovement;
        private Vector3 _movement;
        private bool _jumpThisFrame;
        private bool _jumping;

        private Rigidbody _rigidbody;
        [SerializeField]
        private Transform _character;
        private RealtimeView _realtimeView;

        private void Awake() {
            // This sets the global physics step to 60 Hz, which affects every rigidbody in the
            // scene. The Lerp and Slerp factors below use it, so 5 × 1/60 ≈ 0.083.
            Time.fixedDeltaTime = 1f/60f;

            _rigidbody = GetComponent<Rigidbody>();
            _realtimeView = GetComponent<RealtimeView>();
        }

        private void Start() {
            // Ownership is requested only once, at start, on the owning client.
            if (_realtimeView.isOwnedLocallyInHierarchy)
                LocalStart();
        }

        private void Update() {
            if (_realtimeView.isOwnedLocallyInHierarchy)
                LocalUpdate();
        }

        private void FixedUpdate() {
            if (_realtimeView.isOwnedLocallyInHierarchy)
                LocalFixedUpdate();
        }

        private void LocalStart() {
            GetComponent<RealtimeTransform>().RequestOwnership();
            // The character model has its own RealtimeTransform, so its rotation is synchronised
            // apart from the root.
            _character.GetComponent<RealtimeTransform>().RequestOwnership();
        }

        private void LocalUpdate() {
            RotateCamera();
            CalculateTargetMovement();
            CheckForJump();
        }

        private void LocalFixedUpdate() {
            MovePlayer();
            AnimateCharacter();
        }

        private void RotateCamera() {
            _mouseLookX += Input.GetAxis("Mouse X") * 4f;
            _mouseLookY += Input.GetAxis("Mouse Y") * 4f;

            // Wrapping comes before the clamp, so a large jump is folded first. Example: 14 + 200
            // = 214 wraps to -146 and clamps to -15, not 15.
            while (_mouseLookY < -180f)
                _mouseLookY += 360f;
            while (_mouseLookY > 180f)
                _mouseLookY -= 360f;

            _mouseLookY = Mathf.Clamp(_mouseLookY, -15f, 15f);

            // Yaw accumulates without bound. Pitch is negated so moving the mouse up tilts the
            // view up.
            cameraTarget.localRotation = Quaternion.Euler(-_mouseLookY, _mouseLookX, 0f);
        }

        private void CalculateTargetMovement() {
            Vector3 targetDirection;
            targetDirection.x = Input.GetAxisRaw("Horizontal");
            targetDirection.y = 0f;
            // Raw axes are not smoothed here, because MovePlayer does the smoothing. Diagonal
            // input is not normalised, so its speed is 6 × √2 ≈ 8.49.
            targetDirection.z = Input.GetAxisRaw("Vertical");

            // Scale max speed
            targetDirection *= 6f;

            // Move wrt to the forward vector of the camera target
            Quaternion targetRotation = Quaternion.LookRotation(ProjectVectorOntoGroundPlane(cameraTarget.forward));
            _targetMovement = targetRotation * targetDirection;
        }

        private void CheckForJump() {
            // GetKeyDown is true only for the frame the key is pressed, so it is read in Update
            // and handed to FixedUpdate through _jumpThisFrame.
            if (Input.GetKeyDown(KeyCode.Space) && !_jumping)
                _jumpThisFrame = true;
        }

        private void MovePlayer() {
            Vector3 velocity = _rigidbody.velocity;

            // Calculate smoothed movement
            _movement = Vector3.Lerp(_movement, _targetMovement, Time.fixedDeltaTime * 5f);

            // Only x and z are overwritten, so y keeps gravity and the jump. Each step, _movement
            // closes about 8% of the remaining gap to the target.
            velocity.x = _movement.x;
            velocity.z = _movement.z;

            if (_jumpThisFrame) {
                velocity.y = 6f;
                _jumping = true;
                _jumpThisFrame = false;
            }

            // The flag clears once the bird is falling faster than 0.1, so another jump can be
            // queued after the peak even before landing.
            if (_jumping) {
                if (velocity.y < -.1f) {
                    _jumping = false;
                }
            }

            _rigidbody.velocity = velocity;
        }

        private void AnimateCharacter() {
            // Flattening the current forward vector strips the previous tilt before a new one is
            // applied.
            Vector3 characterRotationForwardVector = ProjectVectorOntoGroundPlane(_character.localRotation * Vector3.forward);
            Quaternion characterRotationWithoutTilt = Quaternion.LookRotation(characterRotationForwardVector);

            // Tilt character based on Y diff of _targetMovement and _movement
            Vector3 targetMovementProjectedOnRight = _targetMovement.normalized;
            Vector3 movementRightProjectedOnRight = _movement.normalized;

            // The tilt is the signed angle between the input direction and the actual movement
            // direction, and it is 0 with no input. Example: a target along +x and movement along
            // +z give -π/2, which is -90° and clamps to -45°.
            float rotationTileAngle = targetMovementProjectedOnRight.sqrMagnitude > 0f ? SignedAngle2D(targetMovementProjectedOnRight, movementRightProjectedOnRight) : 0f;
            rotationTileAngle *= Mathf.Rad2Deg;
            rotationTileAngle = Mathf.Clamp(rotationTileAngle, -45f, 45f);

            Quaternion tilt = characterRotationWithoutTilt * Quaternion.Euler(0f, 0f, rotationTileAngle);

            // Point character towards velocity
            Vector3 characterTargetForwardVector = characterRotationForwardVector;
            // Below a horizontal speed of 2, the character keeps its heading. Above it, the
            // character faces the full velocity, including its vertical part.
            if (GetRigidbodyForwardVelocity(_rigidbody) >= 2f)
                characterTargetForwardVector = _rigidbody.velocity.normalized;
            // Using the tilted up vector as the look-up axis produces the banking roll.
            Quaternion characterTargetForwardRotation = Quaternion.LookRotation(characterTargetForwardVector, tilt * Vector3.up);

            // Smoothly rotate character
            _character.localRotation = Quaternion.Slerp(_character.localRotation, characterTargetForwardRotation, 5f * Time.fixedDeltaTime);
        }

        /// <summary>
        /// OrthoNormalize against up removes the y component and normalises. Example: (0, 1, 1)
        /// becomes (0, 0, 1).
        /// </summary>
        private static Vector3 ProjectVectorOntoGroundPlane(Vector3 vector) {
            Vector3 normal = Vector3.up;
            Vector3.OrthoNormalize(ref normal, ref vector);
            return vector;
        }

        /// <summary>
        /// Horizontal speed only, so a vertical jump velocity does not count as forward motion.
        /// </summary>
        private static float GetRigidbodyForwardVelocity(Rigidbody rigidbody) {
            Vector3 velocity = rigidbody.velocity;
            velocity.y = 0f;
            return velocity.magnitude;
        }

        /// <summary>
        /// Gives the angle of a minus the angle of b in the x-z plane, wrapped into (-π, π].
        /// Example: 170° minus -170° gives 340°, which wraps to -20°.
        /// </summary>
        private static float SignedAngle2D(Vector3 a, Vector3 b) {
	        float ang = Mathf.Atan2(a.z, a.x) - Mathf.Atan2(b.z, b.x);
	        if (ang <= -Mathf.PI)
		        ang += 2f * Mathf.PI;
	        if (ang > Mathf.PI) 
		        ang -= 2f * Mathf.PI;
	        return ang;
        }
    }
}
