/*
 * Scales the mouth's y axis with the avatar's voice volume, easing toward the target each frame so
 * the mouth does not jitter.
 */
using UnityEngine;
using Normal.Realtime;

namespace Normal.Realtime.Examples
{
    public class VoiceMouthMove : MonoBehaviour
    {
        public Transform mouth;
        private RealtimeAvatarVoice _voice;
        private float _mouthSize;

        private void Awake()
        {
            _voice = GetComponent<RealtimeAvatarVoice>();
        }

        private void Update()
        {
            // Volume 0 gives 0.1, so the mouth never fully closes. Volume 1 gives 1, and 0.5 gives
            // 0.55.
            float mouthTarget = Mathf.Lerp(.1f, 1f, _voice.voiceVolume);
            // At 60 fps the factor is 0.5. When a frame lasts longer than 1/30 s, the factor
            // exceeds 1, Lerp clamps it, and the size snaps straight to the target.
            _mouthSize = Mathf.Lerp(_mouthSize, mouthTarget, 30f * Time.deltaTime);

            Vector3 scale = mouth.localScale;
            scale.y = _mouthSize;
            mouth.localScale = scale;
        }
    }
}
