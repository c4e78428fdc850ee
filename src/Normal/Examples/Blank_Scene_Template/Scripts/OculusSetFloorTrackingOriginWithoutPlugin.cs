/*
 * Asks the Oculus runtime for a floor-level tracking origin by calling the native OVRPlugin
 * function directly, with no plugin scripts needed. Update retries the call every frame until it
 * reports success, or until it throws, for example when the native library cannot be loaded. A
 * static flag then stops every instance from trying again.
 */
using UnityEngine;
using System.Runtime.InteropServices;

namespace Normal.Realtime.Utility
{
    public class OculusSetFloorTrackingOriginWithoutPlugin : MonoBehaviour
    {
        /// <summary>
        /// The enum is passed to native code as its underlying integer, so EyeLevel is 0 and
        /// FloorLevel is 1, and member order must stay as it is.
        /// </summary>
        private enum TrackingOrigin
        {
            EyeLevel,
            FloorLevel,
            Count
        };

        private enum Bool
        {
            False = 0,
            True = 1
        }

        /// <summary>
        /// The flag is static, so one success or failure also covers instances created later.
        /// </summary>
        private static bool __stopTryingToSetTrackingOrigin;

        private void Update()
        {
            if (__stopTryingToSetTrackingOrigin)
                return;

            try
            {
                __stopTryingToSetTrackingOrigin = ovrp_SetTrackingOriginType(
                    TrackingOrigin.FloorLevel
                ) == Bool.True;
            }
            catch
            {
                // Any exception ends the attempts for good instead of throwing again every frame.
                __stopTryingToSetTrackingOrigin = true;
            }
        }

        [DllImport("OVRPlugin", CallingConvention = CallingConvention.Cdecl)]
        private static extern Bool ovrp_SetTrackingOriginType(TrackingOrigin originType);
    }
}
