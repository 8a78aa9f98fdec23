/*
 * Converts between screen-space directions, yaw angles and rotations for an isometric view tilted
 * by ISOMETRIC_ANGLE_X around X. RotationByIsoAngle and IsoAngleByRotation are inverses that share
 * one cached tilt. GetCanvasBounds measures the enclosing canvas in world space.
 */
using System;
using UnityEngine;

public static class TransformUtil
{
    public const float ISOMETRIC_ANGLE_X = -26.5f;
    public const float ISOMETRIC_ANGLE_Y = 45f;
    private static Quaternion? _isoRotationX;

    /// <summary>
    /// Built on first use and reused by every later call.
    /// </summary>
    private static Quaternion isoRotationX
    {
        get
        {
            if(!_isoRotationX.HasValue)
            {
                _isoRotationX = Quaternion.Euler(Vector3.right * ISOMETRIC_ANGLE_X);
            }
            return _isoRotationX.Value;
        }
    }

    public static float IsoPointsTo3DRotation(Vector3 currentPosition, Vector3 toPosition)
    {
        Vector2 direction = (toPosition - currentPosition).normalized;
        // Only x and y of the difference are used. C# % keeps the sign, so negatives are wrapped
        // below: direction (1,0) gives 45, and (0,1) gives -90+45 = -45, which becomes 315.
        float angle = Mathf.RoundToInt((-57.2957825f * Mathf.Atan2(direction.y, direction.x) + ISOMETRIC_ANGLE_Y) % 360);
        
        if(angle < 0)
        {
            angle = 360 + angle;
        }
        return angle;
    }

    public static Quaternion RotationByIsoAngle(float angleY)
    {
        return isoRotationX * Quaternion.Euler(Vector3.up * angleY);
    }

    public static float IsoAngleByRotation(Quaternion value)
    {
        // Removes the tilt first so eulerAngles.y is the plain yaw, then rounds it.
        return (float)Math.Round((Quaternion.Inverse(isoRotationX) * value).eulerAngles.y);
    }

    public static Rect GetCanvasBounds(this RectTransform rectTransform)
    {
        // Returns Rect.zero when the transform is null or has no parent Canvas.
        Canvas canvas = rectTransform != null ? rectTransform.GetComponentInParent<Canvas>() : null;
        RectTransform canvasRectTransform = canvas != null ? canvas.GetComponent<RectTransform>() : null;

        if(canvasRectTransform != null)
        {
            var corners = BufferUtils<Vector3>.GetArray(4);
            canvasRectTransform.GetWorldCorners(corners);
     
            // World corners 0 and 2 are bottom-left and top-right, so their difference is the
            // width and height.
            Rect result = new Rect(
                        corners[0].x,
                        corners[0].y,
                        corners[2].x - corners[0].x,
                        corners[2].y - corners[0].y);
            BufferUtils<Vector3>.Clear(ref corners);
            return result;
        }
        return Rect.zero;
    }
}
