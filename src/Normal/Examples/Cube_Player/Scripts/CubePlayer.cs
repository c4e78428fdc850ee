/*
 * Moves the cube in its local x/y plane with the Horizontal and Vertical axes at speed units per
 * second. Only the client that owns the view moves it, and that client requests ownership of the
 * RealtimeTransform so the motion is synchronised.
 */
using UnityEngine;
using Normal.Realtime;

namespace Normal.Realtime.Examples {
    public class CubePlayer : MonoBehaviour {
        private RealtimeView _realtimeView;
        private RealtimeTransform _realtimeTransform;

        private void Awake() {
            _realtimeView = GetComponent<RealtimeView>();
            _realtimeTransform = GetComponent<RealtimeTransform>();
        }

        private void Update() {
            // Clients that do not own the view do nothing here and receive the synchronised
            // transform instead.
            if (!_realtimeView.isOwnedLocallySelf)
                return;

            _realtimeTransform.RequestOwnership();

            float x = Input.GetAxis("Horizontal");
            float y = Input.GetAxis("Vertical");

            Vector3 p = transform.localPosition;
            // Example: axis 1, speed 5 and deltaTime 0.02 move the cube 0.1 units.
            p.x += x * speed * Time.deltaTime;
            p.y += y * speed * Time.deltaTime;
            transform.localPosition = p;
        }

        public float speed = 5f;
    }
}
