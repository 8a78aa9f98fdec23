/*
 * Moves an orthographic camera over a bounded area. Scripted moves animate position and zoom in a
 * coroutine. In every frame that is neither paused nor playing, the camera eases toward a shared
 * target, which mouse drags, one-finger drags, the scroll wheel and two-finger pinches change.
 * Pans clamp the target to minX..maxX and minY..maxY, and zooms clamp Camera.main's
 * orthographicSize to camMin..camMax. Scripted moves write the target too, so the easing leaves
 * them in place.
 */
using System.Collections;
using UnityEngine;

public class LocationCameraBehaviour : MonoBehaviour
{
  private static readonly float ZoomSpeedTouch = 0.01f;
  private static readonly float ZoomSpeedMouse = 0.5f;
  private static readonly float CameraSpeed = 5f;
  public float camMin = 5f;
  public float camMax = 10f;
  public float minX = -20f;
  public float maxX = 10f;
  public float minY = -10f;
  public float maxY = 10f;
  private int panFingerId;
  private Vector3 lastPanPosition;
  private Vector2[] lastZoomPositions;
  private bool wasZoomingLastFrame;
  private Vector3 target;
  private bool cameraMoved;

  private void Start()
  {
    this.target = this.GetComponent<Camera>().transform.position;
  }

  public void MoveCamera(Vector3 to, float timeSeconds, float zoom = 0.0f, float zoomTimeSeconds = -1f, bool zoomWithEasing = true, System.Action onDone = null)
  {
    // A negative zoomTimeSeconds means the zoom takes as long as the move.
    this.StartCoroutine(this.MoveCameraRoutine(to, timeSeconds, zoom, (double) zoomTimeSeconds < 0.0 ? timeSeconds : zoomTimeSeconds, zoomWithEasing, onDone));
  }

  public void CameraTo(Vector3 to, float speedMultiply, float zoom, bool zoomWithEasing, System.Action onDone)
  {
    Vector3 from = this.GetComponent<Camera>().transform.position;
    to.z = from.z;
    // The duration is distance over CameraSpeed times speedMultiply: 10 units at multiplier 1 take
    // 10 / 5 = 2 seconds. z is copied so only x and y change.
    this.MoveCamera(to, (to - from).magnitude / (LocationCameraBehaviour.CameraSpeed * speedMultiply), zoom, -1f, zoomWithEasing, onDone);
  }

  private IEnumerator MoveCameraRoutine(Vector3 to, float timeSeconds, float zoom, float zoomTimeSeconds, bool zoomWithEasing, System.Action onDone)
  {
    Camera camera = this.GetComponent<Camera>();
    Vector3 from = camera.transform.position;
    to.z = from.z;
    float fromZoom = camera.orthographicSize;
    float time = 0.0f;
    while (true)
    {
      // Progress runs from 0 to 1. A zero or negative duration jumps straight to the end.
      float move = (double) timeSeconds > 0.0 ? Mathf.Min(time / timeSeconds, 1f) : 1f;
      float zoomStep = (double) zoomTimeSeconds > 0.0 ? Mathf.Min(time / zoomTimeSeconds, 1f) : 1f;
      if (zoomWithEasing)
      {
        // Smoothstep easing, 3m² − 2m³: 0.25 becomes 0.15625, and 0.5 stays 0.5.
        move = move * move * (3f - 2f * move);
        zoomStep = zoomStep * zoomStep * (3f - 2f * zoomStep);
      }
      this.target = Vector3.Lerp(from, to, move);
      camera.transform.position = this.target;
      // A zoom of 0 or below, the default, leaves the size unchanged.
      if ((double) zoom > 0.0)
        camera.orthographicSize = fromZoom + (zoom - fromZoom) * zoomStep;
      // The loop ends only after both durations have passed, when both fractions are 1, so the
      // last pass sets the exact end values.
      if ((double) time >= (double) timeSeconds && (double) time >= (double) zoomTimeSeconds)
        break;
      // It yields before advancing time, so the first frame shows the starting position.
      yield return null;
      time += Time.deltaTime;
    }
    if (onDone != null)
      onDone();
  }

  private void Update()
  {
    // While paused or playing, neither input nor easing toward the target runs.
    if (GameField.instance.IsPaused() || GameField.instance.IsPlaying())
      return;
    this.HandleTouch();
  }

  public bool OverlapUI(bool ignoreMoveToolBlocker = false)
  {
    return false;
  }

