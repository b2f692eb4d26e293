/*
 * Every overload makes the same Handheld.Vibrate call whatever its arguments, and Cancel does
 * nothing.
 */
using UnityEngine;

public static class Vibration
{
    public static void Vibrate()
    {
        Handheld.Vibrate();
    }

    public static void Vibrate(long milliseconds)
    {
        Handheld.Vibrate();
    }

    public static void Vibrate(long[] pattern, int repeat)
    {
        Handheld.Vibrate();
    }

    public static void Cancel()
    {
    }
}
