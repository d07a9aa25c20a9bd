/*
 * Static movement helpers for AI: a downward raycast for ground height, yaw-only turning toward a
 * point, and frame-rate-scaled nudges along the transform's own up and forward axes.
 */
using UnityEngine;

public static class AiHelper
{
    /// <summary>
    /// The ground raycast ignores every layer but the ground's.
    /// </summary>
    const int GROUND_MASK = 1 << Globals.LAYER_GROUND;

    /// <summary>
    /// Casts from 5 above for 100 units, covering 5 above to 95 below; e.g. y=10 scans 15 down to
    /// -85. With no ground hit the input height comes back.
    /// </summary>
    public static float GetGroundAltitudeAt(Vector3 startingPos)
    {
        var startLocation = new Vector3(startingPos.x, startingPos.y + 5.0f, startingPos.z);
        var altitude      = startingPos.y;                                                       // Default if no ground found!

        RaycastHit info;
        var didHit = Physics.Raycast(startLocation, Vector3.down, out info, 100.0f, GROUND_MASK);
        if (didHit)
        {
            altitude = info.point.y;
        }

        return altitude;
    }

    public static void RotateTowardsIn2D(Transform transform, Vector3 target, float speed)
    {
        var direction = target - transform.position;

        direction.y = 0.0f;

        // If we are close to target then we don't need to rotate
        if (direction.magnitude < 0.1f)
            return;

        // The slerp fraction is speed times frame time; afterwards pitch and roll are zeroed.
        transform.rotation  = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(direction), speed * Time.deltaTime);
        transform.eulerAngles = new Vector3(0,transform.eulerAngles.y, 0);
    }

    public static void LurchForward(Transform transform, Vector3 targetPosition, float forwardFactor, float upFactor)
    {
        var up = transform.up.normalized;
        transform.position += up * upFactor * Time.deltaTime;

        var forward = transform.forward.normalized;
        transform.position += forward * forwardFactor * Time.deltaTime;
    }
}
