// Stand-in for Lean Touch (Lean.Touch): the fingers on the screen, which the start fills.
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Touch
{
    public class LeanFinger
    {
        public Vector2 StartScreenPosition;
        public Vector2 ScreenPosition;
        public Vector2 ScaledDelta;

        /// <summary>The world point under the finger, at that distance in front of the camera.</summary>
        public Vector3 GetWorldPosition(float distance, Camera camera)
        {
            return camera.ScreenToWorldPoint(new Vector3(ScreenPosition.x, ScreenPosition.y, distance));
        }
    }

    public static class LeanTouch
    {
        /// <summary>The fingers now on the screen.</summary>
        public static List<LeanFinger> Fingers = new List<LeanFinger>();
    }
}
