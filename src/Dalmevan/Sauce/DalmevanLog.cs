/*
 * Writes a Unity console line prefixed with the SDK's name and the caller's tag.
 */
using UnityEngine;

namespace Dalmevan.Sauce
{
    public static class DalmevanLog
    {
        public static void Log(string tag, string message)
        {
            Debug.Log(string.Format("[Dalmevan][{0}] {1}", tag, message));
        }
    }
}
