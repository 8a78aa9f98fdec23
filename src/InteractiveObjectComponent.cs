/*
 * Moves an isometric object to MovePoints, optionally turning an animated model child toward its
 * heading. Walk starts the _Walk coroutine. Without an animator it walks two legs: along the
 * dominant axis first, then to the point. _Walk follows waypoints from a NavigationComponent when
 * one exists, eases speed up, and runs the callback at the end. Update turns angle toward
 * targetAngle and applies it to the model.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using IsoTools;

public class InteractiveObjectComponent : MonoBehaviour
{
    private const string ACTION_ANIMATION_NAME = "Tap";

    private const int MAX_OFFSET_CLICK = 40;

    public Animator animator;

    public IsoObject isoObject;

    public bool fixObject;
    public Vector3 fixOffset;

    public float angle;

    Vector3 defaultPos;
    float defaultAngle;

    float targetAngle;

    /// <summary>
    /// The IsoObject comes from this object or its parent. defaultPos records the model's local
    /// position, which Update restores every frame.
    /// </summary>
    public void Awake()
    {
        if (animator == null)
            animator = GetComponentInChildren<Animator>();

        isoObject = GetComponent<IsoObject>();
        if (isoObject == null && transform.parent != null)
            isoObject = transform.parent.GetComponent<IsoObject>();

        if (animator != null)
            defaultPos = animator.transform.localPosition;
        targetAngle = angle;
        defaultAngle = angle;
    }

    public void Start()
    {

    }

    public bool FinishedRotation()
    {

        // Compares raw values, so 359 and 1 do not count as finished.
        return Mathf.Abs(targetAngle - angle) < 5;
    }

    /// <summary>
    /// Only "idle" and "right" are recognised, case-insensitively. Other states leave targetAngle
    /// unchanged.
    /// </summary>
    public void SetState(string state)
    {
        if (state.ToLower() == "idle")
        {
            targetAngle = 0;
        }
        if (state.ToLower() == "right")
        {
            targetAngle = 270;
        }
    }

    private IEnumerator _Walk(float speed, MovePoint point, System.Action action, Vector3 overrideTarget)
    {
        // With no point, the coroutine heads to overrideTarget.
        Vector3 target = (point == null) ? overrideTarget : point.GetComponent<IsoObject>().position;

        NavigationComponent nc = FindObjectOfType<NavigationComponent>();
        var path = null as LinkedList<PathNodeData>;
        float time = 0;

        float currentSpeed = 0f;

        if (nc != null)
        {
            // The first waypoint of the navigation path becomes the first target.
            path = nc.GetPath(isoObject.position, target);

            if (path != null && path.Count > 0)
            {
                target = nc.GetIsoPosition(new Vector2(path.First.Value.x, path.First.Value.y));
                path.RemoveFirst();
            }
        }

        if (animator != null)
        {
            Vector3 angleDir = target - isoObject.position;
            // Heading is measured from Vector3.left around the forward axis.
            targetAngle = Vector3.SignedAngle(angleDir, Vector3.left, Vector3.forward);
        }

        while (true)
        {
            // Speed factor is 0.2 while turning and 1 once within 5°. It is halved without an
            // animator, which gives 0.5 there because Update keeps targetAngle equal to angle.
            float speedFactor = 0.2f;
            if (FinishedRotation())
                speedFactor = 1;

            if (animator == null)
                speedFactor *= 0.5f;

            // Closes a 5 × deltaTime fraction of the gap each step. For example, speed 1, factor 1
            // and dt 0.02 take currentSpeed from 0 to 0.2 in one step.
            currentSpeed += (speed * 2 * speedFactor - currentSpeed) * Time.deltaTime * 5;

            isoObject.position =
                Vector3.MoveTowards(isoObject.position, target, currentSpeed * Time.deltaTime);

            time += Time.deltaTime;

            // A leg ends within 0.01 of the target. The walk also stops once 10 s have passed in
            // total, since time is never reset per leg, or when ScriptParser reports destroying.
            if ((isoObject.position - target).magnitude < 0.01f || time > 10 || ScriptParser.instance.IsDestroying())
            {
                //character reached the destination

                if (path == null || path.Count == 0)
                {
                    isoObject.position = target;
                    if (point!=null)
                        targetAngle = point.destRotation.eulerAngles.y - 180 - 45;
                    if (animator != null && point != null)
                    {
                        animator.transform.rotation = point.destRotation;
                    }
                    break;
                }
                else
                {
                    target = nc.GetIsoPosition(new Vector2(path.First.Value.x, path.First.Value.y));

                    Vector3 angleDir = target - isoObject.position;
                    targetAngle = Vector3.SignedAngle(angleDir, Vector3.left, Vector3.forward);

                    path.RemoveFirst();
                    if (ScriptParser.instance.IsDestroying())
                        break;
                    continue;
                }
            }

            yield return new WaitForFixedUpdate();
        }

        // The callback runs however the loop ended.
        action();
    }

    public void Walk(float speed, MovePoint point, System.Action action)
    {
        // If the walk cannot run, the callback fires at once.
        if (isoObject == null || point.GetComponent<IsoObject>() == null || !gameObject.activeSelf)
        {
            action();
            return;
        }

        StopCoroutine("_Walk");

        if (animator != null)
        {
            StartCoroutine(_Walk(speed, point, action, Vector3.zero));
        } else
        {
            Vector3 startPos = isoObject.position;
            Vector3 destPos = point.GetComponent<IsoObject>().position;
            // For example, start (0,0) and destination (5,2) first walk to (5,0), then to the
            // point.
            if (Mathf.Abs(startPos.x - destPos.x) > Mathf.Abs(startPos.y - destPos.y))
            {
                destPos.y = startPos.y;
            }
            else
            {
                destPos.x = startPos.x;
            }

            StartCoroutine(_Walk(speed, null, delegate
            {
                StartCoroutine(_Walk(speed, point, action, Vector3.zero));
            }, destPos));
        }
    }

    public void Move(MovePoint point, System.Action action)
    {
        if (isoObject == null)
        {
            action();
            return;
        }

        // Teleports. The callback runs only when the point has an IsoObject.
        if (point.GetComponent<IsoObject>() != null)
        {
            isoObject.position = point.GetComponent<IsoObject>().position;
            action();
        }
    }

    public void MoveTo(Vector3 pos)
    {
        isoObject.position = pos;
    }

    void Update()
    {
        if(animator != null) {
            animator.transform.localPosition = defaultPos;
            // The model's yaw is angle + 225, then it is tilted 20° about the x axis. fixObject
            // overrides the restored position.
            animator.transform.localEulerAngles = new Vector3(0f, angle + 180 + 45, 0f);
            animator.transform.rotation = Quaternion.AngleAxis(-20, -Vector3.left) * animator.transform.rotation;

            if(fixObject)
            {
                animator.transform.localPosition = fixOffset;
            }

            if(Mathf.Abs(targetAngle - angle) > 1)
            {
                // Turns at up to 200° per second along the shorter way.
                angle = Mathf.MoveTowardsAngle(angle, targetAngle, 200 * Time.deltaTime);
            }
        } else
        {
            // Without a model, the target follows angle, so rotation always counts as finished.
            targetAngle = angle;
        }
    }
}
