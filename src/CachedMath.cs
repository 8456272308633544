using UnityEngine;

/// <summary>
/// Camera values cached by the camera scripts (UpdateCamera, UpdateCameraPosition,
/// UpdateOrthographicSize), and the position rules that read them: view checks, sorting order by
/// height, the sloped lines the battlefield is laid out on, random and easing helpers; also where x
/// lies on the level's map. Until a camera script has passed its camera, the main camera is read.
/// </summary>
public static class CachedMath
{
    // The battlefield's lines are not straight up: x grows by this much per unit of y.
    private const float LineSlopeX = 0.3f;
    // The big view reaches this far past each side of the camera, for effects that still show
    // partly or soon.
    private const float BigViewMargin = 5f;
    // One unit of height is 1000 sorting orders; lower objects draw in front.
    private const int SortingOrdersPerUnit = 1000;
    // Things lying flat on the ground draw below everything standing and above the ground decals
    // (from -15000), lower ones still in front: -10300 at y 3 to -9300 at y -7.
    private const int BackgroundOrdersPerUnit = 100;
    private const int BackgroundOnGroundOffset = 10000;

    private static Camera camera;
    private static float cameraPositionX;
    private static float cameraPositionY;
    private static float cameraSizeX;
    private static float cameraSizeY;
    private static float cameraSizeBigX;

    public static float CameraPositionX { get { CheckCamera(); return cameraPositionX; } }
    /// <summary>
    /// Half the camera's width in world units.
    /// </summary>
    public static float CameraSizeX { get { CheckCamera(); return cameraSizeX; } }
    public static float CameraSizeBigX { get { CheckCamera(); return cameraSizeBigX; } }

    public static float ScreenAspectRatio
    {
        get
        {
            CheckCamera();
            return camera != null ? camera.aspect : (float)Screen.width / Screen.height;
        }
    }

    public static bool RandomBool => Random.Range(0, 2) == 0;

    public static void UpdateCamera(Camera newCamera)
    {
        camera = newCamera;
        UpdateCameraPosition();
        UpdateOrthographicSize(newCamera.orthographicSize);
    }

    public static void UpdateCameraPosition()
    {
        CheckCamera();
        if (camera == null)
            return;
        Vector3 position = camera.transform.position;
        cameraPositionX = position.x;
        cameraPositionY = position.y;
    }

    public static void UpdateOrthographicSize(float orthographicSize)
    {
        cameraSizeY = orthographicSize;
        cameraSizeX = GetCameraHorizontalSize(orthographicSize);
        cameraSizeBigX = cameraSizeX + BigViewMargin;
    }

    /// <summary>
    /// Half the width a camera of this orthographic size shows.
    /// </summary>
    public static float GetCameraHorizontalSize(float orthographicSize)
    {
        return orthographicSize * ScreenAspectRatio;
    }

    public static bool InCameraView(float positionX)
    {
        return Mathf.Abs(positionX - CameraPositionX) <= cameraSizeX;
    }

    public static bool InCameraView(Vector2 position)
    {
        return InCameraView(position.x) && Mathf.Abs(position.y - cameraPositionY) <= cameraSizeY;
    }

    public static bool MainMenuInCameraView(float positionX)
    {
        return InCameraView(positionX);
    }

    public static bool InCameraViewBig(float positionX, float additionalSize = 0f)
    {
        return Mathf.Abs(positionX - CameraPositionX) <= cameraSizeBigX + additionalSize;
    }

    /// <summary>
    /// A trail is visible when any part of it between the two x crosses the camera view.
    /// </summary>
    public static bool IsTrailVisible(float fromX, float toX)
    {
        float cameraX = CameraPositionX;
        return Mathf.Max(fromX, toX) >= cameraX - cameraSizeX && Mathf.Min(fromX, toX) <= cameraX + cameraSizeX;
    }

    /// <summary>
    /// Negative left of the camera, positive right of it.
    /// </summary>
    public static float GetSignedDistanceToCamera(float positionX)
    {
        return positionX - CameraPositionX;
    }

    /// <summary>
    /// Where x lies on the map, in percent from team 1's base (0) to team 2's base (the level's
    /// CameraEndPose, 100).
    /// </summary>
    public static float WorldPositionToMapLenght(float positionX)
    {
        return positionX / LevelSettings.instance.CameraEndPose * 100f;
    }

    public static int GetSortingOrderByPosition(float positionY)
    {
        return (int)(positionY * -SortingOrdersPerUnit);
    }

    public static int GetSortingOrderForBackgroundOnGround(float positionY)
    {
        return (int)(positionY * -BackgroundOrdersPerUnit) - BackgroundOnGroundOffset;
    }

    /// <summary>
    /// True when position is within halfSize of center.
    /// </summary>
    public static bool PositionInBounds(float position, float center, float halfSize)
    {
        return Mathf.Abs(position - center) <= halfSize;
    }

    /// <summary>
    /// The rectangle of the given size centred on center.
    /// </summary>
    public static bool PositionInsideRectangle(Vector2 position, Vector2 center, Vector2 size)
    {
        return Mathf.Abs(position.x - center.x) <= size.x / 2f && Mathf.Abs(position.y - center.y) <= size.y / 2f;
    }

    public static bool PositionInsideRectangleCorners(Vector2 position, Vector2 topLeft, Vector2 bottomRight)
    {
        return position.x >= topLeft.x && position.x <= bottomRight.x && position.y <= topLeft.y && position.y >= bottomRight.y;
    }

    /// <summary>
    /// The point at height y on the sloped battlefield line through point.
    /// </summary>
    public static Vector2 GetPositionInNonstarightLine(Vector2 point, float y)
    {
        return new Vector2(point.x + (y - point.y) * LineSlopeX, y);
    }

    /// <summary>
    /// Where the sloped battlefield line through position crosses height y.
    /// </summary>
    public static Vector2 PositionInNonStraightLoineToOrigin(Vector2 position, float y)
    {
        return GetPositionInNonstarightLine(position, y);
    }

    public static float RandomValueFromVector2(Vector2 range)
    {
        return Random.Range(range.x, range.y);
    }

    public static float RemapClamped(float value, float inMin, float inMax, float outMin, float outMax)
    {
        return Mathf.Lerp(outMin, outMax, Mathf.InverseLerp(inMin, inMax, value));
    }

    public static float EaseInOutCubic(float t)
    {
        if (t < 0.5f)
            return 4f * t * t * t;
        float f = -2f * t + 2f;
        return 1f - f * f * f / 2f;
    }

    public static Vector3 CosineInterpolate(Vector3 from, Vector3 to, float t)
    {
        float cosineT = (1f - System.MathF.Cos(t * System.MathF.PI)) / 2f;
        return from + (to - from) * cosineT;
    }

    public static T[] ConcatArrays<T>(params T[][] arrays)
    {
        int length = 0;
        for (int i = 0; i < arrays.Length; i++)
            length += arrays[i].Length;

        T[] result = new T[length];
        int index = 0;
        for (int i = 0; i < arrays.Length; i++)
        {
            arrays[i].CopyTo(result, index);
            index += arrays[i].Length;
        }
        return result;
    }

    private static void CheckCamera()
    {
        if (camera != null)
            return;
        Camera main = Camera.main;
        if (main != null)
            UpdateCamera(main);
    }
}
