using UnityEngine;

namespace Dalmevan.Sauce.Internal.Specifics
{
    public static class VibrationUtils
    {
        public enum VibrationType
        {
            Medium
        }

        /// <summary>
        /// Android's plain vibration has one strength, so every type vibrates the same.
        /// </summary>
        public static void Vibrate(VibrationType type)
        {
            Handheld.Vibrate();
        }
    }
}
