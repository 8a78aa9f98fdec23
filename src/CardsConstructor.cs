/*
 * Builds card art by copying template children of this object. Awake looks the templates up by
 * name into fields and rank lists, then deactivates the holder so the templates stay hidden. Awake
 * must therefore run before CreateCard is first called. CreateCard stacks copies under a new root:
 * always the back, then either a suit symbol with large and small rank art for ids below 52, or a
 * single overlay for a few higher ids. Card.GenerateCard then parents the returned root under its
 * face.
 */
using System.Collections.Generic;
using UnityEngine;

public class CardsConstructor : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last instance to wake wins.
    /// </summary>
    public static CardsConstructor instance;
    private GameObject back;
    private GameObject joker;
    private GameObject hammer;
    private GameObject sword;
    private GameObject scarab;
    /// <summary>
    /// Each rank list holds 13 templates in the order ace, 2 to 10, jack, queen, king, so the index
    /// equals id % 13.
    /// </summary>
    private List<GameObject> black = new List<GameObject>();
    private List<GameObject> smblack = new List<GameObject>();
    private List<GameObject> red = new List<GameObject>();
    private List<GameObject> smred = new List<GameObject>();
    /// <summary>
    /// Suit order is hearts, clubs, diamonds, spades. CreateCard indexes this list with id / 13.
    /// </summary>
    private List<GameObject> suit = new List<GameObject>();

    void Awake()
    {
        instance = this;
        back = transform.Find("back").gameObject;
        scarab = transform.Find("scarab").gameObject;
        joker = transform.Find("!sp0").gameObject;
        hammer = transform.Find("!sp3").gameObject;
        sword = transform.Find("!sp8").gameObject;
        
        black.Add(transform.Find("ba").gameObject);
        for (int i = 2; i <= 10; i++)
        {
            black.Add(transform.Find("b" + i.ToString()).gameObject);
        }
        black.Add(transform.Find("bj").gameObject);
        black.Add(transform.Find("bq").gameObject);
        black.Add(transform.Find("bk").gameObject);    
        
        smblack.Add(transform.Find("sm_ba").gameObject);
        for (int i = 2; i <= 10; i++)
        {
            smblack.Add(transform.Find("sm_b" + i.ToString()).gameObject);
        }
        smblack.Add(transform.Find("sm_bj").gameObject);
        smblack.Add(transform.Find("sm_bq").gameObject);
        smblack.Add(transform.Find("sm_bk").gameObject);  
        
        red.Add(transform.Find("ra").gameObject);
        for (int i = 2; i <= 10; i++)
        {
            red.Add(transform.Find("r" + i.ToString()).gameObject);
        }
        red.Add(transform.Find("rj").gameObject);
        red.Add(transform.Find("rq").gameObject);
        red.Add(transform.Find("rk").gameObject);  
        
        smred.Add(transform.Find("sm_ra").gameObject);
        for (int i = 2; i <= 10; i++)
        {
            smred.Add(transform.Find("sm_r" + i.ToString()).gameObject);
        }
        smred.Add(transform.Find("sm_rj").gameObject);
        smred.Add(transform.Find("sm_rq").gameObject);
        smred.Add(transform.Find("sm_rk").gameObject);  
        
        suit.Add(transform.Find("hearts").gameObject);
        suit.Add(transform.Find("clubs").gameObject);
        suit.Add(transform.Find("diamonds").gameObject);
        suit.Add(transform.Find("spades").gameObject);
        // Hides the template holder. The templates keep their own active flags.
        gameObject.SetActive(false);
    }

    public GameObject CreateCard(int id)
    {
        // The new root is created at the scene root, and the caller re-parents it.
        var card = new GameObject();
        
        // The back copy is added first, so it is the lowest sibling under the root.
        var backCopy = Instantiate(back);
        backCopy.transform.SetParent(card.transform);
        // After re-parenting, each copy takes the template's local scale, position and rotation,
        // which reproduces the template's layout relative to the root.
        backCopy.transform.localScale = back.transform.localScale;
        backCopy.transform.localPosition = back.transform.localPosition;
        backCopy.transform.localEulerAngles = back.transform.localEulerAngles;

        if (id < 52)
        {

            // Example: id 27 gives value 1 (the 2) and suitIndex 2 (diamonds). 2 is even, so the
            // red art is used.
            var value = id % 13;
            var suitIndex = id / 13;
            // Odd suit indices, which are clubs and spades in this list order, use the black art.
            var isBlack = suitIndex % 2 > 0;
            
            {//face
                var prefab = Instantiate(this.suit[suitIndex]);
                prefab.transform.SetParent(card.transform);
                prefab.transform.localScale = this.suit[suitIndex].transform.localScale;
                prefab.transform.localPosition = this.suit[suitIndex].transform.localPosition;
                prefab.transform.localEulerAngles = this.suit[suitIndex].transform.localEulerAngles;
            }
            if (isBlack)
            {
                var prefab = Instantiate(this.black[value]);
                prefab.transform.SetParent(card.transform);
                prefab.transform.localScale = this.black[value].transform.localScale;
                prefab.transform.localPosition = this.black[value].transform.localPosition;
                prefab.transform.localEulerAngles = this.black[value].transform.localEulerAngles;
                // Adds a second, smaller rank template from the matching sm list.
                var prefab2 = Instantiate(this.smblack[value]);
                prefab2.transform.SetParent(card.transform);
                prefab2.transform.localScale = this.smblack[value].transform.localScale;
                prefab2.transform.localPosition = this.smblack[value].transform.localPosition;
                prefab2.transform.localEulerAngles = this.smblack[value].transform.localEulerAngles;
            }
            else
            {
                var prefab = Instantiate(this.red[value]);
                prefab.transform.SetParent(card.transform);
                prefab.transform.localScale = this.red[value].transform.localScale;
                prefab.transform.localPosition = this.red[value].transform.localPosition;
                prefab.transform.localEulerAngles = this.red[value].transform.localEulerAngles;
                var prefab2 = Instantiate(this.smred[value]);
                prefab2.transform.SetParent(card.transform);
                prefab2.transform.localScale = this.smred[value].transform.localScale;
                prefab2.transform.localPosition = this.smred[value].transform.localPosition;
                prefab2.transform.localEulerAngles = this.smred[value].transform.localEulerAngles;
            }
        }

        // Ids 52, 55, 60 and 65 each add one overlay. Any other id from 52 up gets only the back.
        if (id == 52)
        {
            var prefab = Instantiate(joker);
            prefab.transform.SetParent(card.transform);
            prefab.transform.localScale = joker.transform.localScale;
            prefab.transform.localPosition = joker.transform.localPosition;
            prefab.transform.localEulerAngles = joker.transform.localEulerAngles;
        }

        if (id == 65)
        {
            var prefab = Instantiate(scarab);
            prefab.transform.SetParent(card.transform);
            prefab.transform.localScale = scarab.transform.localScale;
            prefab.transform.localPosition = scarab.transform.localPosition;
            prefab.transform.localEulerAngles = scarab.transform.localEulerAngles;
        }

        if (id == 60)
        {
            var prefab = Instantiate(sword);
            prefab.transform.SetParent(card.transform);
            prefab.transform.localScale = sword.transform.localScale;
            prefab.transform.localPosition = sword.transform.localPosition;
            prefab.transform.localEulerAngles = sword.transform.localEulerAngles;
        }

        if (id == 55)
        {
            var prefab = Instantiate(hammer);
            prefab.transform.SetParent(card.transform);
            prefab.transform.localScale = hammer.transform.localScale;
            prefab.transform.localPosition = hammer.transform.localPosition;
            prefab.transform.localEulerAngles = hammer.transform.localEulerAngles;
        }

        return card;
    }
}
