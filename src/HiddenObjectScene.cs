/*
 * Builds a hidden-object round from the children of this transform. It picks up to a capped number
 * of them at random as clickable targets and supports one-finger panning and two-finger pinch
 * zoom. The first instance to start becomes the static ho and starts a new level in Player. In
 * playmode 3 that instance clones itself into a mask as differenceHO; the clone's own Start walks
 * the names the first instance registered in Player.player.items and fades one copy of each pair.
 * A click on a valid target awards points scaled by lastTimeObjectFound, which Update advances
 * each frame. CheckBounds runs after every pan and zoom.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class HiddenObjectScene : MonoBehaviour
{
    [HideInInspector]
    public List<GameObject> items = new List<GameObject>();

    /// <summary>
    /// Seconds since the previous find, or since Start. The click handler reads it to choose the
    /// bonus tier and then resets it to zero.
    /// </summary>
    private float lastTimeObjectFound;

    /// <summary>
    /// Only Moved events from this finger pan the scene. It is set on Began, or when a pinch drops
    /// back to one finger.
    /// </summary>
    private int panFingerId; // Touch mode only

    private Vector3 lastPanPosition;
    /// <summary>
    /// Both touch positions from the previous pinch frame. Their spread is compared with the
    /// current spread to get the zoom offset.
    /// </summary>
    private Vector2[] lastZoomPositions; // Touch mode only
    private bool wasZoomingLastFrame; // Touch mode only

    /// <summary>
    /// Multipliers applied to the zoom offset. With touch, fingers spreading 40 px farther apart
    /// add 40 × 0.005 = 0.2 to the scale.
    /// </summary>
    private static readonly float ZoomSpeedTouch = 0.005f;
    private static readonly float ZoomSpeedMouse = 0.5f;

    /// <summary>
    /// ho is the first scene instance to start. differenceHO is its playmode 3 clone, or a scene
    /// whose Start ran while ho already existed and differenceHO was unset.
    /// </summary>
    public static HiddenObjectScene ho;
    public static HiddenObjectScene differenceHO;

    /// <summary>
    /// Random horizontal shift in [-200, 200) applied to both copies in playmode 3, and copied to
    /// the clone so both use the same value.
    /// </summary>
    [HideInInspector]
    public float differenceOffsetX;

    /// <summary>
    /// One touch pans, two touches zoom, and any other count ends the pinch state. Input is ignored
    /// while Player.player.pause is set.
    /// </summary>
    void HandleTouch()
    {
        if (Player.player.pause)
            return;
        switch (Input.touchCount)
        {

            case 1:
                // If the finger is on the screen, move the object smoothly to the finger
                Touch touch = Input.GetTouch(0);
                // After a pinch ends, the remaining finger becomes the pan anchor, so its jump
                // from the pinch position does not move the scene.
                if (wasZoomingLastFrame)
                {
                    lastPanPosition = touch.position;
                    panFingerId = touch.fingerId;
                }
                wasZoomingLastFrame = false;
                if (touch.phase == TouchPhase.Began)
                {
                    lastPanPosition = touch.position;
                    panFingerId = touch.fingerId;
                }
                else if (touch.fingerId == panFingerId && touch.phase == TouchPhase.Moved)
                {
                    PanCamera(touch.position);
                }
                break;

            case 2:
                // Store both touches.
                Vector2[] newPositions = new Vector2[]{ Input.GetTouch(0).position, Input.GetTouch(1).position };
                // The first pinch frame only records positions, so zoom never uses a stale pair
                // from an earlier pinch.
                if (!wasZoomingLastFrame)
                {
                    lastZoomPositions = newPositions;
                    wasZoomingLastFrame = true;
                }
                else
                {
                    // Calculate the distance between touches and their position in the last frame
                    float newDistance = Vector2.Distance(newPositions[0], newPositions[1]);
                    float oldDistance = Vector2.Distance(lastZoomPositions[0], lastZoomPositions[1]);
                    // Positive when the fingers spread. For example, a spread going from 300 to
                    // 340 gives 40.
                    float offset = newDistance - oldDistance;

                    ZoomCamera(offset, ZoomSpeedTouch);

                    lastZoomPositions = newPositions;
                }
                break;

            default:
                wasZoomingLastFrame = false;
                break;
        }
    }

    /// <summary>
    /// Moves by the difference between successive touch positions, then stores the new position as
    /// the base for the next Moved event.
    /// </summary>
    void PanCamera(Vector3 newPos)
    {
        transform.position += newPos - lastPanPosition;
        lastPanPosition = newPos;
        CheckBounds();
    }

    void ZoomCamera(float offset, float speed)
    {
        float newScale = transform.localScale.x + (offset * speed);


        // Scale is kept in [1, 1.5]. For example, 1.4 + 0.2 = 1.6 becomes 1.5.
        if (newScale > 1.5f)
            newScale = 1.5f;

        if (newScale < 1f)
            newScale = 1f;


        // Assigning a Vector2 sets the z scale to 0.
        transform.localScale = new Vector2(newScale, newScale);
        CheckBounds();
    }

    /// <summary>
    /// Treats the scene as scale times the screen's pixel size and keeps its edges at or beyond the
    /// screen edges, so x ends in [pixelWidth − width/2, width/2]. With a 1920 px wide screen at
    /// scale 1.5, width is 2880 and x is limited to [480, 1440]. At scale 1 both bounds equal 960,
    /// which centres it.
    /// </summary>
    void CheckBounds()
    {
        float nx = transform.position.x;
        float ny = transform.position.y;

        float width = transform.localScale.x * Camera.main.pixelWidth;
        // The two 1080 factors cancel, so this is scale × pixelHeight.
        float height = transform.localScale.x * 1080 * Camera.main.pixelHeight / 1080;

        if (nx + width / 2 < Camera.main.pixelWidth)
        {
            nx = Camera.main.pixelWidth - width / 2;
        }

        if (nx - width / 2 > 0)
        {
            nx = width / 2;
        }

        if (ny + height / 2 < Camera.main.pixelHeight)
        {
        ny = Camera.main.pixelHeight - height / 2;
        }

        if (ny - height / 2 > 0)
        {
        ny = height / 2;
        }

        transform.position = new Vector2(nx,ny);
    }

    /// <summary>
    /// True while a primary scene instance exists.
    /// </summary>
    public static bool IsPlaying()
    {
        return ho != null;
    }

    private void OnDestroy()
    {
        // Only the primary clears the static, so destroying the clone does not end play.
        if (this == ho)
            ho = null;
    }

    void Start()
    {
        // Only the primary calls NewLevel, which replaces Player's item lists before any targets
        // are registered.
        if (ho == null)
            ho = this;
        
        lastTimeObjectFound = 0f;

        string name = SceneManager.GetActiveScene().name;
        if (ho == this)
            Player.player.NewLevel(name);
        List<GameObject> targets = new List<GameObject>();
        // Cap on placed targets. Cheat mode raises it to 100 and forces playmode 0.
        int size = 20; // Objects

        if (Player.player.name == "C H E A T S" || Backend.GetInt("Cheats", 0) == 1)
        {
            size = 100;
            Player.player.playmode = 0;
        }

        // Children are sorted here. "bg" is skipped. A name containing "shadow" is a shadow, and
        // it is hidden when no sibling matches its name with "_shadow" removed. Every other child
        // becomes a candidate.
        foreach(Transform t in transform)
        {
            if (t.name == "bg")
                continue;
            if (t.name.Contains("shadow"))
            {
                if (transform.Find(t.name.Replace("_shadow", "")) == null)
                {
                    Debug.Log("shadow object without object " + t.name);
                    t.gameObject.SetActive(false);
                }
            }
            else
            {
                targets.Add(t.gameObject);
            }
        }

        float viewWidth = 0f;
        // Runs once, on the primary in playmode 3. The clone is instantiated before the primary is
        // shifted, and its localPosition is then reset to zero under the mask.
        if (Player.player.playmode == 3 && ho == this && differenceHO == null)
        {
            differenceOffsetX = Random.Range(-200, 200);
            GameObject newbg = Instantiate(gameObject);
            newbg.transform.SetParent(HOInterface.gui.differenceHOMask.transform);
            newbg.transform.localPosition = Vector3.zero;
            newbg.transform.localScale = Vector3.one;

            // s converts pixels to a 1080-high reference, so cameraW is the screen width in those
            // units. For example, 2400×1080 gives s = 1 and cameraW = 2400.
            float s = 1080f / Camera.main.pixelHeight;
            float cameraW = Camera.main.pixelWidth * s;
            viewWidth = cameraW;

            // With cameraW 2400 the primary moves 600 left, plus the offset.
            gameObject.transform.localPosition += Vector3.left * cameraW / 4 + Vector3.left * differenceOffsetX;
            HOInterface.gui.differenceHOMask.SetActive(true);
            HOInterface.gui.differenceHO.SetActive(true);

            // With cameraW 2400, (960 − 1200)/2 = −120, so the clone moves net 135 right and then
            // left by the offset.
            newbg.transform.localPosition += Vector3.right * 15 + Vector3.left * ((960-cameraW/2)/2) + Vector3.left * differenceOffsetX;
            differenceHO = newbg.GetComponent<HiddenObjectScene>();
            differenceHO.differenceOffsetX = differenceOffsetX;
        }

        if (Player.player.playmode == 4 && ho == this)
        {
            // Playmode 4 mirrors the primary horizontally.
            transform.localScale = new Vector2(-transform.localScale.x, transform.localScale.y);
        }

        int placed = 0;

        // Counts pairs handled by the clone. It also caps the loop.
        int difId = 0;

        // Draws random candidates until none remain or a cap is reached.
        while (targets.Count > 0 && placed < size && difId < size)
        {
            GameObject ob = null;
            ob = targets[Random.Range(0, targets.Count)];

            if (Player.player.playmode == 3 && ho == this)
            {
                // Keeps only objects whose x minus the offset lies within ±viewWidth/5, which is
                // ±480 for viewWidth 2400. Others are destroyed with their shadow and do not count
                // as placed.
                if (ob.transform.localPosition.x - differenceOffsetX < -viewWidth / 5 || ob.transform.localPosition.x - differenceOffsetX > viewWidth / 5)
                {
                    Destroy(ob);
                    if(transform.Find(ob.name + "_shadow") != null)
                        Destroy(transform.Find(ob.name + "_shadow").gameObject);
                    targets.Remove(ob);
                    items.Remove(ob);
                    continue;
                }
            }

            if (Player.player.playmode == 0)
            {
                // Objects within 20 px of the left or right screen edge are dropped from targets.
                // They get no Button and are skipped by the final raycast-blocking loop.
                if (ob.transform.position.x < 20 || ob.transform.position.x > Camera.main.pixelWidth-20)
                {
                    targets.Remove(ob);
                    items.Remove(ob);
                    continue;
                }
            }

            // In the clone, the random pick is replaced by the candidate named like the difId-th
            // registered item. Random.Range(0,100) > 50 holds for 49 of 100 values; it fades the
            // primary's copy, otherwise the clone's copy. Fading sets near-zero alpha and hides
            // the shadow.
            if (differenceHO == this)
            {
                if (difId >= Player.player.items.Count)
                    break;
                ob = targets.Find(o => o.name == Player.player.items[difId].name);
                GameObject otherOb = ho.items.Find(o => o.name == ob.name);

                if (Random.Range(0, 100) > 50)
                {
                    otherOb.GetComponent<Image>().color = new Color(0, 0, 0, 0.01f);

                    if (ho.transform.Find(ob.name + "_shadow") != null)
                        ho.transform.Find(ob.name + "_shadow").gameObject.SetActive(false);
                }
                else
                {
                    ob.GetComponent<Image>().color = new Color(0, 0, 0, 0.01f);

                    if (transform.Find(ob.name + "_shadow") != null)
                        transform.Find(ob.name + "_shadow").gameObject.SetActive(false);
                }
                difId++;
            }

            // Removes whichever object was finally chosen. In the clone this is the name-matched
            // one, not the random draw.
            targets.Remove(ob);

            Transform shadow = transform.Find(ob.name + "_shadow");
            if (shadow != null)
            {
                // The shadow stops blocking raycasts, so clicks reach the object beneath it.
                shadow.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
            }

            Button b = ob.AddComponent<Button>();
            b.transition = Selectable.Transition.None;

            // Outside playmode 3 the body runs only if ob is one of the first six registered
            // items. In playmode 3 it runs when any registered item shares ob's name. Otherwise
            // the click does nothing.
            b.onClick.AddListener(delegate
            {
                for (int i = 0; i < Player.player.items.Count; i++)
                {
                    if (i >= 6 || Player.player.items[i] != ob)
                    {
                        if (Player.player.playmode != 3)
                            continue;
                        if (Player.player.items.Find(o => o.name == ob.name) == null)
                            continue;
                    }

                    // A clone click hints both copies and removes the matching registered item
                    // from the lists.
                    if (differenceHO == this)
                    {
                        GameObject otherOb = ho.items.Find(o => o.name == ob.name);
                        HOInterface.gui.ShowHint(otherOb);
                        HOInterface.gui.ShowHint(ob);
                        GameObject remOb = Player.player.items.Find(o => o.name == otherOb.name);
                        items.Remove(remOb);
                        Player.player.items.Remove(remOb);
                        Player.player.foundobjects.Remove(remOb);
                    }
                    // A primary click while a clone exists does the same using the clone's copy.
                    if (differenceHO != this && differenceHO != null)
                    {
                        GameObject otherOb = differenceHO.items.Find(o => o.name == ob.name);
                        HOInterface.gui.ShowHint(otherOb);
                        HOInterface.gui.ShowHint(ob);
                        GameObject remOb = Player.player.items.Find(o => o.name == otherOb.name);
                        items.Remove(remOb);
                        Player.player.items.Remove(remOb);
                        Player.player.foundobjects.Remove(remOb);
                    }

                    AudioManager.Sfx("found");

                    // Outside playmode 3 the found object loses its shadow and gets FoundObject.
                    if (Player.player.playmode != 3)
                    {
                        if (shadow != null)
                            Destroy(shadow.gameObject);
                        ob.AddComponent<FoundObject>();
                    }

                    // Disabling the button and its listeners stops a second click from scoring
                    // again.
                    b.enabled = false;
                    b.onClick.RemoveAllListeners();

                    float bonusMulti = 1;
                    string multiplier = "";
                    float value = 100;

                    // Under 4 s scores 150 with "1.5X ". Under 2 s the next check overrides this
                    // to 200 with "2 X ". Otherwise the score is 100.
                    if (lastTimeObjectFound < 4)
                    {
                        bonusMulti = 1.5f;
                        multiplier = "1.5X ";
                    }

                    if (lastTimeObjectFound < 2)
                    {
                        bonusMulti = 2f;
                        multiplier = "2 X ";
                    }

                    HOInterface.gui.AddBonus(ob,(int)(value*bonusMulti),multiplier);

                    lastTimeObjectFound = 0;
                    return;
                }
            });

            // Only non-clone instances register targets. The clone later reads that order through
            // difId.
            if (differenceHO != this)
                Player.player.items.Add(ob);

            items.Add(ob);

            placed++;

        }

        // Unpicked candidates and their shadows stop blocking raycasts, so clicks pass through
        // them.
        foreach(GameObject o in targets)
        {
            o.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
            Transform shadow = transform.Find(o.name + "_shadow");
            if (shadow != null)
            {
                shadow.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
            }
        }
    }

    
    // Update is called once per frame
    void Update()
    {
        // Read by the bonus tiers in the click handler.
        lastTimeObjectFound += Time.deltaTime;
    }
}
