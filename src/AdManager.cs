/*
 * Reports every placement as not ready, and ShowAd immediately calls any given callback with
 * false.
 */
using UnityEngine;
using UnityEngine.Events;


public class AdManager
{
    public static bool IsAdReady(string placement) {

        return false;
    }



    public static void ShowAd(string placement, UnityEngine.Events.UnityAction<bool> ev = null)
    {
        if (ev != null)
        {
            ev.Invoke(false);
        }
    }
}
