/*
 * Once this client joins a room, it spawns a player owned by this client and makes the scene
 * camera follow it. The camera's ParentConstraint gets the player's cameraTarget as a source. The
 * offsets place the camera 1 unit up and 4 units back, pitched down 15°, and they turn with the
 * target as the mouse moves it.
 */
using UnityEngine;
using UnityEngine.Animations;
using Normal.Realtime;

namespace Normal.Realtime.Examples {
    public class HoverbirdPlayerManager : MonoBehaviour {
        [SerializeField]
        private GameObject _camera;
        [SerializeField]
        private GameObject _prefab;

        private Realtime _realtime;

        private void Awake() {
            _realtime = GetComponent<Realtime>();
            _realtime.didConnectToRoom += DidConnectToRoom;
        }

        private void DidConnectToRoom(Realtime realtime) {
            Realtime.InstantiateOptions options = new Realtime.InstantiateOptions {
                ownedByClient = true,
                preventOwnershipTakeover = true,
                useInstance = realtime
            };

            var obj = Realtime.Instantiate(_prefab.name, options);

            // The camera object must carry a ParentConstraint. The index that AddSource returns is
            // what the offset setters need.
            var cameraParentConstraint = _camera.GetComponent<ParentConstraint>();
            var constraintSources = new ConstraintSource {
                sourceTransform = obj.GetComponent<HoverbirdPlayer>().cameraTarget,
                weight = 1f
            };
            int index = cameraParentConstraint.AddSource(constraintSources);
            cameraParentConstraint.SetTranslationOffset(index, new Vector3(0, 1, -4));
            cameraParentConstraint.SetRotationOffset(index, new Vector3(15, 0, 0));
        }
    }
}
