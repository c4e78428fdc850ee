/*
 * Once this client joins a room, it spawns one copy of the prefab at (0, 1, 0), owned by this
 * client. Ownership takeover is blocked, so no other client can take control of this client's
 * player.
 */
using UnityEngine;
using Normal.Realtime;

namespace Normal.Realtime.Examples {
    public class CubePlayerManager : MonoBehaviour {
        [SerializeField]
        private GameObject _prefab;

        private Realtime _realtime;

        private void Awake() {
            _realtime = GetComponent<Realtime>();
            _realtime.didConnectToRoom += DidConnectToRoom;
        }

        private void DidConnectToRoom(Realtime realtime) {
            // useInstance ties the new object to the Realtime instance that just connected.
            Realtime.InstantiateOptions options = new Realtime.InstantiateOptions {
                ownedByClient = true,
                preventOwnershipTakeover = true,
                useInstance = realtime
            };

            var obj = Realtime.Instantiate(_prefab.name,
                position: Vector3.up,
                rotation: Quaternion.identity,
                options: options);
        }
    }
}
