using System.Globalization;
using UnityEngine;

/// <summary>
/// Utility functions used across the project.
/// </summary>
public static class Utils
{
    /// <summary>
    /// Only built on a hit, so hit is always true here; a miss yields null instead.
    /// </summary>
    public class CollisionInfo
    {
        public readonly bool hit;
        public readonly Vector3 position, surfaceNormal;
        public CollisionInfo(bool hit, Vector3 position, Vector3 surfaceNormal)
        {
            this.hit = hit;
            this.position = position;
            this.surfaceNormal = surfaceNormal;
        }
    }

    /// <summary>
    /// 2D distance between two points.
    /// </summary>
    public static float Distance2D(Vector3 start, Vector3 end)
    {
        // Flipped levels lie in the X-Y plane and normal ones in X-Z; the third axis is ignored.
        // Example: normal, (0,0,0) to (3,9,4) gives 5.
        if (FlipManager.flipped)
        {
            return Mathf.Sqrt(Mathf.Pow(start.x - end.x, 2) + Mathf.Pow(start.y - end.y, 2));
        }
        return Mathf.Sqrt(Mathf.Pow(start.x - end.x, 2) + Mathf.Pow(start.z - end.z, 2));
    }

    /// <summary>
    /// Vector from start point to end point.
    /// </summary>
    public static Vector3 Direction(Vector3 start, Vector3 end)
    {
        // Equals (end - start).normalized; coinciding points give a zero vector.
        return -(start - end).normalized;
    }

    /// <summary>
    /// Vector from start point to end point normalized on X and Z-axis.
    /// </summary>
    public static Vector3 Direction2D(Vector3 start, Vector3 end)
    {
        Vector3 dir = Direction(start, end);

        if (FlipManager.flipped)
        {
            // The out-of-plane part is dropped before renormalizing; a direction purely along that
            // axis gives zero.
            return new Vector3(dir.x, dir.y, 0).normalized;
        }
        return new Vector3(dir.x, 0, dir.z).normalized;
    }

    /// <summary>
    /// Normalize a 2D vector to be 3D matching the normalized level.
    /// </summary>
    public static Vector3 NormalizePosition(Vector3 position, float height = -5f)
    {
        // Input x,y map to world x,z at a fixed height, e.g. (2,3,_) becomes (2,-5,3).
        return new Vector3(position.x, height, position.y);
    }

    /// <summary>
    /// Flip y axis of a 3D vector to match flipped level.
    /// </summary>
    public static Vector3 FlipPosition(Vector3 position, bool inBackground = false)
    {
        if (inBackground)
        {
            // Input z becomes height; the new z is depth, 4.5 for background and 1 otherwise.
            return new Vector3(position.x, position.z, 4.5f);
        }
        return new Vector3(position.x, position.z, 1f);
    }

    /// <summary>
    /// Returns true if the given index is in the bounds of the array.
    /// </summary>
    public static bool IsValidIndex2D<T>(T[,] array, Vector2Int index)
    {
        // Strict bounds also exclude the outer border: for a 5x5 array only indices 1 to 3 pass.
        return index.x > 0 && index.x < array.GetLength(0) - 1 && index.y > 0 && index.y < array.GetLength(1) - 1;
    }

    /// <summary>
    /// Returns true if a space between two points is free of the specified layer. Returns collision info.
    /// </summary>
    public static bool CheckForCollision(Vector3 start, Vector3 end, LayerMask mask, out CollisionInfo collisionInfo, bool draw = false)
    {
        // Get direction and distance between two points
        Vector3 direction = Direction(start, end);
        float distance = Vector3.Distance(start, end);

        // The ray length equals the distance, so anything past end is not reported.
        bool hit = Physics.Raycast(new Ray(start, direction), out RaycastHit hitInfo, distance, mask);
        if (hit)
        {
            collisionInfo = new CollisionInfo(hit, hitInfo.point, hitInfo.normal);
        }
        else
        {
            collisionInfo = null;
        }

        // Draw for debugging
        if (draw)
        {
            // Green marks a hit, red a clear path; the ray stays drawn for 10 seconds.
            Color color = hit ? Color.green : Color.red;
            Debug.DrawRay(start, distance * direction, color, 10f);
        }

        // True means something on mask lies between the points.
        return hit;
    }

    /// <summary>
    /// Returns true if a space between two points is free of the specified layer.
    /// </summary>
    public static bool CheckForCollision(Vector3 start, Vector3 end, LayerMask mask, bool draw = false)
    {
        return CheckForCollision(start, end, mask, out CollisionInfo _, draw);
    }

    /// <summary>
    /// Returns rigidbody constraints for the reset upright but flipped position and rotation for the player.
    /// </summary>
    public static RigidbodyConstraints GetFlippedConstraints()
    {
        // Flipped play moves in X-Y, so Z is locked along with all rotation.
        return RigidbodyConstraints.FreezePositionZ |
               RigidbodyConstraints.FreezeRotation;
    }

    /// <summary>
    /// Returns rigidbody constraints for the reset but upright upright position and rotation for the player.
    /// </summary>
    public static RigidbodyConstraints GetNormalizedConstraints()
    {
        return RigidbodyConstraints.FreezePositionY |
               RigidbodyConstraints.FreezeRotation;
    }

    /// <summary>
    /// Converts a floating-point value to a string representation with a specified number of decimal places.
    /// </summary>
    /// <param name="value">The floating-point value to be converted.</param>
    /// <param name="dec">
    /// The number of decimal places to include in the string representation (default is 0).
    /// </param>
    /// <returns>
    /// A string representation of the floating-point value with the specified number of decimal places.
    /// </returns>
    public static string Str(float value, int dec = 0)
    {
        string format = "F" + dec;
        // Invariant culture keeps '.' as the decimal separator, e.g. Str(3.14159f, 2) gives
        // "3.14".
        return value.ToString(format, CultureInfo.InvariantCulture);
    }
}
