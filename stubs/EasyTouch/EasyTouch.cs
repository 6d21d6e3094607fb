// Stand-in for the EasyTouch input plug-in: the gesture events, and the host's way to fire them.
using System;
using UnityEngine;

public class Gesture
{
    public int touchCount = 1;
    public Vector2 position;
    public Vector2 startPosition;
    public Vector2 deltaPosition;
    public EasyTouch.SwipeType swipe = EasyTouch.SwipeType.None;
    public float swipeLength;
    public Vector2 swipeVector;
}

public static class EasyTouch
{
    public enum SwipeType
    {
        None,
        Left,
        Right,
        Up,
        Down,
        Other
    }

    public static event Action<Gesture> On_TouchStart;
    public static event Action<Gesture> On_TouchDown;
    public static event Action<Gesture> On_TouchUp;
    public static event Action<Gesture> On_SwipeEnd;
    public static event Action<Gesture> On_SwipeEnd2Fingers;

    /// <summary>Host input: one finger down at from, moved to to and lifted (screen pixels).</summary>
    public static void HostDrag(Vector2 from, Vector2 to)
    {
        Vector2 move = to - from;
        SwipeType swipe = Direction(move);
        Fire(On_TouchStart, new Gesture { position = from, startPosition = from });
        // This stub raises On_TouchDown once per drag, whereas EasyTouch raises it on every frame
        // a finger stays down.
        Fire(On_TouchDown, new Gesture { position = to, startPosition = from, deltaPosition = move, swipe = swipe });
        Fire(On_TouchUp, new Gesture { position = to, startPosition = from, swipe = swipe });
        if (swipe != SwipeType.None)
        {
            Fire(On_SwipeEnd, new Gesture { position = to, startPosition = from, swipe = swipe, swipeLength = move.magnitude, swipeVector = move });
        }
    }

    /// <summary>Host input: a two-finger swipe.</summary>
    public static void HostSwipe2Fingers(SwipeType swipe)
    {
        Fire(On_SwipeEnd2Fingers, new Gesture { touchCount = 2, swipe = swipe });
    }

    private static SwipeType Direction(Vector2 move)
    {
        if (move.magnitude < 10f)
        {
            return SwipeType.None;
        }
        if (Mathf.Abs(move.x) >= Mathf.Abs(move.y))
        {
            return move.x < 0 ? SwipeType.Left : SwipeType.Right;
        }
        return move.y < 0 ? SwipeType.Down : SwipeType.Up;
    }

    private static void Fire(Action<Gesture> handler, Gesture gesture)
    {
        if (handler != null)
        {
            handler(gesture);
        }
    }
}
