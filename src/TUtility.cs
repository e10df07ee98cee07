using UnityEngine;

public static class TUtility
{
    /// <summary>
    /// Vibrates only while vibration is on in the settings. The phone has one pattern, so the
    /// level is not used.
    /// </summary>
    public static void Vibrate(int level = 0)
    {
        if (GameData.GetVibrate())
        {
            Handheld.Vibrate();
        }
    }

    /// <summary>
    /// A falling object kills when it was falling faster than 3 units/s and hit faster than 3 units/s.
    /// </summary>
    public static bool CheckDeadObjectSpeed(Vector2 self, Vector2 other, Vector2 relative)
    {
        const float speed = 3f;
        return other.y < -speed && relative.magnitude > speed;
    }
}