  private void HandleTouch()
  {
    // Each frame covers 10 × deltaTime of the remaining gap, about 17% per frame at 60 fps.
    this.GetComponent<Camera>().transform.position = Vector3.Lerp(this.GetComponent<Camera>().transform.position, this.target, Time.deltaTime * 10f);
    if (this.OverlapUI())
    {
      this.lastPanPosition = Input.mousePosition;
    }
    else
    {
      float axis = Input.GetAxis("Mouse ScrollWheel");
      // A wheel axis of 0.1 becomes an offset of 0.4 and then, at speed 0.5, shrinks the size by
      // 0.2, which zooms in.
      if ((double) axis != 0.0)
        this.ZoomCamera(axis * 4f, LocationCameraBehaviour.ZoomSpeedMouse);
      // Recording the press position keeps the first drag frame from jumping.
      if (Input.GetMouseButtonDown(0))
        this.lastPanPosition = Input.mousePosition;
      if (Input.GetMouseButton(0))
        this.PanCamera(Input.mousePosition);
      int touchCount = Input.touchCount;
      // Any touch count other than 1 or 2 ends the pinch state.
      if (touchCount != 1)
      {
        if (touchCount != 2)
        {
          this.wasZoomingLastFrame = false;
        }
        else
        {
          Vector2[] zoomPositions = new Vector2[2]
          {
            Input.GetTouch(0).position,
            Input.GetTouch(1).position
          };
          // The first two-finger frame only records positions, so the pinch starts from zero
          // change.
          if (!this.wasZoomingLastFrame)
          {
            this.lastZoomPositions = zoomPositions;
            this.wasZoomingLastFrame = true;
          }
          else
          {
            // Growth in finger spread, in pixels, times 0.01 shrinks the size: fingers moving 100
            // px further apart lower it by 1.
            this.ZoomCamera(Vector2.Distance(zoomPositions[0], zoomPositions[1]) - Vector2.Distance(this.lastZoomPositions[0], this.lastZoomPositions[1]), LocationCameraBehaviour.ZoomSpeedTouch);
            this.lastZoomPositions = zoomPositions;
          }
        }
      }
      else
      {
        Touch touch = Input.GetTouch(0);
        // After a pinch, the remaining finger becomes the pan finger and its position the start,
        // so the view does not jump.
        if (this.wasZoomingLastFrame)
        {
          this.lastPanPosition = (Vector3) touch.position;
          this.panFingerId = touch.fingerId;
        }
        this.wasZoomingLastFrame = false;
        if (touch.phase == TouchPhase.Began)
        {
          this.lastPanPosition = (Vector3) touch.position;
          this.panFingerId = touch.fingerId;
        }
        else
        {
          // Only moves of the finger that began the pan count.
          if (touch.fingerId != this.panFingerId || touch.phase != TouchPhase.Moved)
            return;
          this.PanCamera((Vector3) touch.position);
        }
      }
    }
  }

  /// <summary>
  /// Converts iso x, z to screen axes: (2, 1) gives (1, 1.5).
  /// </summary>
  private Vector2 Iso2Scr(float x, float z) => new Vector2(x - z, (float) (((double) x + (double) z) / 2.0));

  private void PanCamera(Vector3 newPos)
  {
    // The pixel drag is scaled by orthographicSize × 100 / pixelWidth, then by deltaTime, and
    // subtracted so the view follows the finger. At size 5 and 1000 px, a 10 px drag gives 5,
    // which at 1/60 s moves the target about 0.083.
    Vector2 delta = new Vector2(newPos.x - this.lastPanPosition.x, newPos.y - this.lastPanPosition.y) * this.GetComponent<Camera>().orthographicSize * 100f / (float) this.GetComponent<Camera>().pixelWidth;
    this.target -= new Vector3(delta.x, delta.y, 0.0f) * Time.deltaTime;
    if ((double) this.target.x < (double) this.minX)
      this.target.x = this.minX;
    if ((double) this.target.x > (double) this.maxX)
      this.target.x = this.maxX;
    if ((double) this.target.y < (double) this.minY)
      this.target.y = this.minY;
    if ((double) this.target.y > (double) this.maxY)
      this.target.y = this.maxY;
    this.lastPanPosition = newPos;
  }

  private void ZoomCamera(float offset, float speed)
  {
    // cameraMoved is set only for offsets larger than 0.1.
    if ((double) Mathf.Abs(offset) > 0.100000001490116)
      this.cameraMoved = true;
    Camera.main.orthographicSize -= offset * speed;
    if ((double) Camera.main.orthographicSize < (double) this.camMin)
      Camera.main.orthographicSize = this.camMin;
    if ((double) Camera.main.orthographicSize <= (double) this.camMax)
      return;
    Camera.main.orthographicSize = this.camMax;
  }
}
