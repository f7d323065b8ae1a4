/*
 * Lists fade modes: in, out or both, immediately or after collision.
 */
using UnityEngine;

public enum FadeInOutStatus
{
    In = 0,
    Out = 1,
    InOut = 2,
    In_OutAfterCollision = 3,
    InAfterCollision = 4,
    OutAfterCollision = 5,
    InOutAfterCollision = 6
}
