/*
 * Drives one playable card: its flip-and-travel animation, its obstacle overlays (grass, stone,
 * chains, and a padlock with a countdown) and its click handling. A click is checked with CanPlay,
 * which also asks Solitaire.instance. The card then either wobbles through Missed or is handed to
 * Solitaire.ClickCard. MoveTo either snaps the card at once or starts the Move coroutine, which
 * reports back through Solitaire.CardFinishedMoving. The shared moving flag keeps the animations
 * from overlapping and blocks play while any of them runs. Save and Restore copy the pose,
 * overlays and overlap list through a CardState so a layout can be put back later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Card : MonoBehaviour
{
    [HideInInspector] public int val;
    [HideInInspector] public int cardId;
    public Transform face;
    public Image back;
    public Image shadow;
    public Image fader;
    public GameObject padlock;
    public Text count;
    public GameObject grass;
    public GameObject stone;
    public GameObject chains;
    public Button btn;
    /// <summary>
    /// Cards lying on top of this one. While the list holds any entry, the card cannot be played,
    /// combo-unlocked or wobbled.
    /// </summary>
    [HideInInspector] public List<Card> overlap = new List<Card>();
    [HideInInspector] public List<int> overlapId = new List<int>();
    [HideInInspector] public bool defaultGrass;
    [HideInInspector] public bool defaultPadlock;
    [HideInInspector] public bool defaultChains;
    [HideInInspector] public bool defaultStone;
    /// <summary>
    /// Signed flip state: -1 shows the back and 1 shows the face. Move steps it between the two,
    /// and its absolute value squashes the card horizontally.
    /// </summary>
    private float scale;
    private float defaultRotation;
    /// <summary>
    /// Pose at the start of the latest MoveTo. While a move is running, Save stores this instead of
    /// the current pose, so a snapshot never captures a mid-flight position.
    /// </summary>
    private Vector3 defaultPosition;
    /// <summary>
    /// Padlock countdown, which SetLock clamps to at most 5.
    /// </summary>
    [HideInInspector] public int comboLock;
    /// <summary>
    /// Shown when this card is clicked, and hidden again when a move that re-parents at its end
    /// finishes.
    /// </summary>
    [HideInInspector] public Card cardToEnable;
    /// <summary>
    /// Every coroutine here sets this for its whole run. While it is set, CanPlay returns false and
    /// MoveTo ignores new animated moves.
    /// </summary>
    [HideInInspector] public bool moving;
    /// <summary>
    /// Parent to take on when the running Move ends. Only Restore sets it, and only for pile 2.
    /// </summary>
    private Transform setParentAtEndMove;
    /// <summary>
    /// Parent the card had before Restore re-parented it. Move animates under it and then clears
    /// it.
    /// </summary>
    private Transform defaultParent;

    private CanvasGroup cg;

    void Start()
    {
        defaultPosition = transform.localPosition;
        defaultRotation = transform.localEulerAngles.z;
        cg = GetComponent<CanvasGroup>();
    }
    
    /// <summary>
    /// Starts the card face down with no obstacles. Hide() snaps at once because now defaults to
    /// true.
    /// </summary>
    void Awake()
    {
        fader.gameObject.SetActive(false);
        shadow.gameObject.SetActive(false);
        Hide();
        SetLock(0);
        SetGrass(false);
        SetStone(false);
        SetChains(false);
        btn.onClick.AddListener(() =>
        {
            if(!CanPlay())
            {
                Missed();
                return;
            }
            // Clicks are ignored while Solitaire reports any card in motion.
            if (!Solitaire.instance.HasMovingCard())
            {
                if (cardToEnable != null)
                {
                    cardToEnable.gameObject.SetActive(true);
                }
                // If Solitaire refuses the card, the button stays enabled so it can be clicked
                // again.
                if (Solitaire.instance.ClickCard(this))
                {
                    btn.enabled = false;
                }
            }
        });
    }

    public bool CanPlay()
    {
        if (moving || overlap.Count > 0)
            return false;
        // Chains do not block play here. Grass, stone, a padlock, a covering card or Solitaire's
        // own rule do.
        if (defaultPadlock || defaultGrass || defaultStone || !Solitaire.instance.CanPlay(this)) 
        {
            return false;
        }
        return true;
    }

    public void Activate(bool b)
    {
        face.gameObject.GetComponent<Button>().enabled = b;
    }

    public void SetGrass(bool b)
    {
        defaultGrass = b;
        grass.SetActive(b);
    }

    public CardState Save(int pile)
    {
        var state = new CardState();
        state.pile = pile;
        state.enabledCard = btn.enabled;
        state.self = this;
        state.active = gameObject.activeSelf;
        state.parent = transform.parent;
        state.position = transform.localPosition;
        state.rotation = transform.localEulerAngles.z;
        // During a move, defaultPosition and defaultRotation still hold the pose from when the
        // move began.
        if (moving)
        {
            state.position = defaultPosition;
            state.rotation = defaultRotation;
        }
        state.siblingIndex = transform.GetSiblingIndex();
        state.visible = scale > 0;
        state.chains = defaultChains;
        state.grass = defaultGrass;
        state.stone = defaultStone;
        state.padlock = comboLock;
        // A new list is built so later changes to overlap leave the snapshot alone. The Card
        // references inside it are shared.
        state.overlap = new List<Card>();
        foreach (var o in overlap)
        {
            state.overlap.Add(o);
        }
        return state;
    }
    
    public void Restore(CardState state)
    {
        StopAllCoroutines();
        moving = false;
        // Card id 65 keeps its current active state on restore.
        if(cardId != 65)
            gameObject.SetActive(state.active);
        btn.enabled = state.enabledCard;
        // The current parent is kept so a pile-2 move can animate under it before re-parenting at
        // the end.
        defaultParent = transform.parent;
        transform.SetParent(state.parent);
        transform.localScale = Vector3.one;
        var wasVisible = scale > 0;
        var instant = !gameObject.activeSelf;
        if (state.pile == 2)
        {
            setParentAtEndMove = state.parent;
        }

        // Small differences snap instead of animating. For example, a 0.5 degree turn, unchanged
        // visibility and a 0.3 unit shift are all under their thresholds of 1, so the restore is
        // instant. MoveTo then clears setParentAtEndMove, so the card stays under state.parent.
        if (Mathf.Abs(state.rotation - transform.localEulerAngles.z) < 1 && state.visible == wasVisible)
        {
            if ((state.position - transform.localPosition).magnitude < 1)
            {
                instant = true;
            }
        }
        if(!gameObject.activeSelf)
            instant = true;
        MoveTo( state.position, state.rotation, state.visible, instant);
        SetChains(state.chains);
        SetGrass(state.grass);
        SetStone(state.stone);
        SetLock(state.padlock);
        
        // Copied for the same reason as in Save, so one snapshot can be restored more than once.
        overlap = new List<Card>();
        foreach (var o in state.overlap)
        {
            overlap.Add(o);
        }
    }

    public void RemoveStone()
    {
        SetStone(false);
    }

    public void RemoveGrass()
    {
        // Calling MoveTo with the current pose and show set to true re-applies overlay visibility
        // through a short flip animation. The call is ignored if a move is already running.
        SetGrass(false);
        MoveTo(transform.localPosition, transform.localEulerAngles.z, true, false);
    }

    public void RemoveChains()
    {
        SetChains(false);
        MoveTo(transform.localPosition, transform.localEulerAngles.z, true, false);
    }

    public void SetCombo(int c)
    {
        // Does nothing while the card is animating, inactive or covered, or when its padlock is
        // hidden.
        if (moving || !padlock.activeSelf || !gameObject.activeSelf || overlap.Count > 0)
            return;
        // This pulse sets moving for about 0.67 s, which blocks play in the meantime.
        StartCoroutine(Scale(padlock.transform));
        // c is counted against comboLock without changing it. With comboLock 3, c = 1 shows 2 and
        // c = 3 unlocks.
        if (comboLock -c > 0)
        {
            count.text = (comboLock - c).ToString();
        }
        else
        {
            AudioManager.Sfx("unlock");
            count.text = "0";
            // The clone first takes the padlock's local pose and is then moved to the card's
            // parent. Because SetParent keeps the world position by default, the clone falls from
            // where the padlock was while the card's own padlock is removed.
            var instance = Instantiate(padlock);
            instance.transform.SetParent(padlock.transform.parent);
            instance.transform.localScale = padlock.transform.localScale;
            instance.transform.localPosition = padlock.transform.localPosition;
            instance.transform.localEulerAngles = padlock.transform.localEulerAngles;
            instance.transform.SetParent(transform.parent);
            instance.AddComponent<FallingObject>();
            RemoveLock();
        }
    }

    private IEnumerator Scale(Transform target)
    {
        moving = true;
        var t = 0f;
        var defaultScale = target.localScale;
        while (t < 1)
        {
            // t reaches 1 after about 0.67 s. The sine bump peaks at 10% larger when t is 0.5.
            t += Time.deltaTime * 1.5f;
            target.localScale = defaultScale * (1 + Mathf.Sin(t * Mathf.PI) * 0.1f);
            yield return new WaitForFixedUpdate();
        }

        moving = false;
    }

    public void RemoveLock()
    {
        SetLock(0);
        MoveTo(transform.localPosition, transform.localEulerAngles.z, true, false);
    }

    public void SetStone(bool b)
    {
        defaultStone = b;
        stone.SetActive(b);
    }
    
    public void SetChains(bool b)
    {
        defaultChains = b;
        chains.SetActive(b);
    }

    public bool IsVisible()
    {
        return scale > 0;
    }

    public void SetLock(int c)
    {
        comboLock = c;
        if (comboLock > 5)
            comboLock = 5;
        defaultPadlock = c > 0;
        padlock.SetActive(c > 0);
        count.text = comboLock.ToString();
    }

    public void Hide(bool now = true)
    {
        MoveTo(transform.localPosition, transform.localEulerAngles.z, false, now);
    }

    public void Show(bool now = true)
    {
        // Already fully face up, so no flip is started.
        if (scale == 1)
            return;
        MoveTo(transform.localPosition, transform.localEulerAngles.z, true, now);
    }

    public void Shrink()
    {
        StartCoroutine(ShrinkNow());
    }

    IEnumerator ShrinkNow()
    {
        // Shrinks by 4 units of vector length per second. From unit scale (length about 1.73) this
        // takes about 0.41 s, after which the card is deactivated.
        while (transform.localScale.magnitude > 0.1f)
        {
            transform.localScale = Vector3.MoveTowards(transform.localScale, Vector3.zero, Time.deltaTime * 4);
            yield return new WaitForFixedUpdate();
        }

        gameObject.SetActive(false);
    }

    public void MoveTo(Vector3 pos, float angle, bool show, bool now, int score = 0, bool removeAtEnd = false)
    {
        // Recorded before any move so Save can fall back to this pose while the card is moving.
        defaultPosition = transform.localPosition;
        defaultRotation = transform.localEulerAngles.z;
        
        // An inactive object cannot run coroutines, so an inactive card is always snapped.
        if (now || !gameObject.activeSelf)
        {
            setParentAtEndMove = null;
            transform.localPosition = pos;
            scale = show ? 1 : -1;
            back.gameObject.SetActive(!show);
            face.gameObject.SetActive(show);
            chains.SetActive(scale > 0 && defaultChains);
            stone.SetActive(scale > 0 && defaultStone);
            grass.SetActive(scale > 0 && defaultGrass);
            padlock.SetActive(scale > 0 && defaultPadlock);
            return;
        }
        
        // A second animated request during a move is dropped, not queued.
        if(!moving)
            StartCoroutine(Move(pos, angle, show, score, removeAtEnd));
    }

    IEnumerator Move(Vector3 pos, float angle, bool show, int score = 0, bool removeAtEnd = false)
    {
        // Only Restore sets this. pos is given in the new parent's space, so it is converted
        // through world space into the old parent's space for the animation.
        if (setParentAtEndMove != null)
        {
            var globalPos = transform.parent.TransformPoint(pos);
            transform.SetParent(defaultParent);
            pos = defaultParent.transform.InverseTransformPoint(globalPos);
        }
        moving = true;
        var t = 0f;
        var defAngle = transform.localEulerAngles.z;
        var defPos = transform.localPosition;
        shadow.gameObject.SetActive(true);

        float dist = (pos - defPos).magnitude;

        while (t < 1f)
        {
            // scale moves at 4 per second, so a full flip from -1 to 1 takes 0.5 s. The back and
            // face swap when scale crosses 0.
            scale += Time.deltaTime * (show ? 1 : -1) * 4; 
            if (scale < -1)
                scale = -1;
            if (scale > 1)
                scale = 1;

            // The rate falls from 2.6 to 1.3 per second as t grows, which eases the move out. The
            // whole move lasts about 0.53 s.
            t += Time.deltaTime * (2 - t) * 1.3f;
            if (removeAtEnd)
            {
                cg.alpha = 1 - t;
            }
            if (t > 1)
                t = 1;
            // k peaks at t = 0.5, when the card is lifted by 0.4 of the travel distance and grows
            // 10%. For a 100-unit move that means 40 units up.
            var k = Mathf.Sin(t * Mathf.PI);
            back.gameObject.SetActive(scale < 0);
            face.gameObject.SetActive(scale > 0);
            chains.SetActive(scale > 0 && defaultChains);
            stone.SetActive(scale > 0 && defaultStone);
            grass.SetActive(scale > 0 && defaultGrass);
            padlock.SetActive(scale > 0 && defaultPadlock);
            transform.localScale = new Vector2(Mathf.Abs(scale), 1) * (1 + k * 0.1f);
            // When horizontal travel exceeds 10 units, the card tilts up to 20 degrees about Y
            // according to the direction of travel. Removal moves get no tilt.
            float swingY = 0;
            if (defPos.x - pos.x > 10f)
                swingY = 20f;
            if (defPos.x - pos.x < -10f)
                swingY = -20f;
            if (removeAtEnd)
                swingY = 0;
            float swingX = 20;
            if (removeAtEnd)
                swingX = 0;
            
            transform.localEulerAngles =new Vector3(-Mathf.Sin(t * Mathf.PI) * swingX, -Mathf.Sin(t * Mathf.PI) * swingY, (angle-defAngle) * t + defAngle);
            transform.localPosition = (pos - defPos) * t + defPos + Vector3.up * k * dist * 0.4f;
            shadow.transform.position = transform.position - Vector3.up * k * dist * 0.001f;
            // shade is 1 at scale ±1 and 0.5 at scale 0. Mid-flip, the face is therefore darkened
            // by up to half and the back greyed to 0.5.
            var shade = (1 - Mathf.Sin(((scale+1) / 2) * Mathf.PI)) * 0.5f + 0.5f;
            var shadowAlpha = 0.2f;
            // The shadow's alpha of 0.2 fades to 0 over the last fifth of t.
            if (t > 0.8f)
            {
                shadowAlpha *= (1 - t) / 0.2f;
            }
            shadow.color = new Color(0, 0, 0, shadowAlpha);
            
            if (scale > 0)
            {
                fader.color = new Color(0, 0, 0, 1 - shade);
                fader.gameObject.SetActive(shade < 1);
            }
            else
            {
                back.color = new Color(shade, shade, shade);
                fader.gameObject.SetActive(false);
            }

            yield return new WaitForFixedUpdate();
        }

        fader.gameObject.SetActive(false);
        shadow.gameObject.SetActive(false);
        shadow.transform.position = transform.position;
        // Wraps the target angle into the 0 to 360 range before the final snap.
        while (angle < 0)
            angle += 360;
        while (angle > 360)
            angle -= 360;
        
        transform.localEulerAngles = new Vector3(0, 0, angle);
        transform.localPosition = pos;
        scale = show ? 1 : -1;
        back.gameObject.SetActive(!show);
        face.gameObject.SetActive(show);
        // The deferred pile-2 re-parent happens only after the animation ends.
        if (setParentAtEndMove != null)
        {
            transform.SetParent(setParentAtEndMove);
            if (cardToEnable != null)
            {
                cardToEnable.gameObject.SetActive(false);
            }
        }

        setParentAtEndMove = null;
        defaultParent = null;
        // moving is still true during this callback and is cleared only after it returns.
        Solitaire.instance.CardFinishedMoving(this);
        moving = false;
    }

    public void GenerateCard(int id)
    {
        var art = CardsConstructor.instance.CreateCard(id);
        // Art from CardsConstructor is placed at the face's origin with neutral scale and
        // rotation.
        art.transform.SetParent(face);
        art.transform.localPosition = Vector3.zero;
        art.transform.localScale = Vector3.one;
        art.transform.localEulerAngles = Vector3.zero;
    }

    public void Missed()
    {
        // No wobble for moving, covered or inactive cards, or for ids 52 and above.
        if (moving || overlap.Count > 0 || !gameObject.activeSelf || cardId >= 52)
            return;
        StartCoroutine(WrongCard());
    }

    IEnumerator WrongCard()
    {
        moving = true;
        var t = 0f;
        var defAngle = transform.localEulerAngles.z;
        while (t < 1f)
        {
            // Lasts 0.5 s. One full sine cycle swings the Z angle up to 10 degrees each way and
            // ends back at the starting angle.
            t += Time.deltaTime * 2f;
            if (t > 1)
                t = 1;
            var k = Mathf.Sin(t * Mathf.PI * 2f);
            transform.localEulerAngles = new Vector3(0, 0, defAngle + 10f * k);
            yield return new WaitForFixedUpdate();
        }

        moving = false;
    }
}
