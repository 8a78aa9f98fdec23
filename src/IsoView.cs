/*
 * Holds an Animator, falling back in Awake to the first one found on this object or its children.
 */
using UnityEngine;


public class IsoView : MonoBehaviour
{
    public Animator animator;

    public void Awake()
    {
        if (animator == null)
            animator = GetComponentInChildren<Animator>();
    }
}
