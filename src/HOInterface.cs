/*
 * Drives the hidden-object game's on-screen interface: the item list or silhouettes, score, timer,
 * hint meter, zoom lens, tutorial tooltip and the popups for hits and misses. Awake publishes the
 * instance in the static gui field, and Start binds every child by path, so the named children
 * must exist. Each frame, Update slides the top and bottom panels in or out through offset,
 * advances time and the hint meter, follows the zoom lens and rebuilds the item panel whenever the
 * size of Player.player.items changes. LateUpdate then decides whether a left click was a miss,
 * using the bonusAdded flag that the other methods set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class HOInterface: MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so other scripts can reach this interface before any Start runs.
    /// </summary>
    public static HOInterface gui;

    Text timer;
    Text score;
    Text itemsleft;
    Button hintbutton;
    Button zoombutton;
    private Vector2 defaultScorePosition;
    Image hintbar;
    GameObject bonus;
    GameObject hint;
    GameObject wrong;
    GameObject hintDifference;

    GameObject differenceLabel;
    /// <summary>
    /// Six label slots; a label's GameObject name holds the item it shows, and an empty name marks
    /// a free slot.
    /// </summary>
    List<Text> items;
    /// <summary>
    /// Six silhouette slots, with the same name-as-key rule as items.
    /// </summary>
    List<Image> sil;

    /// <summary>
    /// The item count seen at the last UpdateItems, so Update can rebuild the panel only when the
    /// count changes.
    /// </summary>
    int prevItems = 0;
    float topOffset = 30.5f;
    float bottomOffset = 50.5f;
    /// <summary>
    /// Slide factor for the panels: 1 is fully off screen and 0 is fully shown; UpdatePanelPos
    /// turns it into positions.
    /// </summary>
    float offset;
    GameObject panel;
    GameObject timerpanel;
    GameObject scorepanel;
    GameObject tooltip;

    [HideInInspector]
    public bool disableWrong;
    /// <summary>
    /// Countdown in seconds; Update calls Zoom once when it passes zero, and Zoom resets it to 0.
    /// </summary>
    float autoZoom;
    [HideInInspector]
    public int gamemode;

    [HideInInspector]
    public GameObject differenceHOMask;
    [HideInInspector]
    public GameObject differenceHO;

    /// <summary>
    /// Set in scenes whose name contains "puzzle", so the first-visit tooltip is never shown there.
    /// </summary>
    bool disableTutorial;

    IEnumerator waitThenCallback(float time, UnityAction callback)
    {
        yield return new WaitForSeconds(time);
        callback();
    }

    /// <summary>
    /// Shuffles a copy of source by drawing random indices: each pick takes a random slot among the
    /// first count, then moves the last live element into that slot so it can still be drawn. For
    /// example, {a,b,c} with a pick of index 0 gives result {a} and list {c,b,c}, and only the
    /// first two are drawn next. The source array is left as it was.
    /// </summary>
    public static T[] Randomize<T>(T[] source)
    {
        var result = new List<T>();
        var list = new List<T>(source);
        for (var count = list.Count; count > 0; count--)
        {
            // The int Range excludes its upper bound, so indices run from 0 to count-1.
            var elementIndex = UnityEngine.Random.Range(0, count);
            result.Add(list[elementIndex]);
            list[elementIndex] = list[count - 1];
        }
        return result.ToArray();
    }

    /// <summary>
    /// Spawns a copy of the hidden "wrong" template at the pointer to mark a miss.
    /// </summary>
    public void AddWrong()
    {
        GameObject tap = Instantiate(wrong);
        tap.SetActive(true);
        tap.transform.position = Input.mousePosition;
        tap.transform.SetParent(transform);
    }

    /// <summary>
    /// Places the popup on the found object itself: it is parented to obj, centred on it and reset
    /// to unit scale.
    /// </summary>
    public void AddBonus(GameObject obj, int amount, string multiplier)
    {     
        GameObject tap = AddBonus(obj.transform.position, amount, multiplier);
        tap.transform.SetParent(obj.transform);
        tap.transform.localPosition = Vector3.zero;
        tap.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Adds amount to the player's score and shows a popup that destroys itself after 2 seconds.
    /// Setting bonusAdded stops LateUpdate from also marking this click as a miss.
    /// </summary>
    public GameObject AddBonus(Vector3 pos, int amount, string multiplier)
    {
        bonusAdded = true;
        Player.player.score += amount;

        GameObject tap = Instantiate(bonus);
        tap.SetActive(true);
        tap.transform.position = pos;
        tap.transform.SetParent(transform);

        // The label reads the multiplier text followed by the amount, for example "x2" and 50 give
        // "x250"; with an empty multiplier the label is hidden.
        tap.transform.Find("multiplier").GetComponent<Text>().text = multiplier + amount;
        tap.transform.Find("multiplier").gameObject.SetActive(multiplier != "");

        Destroy(tap, 2);

        return tap;
    }

    /// <summary>
    /// Binds the difference objects here, not in Start, so they exist as soon as gui is set.
    /// </summary>
    void Awake()
    {
        gui = this;

        differenceLabel = transform.Find("panel/difference").gameObject;
        differenceLabel.SetActive(false);

        differenceHO = transform.Find("differenceHO").gameObject;
        differenceHO.SetActive(false);

        differenceHOMask = transform.Find("differenceHOMask").gameObject;
        differenceHOMask.SetActive(false);
    }

    /// <summary>
    /// Finds each child by path, hides the templates and tooltip, and wires the buttons. It ends
    /// with UpdatePanelPos so the panels start off screen at offset 1.
    /// </summary>
    void Start()
    {
        if(SceneManager.GetActiveScene().name.Contains("puzzle"))
        {
            disableTutorial = true;
        }

        zoom = transform.Find("zoom").gameObject;
        zoom.gameObject.SetActive(false);

        bonus = transform.Find("bonus").gameObject;
        bonus.SetActive(false);

        wrong = transform.Find("wrong").gameObject;
        wrong.SetActive(false);

        hint = transform.Find("hintimage").gameObject;
        hint.SetActive(false);

        hintDifference = transform.Find("hintDifference").gameObject;
        hintDifference.SetActive(false);

        var pause = transform.Find("pause").gameObject;

        // Screens narrower than about 16:9 (for example 4:3, ratio 1.33) get a smaller pause
        // button moved left and down.
        if ((float)Camera.main.pixelWidth / (float)Camera.main.pixelHeight < 1.76f)
        {
            pause.transform.localScale *= 0.7f;
            pause.transform.localPosition -= Vector3.right * 40;
            pause.transform.localPosition += Vector3.down * 10;
        }
         
        pause.GetComponent<Button>().onClick.AddListener(delegate {
		    AudioManager.Sfx("button");
		    GameField.instance.options.Show ("ho");
        });

        // The zoom button is optional; in playmode 3 it is hidden.
        if (transform.Find("panel/zoombutton") != null)
        {
            zoombutton = transform.Find("panel/zoombutton").GetComponent<Button>();
            zoombutton.onClick.AddListener(delegate {
                Zoom();
                zoomUp = 1;
            });

            if (Player.player.playmode == 3)
            {
                zoombutton.gameObject.SetActive(false);
            }
        }
        
        hintbar = transform.Find("hint/hintreload").GetComponent<Image>();
        hintbutton = transform.Find("hint").GetComponent<Button>();
        hintbutton.onClick.AddListener(HintFnc);

        // The same narrow-screen check shrinks the hint button and moves it 120 units to the
        // right.
        if ((float)Camera.main.pixelWidth / (float)Camera.main.pixelHeight < 1.76f)
        {
            hintbutton.transform.localScale *= 0.7f;
            hintbutton.transform.localPosition += Vector3.right * 120;
        }

        tooltip = transform.Find("panel/tooltip").gameObject;
        tooltip.SetActive(false);

    
        timerpanel = transform.Find("time").gameObject;
        scorepanel = transform.Find("score").gameObject;
        defaultScorePosition = scorepanel.GetComponent<RectTransform>().anchoredPosition;


        panel = transform.Find("panel").gameObject;

        timer = transform.Find("time/text").GetComponent<Text>();
        score = transform.Find("score/text").GetComponent<Text>();
        itemsleft = transform.Find("panel/left").GetComponent<Text>();

        // Starting at 1 keeps the panels off screen until Update slides them in.
        offset = 1;

        timer.text = "";
        score.text = "";
        itemsleft.text = "";

        // Slots item1 to item6 are cleared and given empty names, so UpdateItems treats all six as
        // free.
        items = new List<Text>();
        for (int i = 1; i <= 6; ++i)
        {
            var t = transform.Find("panel/item" + i).GetComponent<Text>();
            t.text = "";
            t.name = "";
            items.Add(t);
        }

        sil = new List<Image>();
        for (int i = 1; i <= 6; ++i)
        {
            var s = transform.Find("panel/sil"+i).GetComponent<Image>();
            s.gameObject.SetActive(false);
            s.name = "";
            sil.Add(s);
        }

        UpdatePanelPos();

    }

    /// <summary>
    /// Closes the lens only when a lens copy exists; setting bonusAdded keeps the closing click
    /// from counting as a miss.
    /// </summary>
    void DisableZoom()
    {
        if (zoomscene != null)
        {
            Destroy(zoomscene);
            zoomscene = null;
            zoom.gameObject.SetActive(false);
            zoombutton.gameObject.SetActive(true);
            bonusAdded = true;
        }
    }

    /// <summary>
    /// Toggles the magnifier. Opening clones the current scene under the lens mask at 1.5 times its
    /// scale, turns off the clone's HiddenObjectScene and strips its buttons. Closing destroys the
    /// clone.
    /// </summary>
    void Zoom()
    {
        autoZoom = 0;

        AudioManager.Sfx("btn");
        if (zoom.activeSelf)
        {
            Destroy(zoomscene);
            zoomscene = null;
            zoom.gameObject.SetActive(false);
            zoombutton.gameObject.SetActive(true);
            bonusAdded = true;
        }
        else
        {
            zoom.SetActive(true);
            // The clone copies the scene as it is now, so objects found later still show in it
            // until the lens is rebuilt.
            zoomscene = Instantiate(HiddenObjectScene.ho.gameObject);
            zoomscene.GetComponent<HiddenObjectScene>().enabled = false;

            foreach (Transform child in zoomscene.transform)
            {
                if (child.GetComponent<Button>())
                {
                    Destroy(child.GetComponent<Button>());
                }
            }

            zoomscene.transform.SetParent(zoom.transform.Find("mask"));
            zoomscene.transform.localScale = HiddenObjectScene.ho.transform.localScale * 1.5f;
        }

    }

   
    /// <summary>
    /// Named scenes only reset the meter (and in solitaire add a joker), then return. Other scenes
    /// close the lens and point out one of the items currently listed.
    /// </summary>
    void HintFnc()
    {
        if (SceneManager.GetActiveScene().name == "puzzle_1")
        {
            Player.player.hint = 0;
            AudioManager.Sfx("hint");

            return;
        }

        if (SceneManager.GetActiveScene().name == "solitaire")
        {
            Player.player.hint = 0;
            AudioManager.Sfx("hint");
            Solitaire.instance.AddJoker(hintbutton.transform.position);

            return;
        }

        if (SceneManager.GetActiveScene().name == "puzzle_5")
        {
            Player.player.hint = 0;
            AudioManager.Sfx("hint");

            return;
        }

        if (SceneManager.GetActiveScene().name == "puzzle_3")
        {
            Player.player.hint = 0;
            AudioManager.Sfx("hint");

            return;
        }

        if (SceneManager.GetActiveScene().name == "puzzle_4")
        {
            Player.player.hint = 0;
        }

        if (SceneManager.GetActiveScene().name == "puzzle_2")
        {
            Player.player.hint = 0;
            AudioManager.Sfx("hint");

            return;
        }

        if (zoom.activeSelf)
        {

            Zoom();
        }

        // Only the first six items appear in the panel, so the hint picks among at most those;
        // with no items left nothing happens.
        var maxit = 6;

        if (maxit > Player.player.items.Count)
            maxit = Player.player.items.Count;

        if (maxit > 0)
        {
            if (Player.player.playmode != 3)
            {
				GameObject obj = Player.player.items[UnityEngine.Random.Range(0, maxit)];
                ShowHint(obj);
            } else
            {
                var obj = Player.player.items[UnityEngine.Random.Range(0, maxit)];
                ShowHint(obj);
                // In playmode 3 the matching object in the difference scene, found by name, is
                // also marked with the smaller difference marker.
                ShowHint(HiddenObjectScene.differenceHO.items.Find(delegate (GameObject o) { 
                    return o.name == obj.name;
                }), true);
            }

            AudioManager.Sfx("hint");
        }
    }

    /// <summary>
    /// Puts a marker over obj, sized from its texture: the larger side divided by 70. A 140x70
    /// texture gives scale 2, and a difference marker gets 0.7 of that, 1.4. Only a plain hint
    /// empties the hint meter.
    /// </summary>
    public void ShowHint(GameObject obj, bool difference = false)
    {
        if (!difference)
            Player.player.hint = 0;

        GameObject tap = Instantiate(difference ? hintDifference : hint);
        tap.SetActive(true);
        tap.transform.SetParent(obj.transform.parent);
        tap.transform.position = obj.transform.position;

		float sx = obj.GetComponent<Image>().sprite.texture.width;
		float sy = obj.GetComponent<Image>().sprite.texture.height;
		float size = (sx > sy ? sx : sy) / 70;
		tap.transform.localScale *= size;

        if (difference)
            tap.transform.localScale *= 0.7f;
    }


    /// <summary>
    /// Rebuilds the item panel from Player.player.items. First it frees slots whose item is gone,
    /// then it fills free slots with the first six items according to playmode, updates the
    /// remaining count and shows the win screen when none are left.
    /// </summary>
    void UpdateItems()
    {
        // Recording the count first stops Update from calling this again until the list changes.
        prevItems = Player.player.items.Count;

        int maxit = 6;

        if (maxit > Player.player.items.Count)
            maxit = Player.player.items.Count;

        for (int i = 0; i < 6; ++i)
        {
            if (Player.player.items.Find(delegate (GameObject item) { return items[i].name == item.name; }) == null)
            {
                items[i].text = "";
                items[i].name = "";
            }

            if (Player.player.items.Find(delegate (GameObject item) { return sil[i].name == item.name; }) == null)
            {
                sil[i].gameObject.SetActive(false);
                sil[i].name = "";
            }

        }

        // Playmodes 0, 2 and 4 show text names, and the silhouettes are hidden.
        if (Player.player.playmode == 0 || Player.player.playmode == 2 || Player.player.playmode == 4)
        {
            foreach (Text obj in items)
            {
                obj.gameObject.SetActive(true);
            }

            foreach (Image obj in sil)
            {
                obj.gameObject.SetActive(false);
            }

            for (int i = 0; i < maxit; ++i)
            {
                string name = Player.player.items[i].name;
            

                // Items already shown keep their slot, so a label does not move when another item
                // is found.
                if(items.Find(delegate (Text item) { return item.name == name; }) == null)
                {
                    // When all six slots are taken, the item waits for a free one.
                    Text obj = items.Find(delegate (Text item) { return item.name.Length == 0; });

                    if (obj != null)
                    {
                        obj.text = LocalizedString.Localize(SceneManager.GetActiveScene().name + "_" + name);

                        if (obj.text.Length > 0)
                        {
                            // Capitalises the first letter of the localized name, looked up as the
                            // scene name plus "_" plus the item name.
                            obj.text = obj.text.Substring(0, 1).ToUpper() + obj.text.Substring(1);
                        }

                        // Playmode 2 shuffles the letters inside each word but keeps word order
                        // and single spaces.
                        if (Player.player.playmode == 2)
                        {
                            string[] words = obj.text.Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries);
                            string wordsResult = "";
                            bool space = false;
                            foreach (string w in words)
                            {
                                if (space) {
                                    wordsResult += " ";
                                }

                                wordsResult += new string(Randomize(w.ToCharArray()));

                                space = true;
                            }
                            
                            obj.text = wordsResult;
                        }

                        obj.name = name;
                        // Playmode 4 mirrors the label horizontally; the others show it normally.
                        obj.transform.localScale = new Vector2(Player.player.playmode == 4 ? -1 : 1, 1);
                    }
                }
            }
        } else
        {
            // Playmode 1 shows silhouettes made from each item's own sprite.
            if (Player.player.playmode == 1)
            {
                foreach (Text obj in items)
                {
                    obj.gameObject.SetActive(false);
                }

                for (int i = 0; i < maxit; ++i)
                {
                    string name = Player.player.items[i].name;
                    if (sil.Find(delegate (Image item) { return item.name == name; }) == null)
                    {
                        Image obj = sil.Find(delegate (Image item) { return item.name.Length == 0; });

                        if (obj != null)
                        {
                            obj.name = name;
                            var sprite = Player.player.items[i].GetComponent<Image>().sprite;
                            obj.sprite = sprite;


                            float spriteSizeX = sprite.textureRect.width;
                            float spriteSizeY = sprite.textureRect.height;

                            // Keeps the sprite's aspect with the longer side at 1; a 50x100 sprite
                            // gives scale (0.5, 1).
                            if(spriteSizeX < spriteSizeY)
                            {
                                obj.transform.localScale = new Vector2(spriteSizeX / spriteSizeY, 1);
                            }
                            else
                            {
                                obj.transform.localScale = new Vector2(1, spriteSizeY / spriteSizeX);
                            }

                            obj.gameObject.SetActive(true);
                        }
                    }
                }

            } else {
                // Playmode 3 hides the names and shows the difference label.
                if (Player.player.playmode == 3)
                {
                    foreach (Text obj in items)
                    {
                        obj.gameObject.SetActive(false);
                    }

                    differenceLabel.SetActive(true);
                }
            }	
        }
    
        itemsleft.text = LocalizedString.Localize("itemsleft")+" "+Player.player.items.Count.ToString();

        // An empty list ends the level through the win screen.
        if(Player.player.items.Count == 0)
        {
            Win.instance.Show(1);
        }

    }
    /// <summary>
    /// Places the top panels and the bottom panel from offset, scaled to a 1080-pixel reference
    /// height. At 1080 pixels, offset 1 puts the top bar at y 1110.5 and the bottom panel at -50.5,
    /// both off screen; offset 0 gives 1049.5 and 50.5.
    /// </summary>
    void UpdatePanelPos()
    {
        float sy = Camera.main.pixelHeight / 1080f;
        var position = timerpanel.transform.position;
        position.y = (topOffset * offset * 2 - topOffset + 1080) * sy;
        timerpanel.transform.position = position;
        var position2 = scorepanel.transform.position;
        position2.y = (topOffset * offset * 2 - topOffset + 1080) * sy;
        scorepanel.transform.position = position2;
        var position3 = panel.transform.position;
        position3.y = (-bottomOffset * offset * 2 + bottomOffset) * sy;
        panel.transform.position = position3;

        // Runs only when Player.player.mode changes; since gamemode starts at 0, mode 0 keeps the
        // score panel where it was placed in the scene.
        if (gamemode != Player.player.mode)
        {
            gamemode = Player.player.mode;

            // From mode 2 up the score keeps its original x and the timer is shown; below that the
            // score moves to x 0 and the timer is hidden.
            Vector2 defaultPos = new Vector2(Player.player.mode >= 2 ? defaultScorePosition.x : 0, scorepanel.GetComponent<RectTransform>().anchoredPosition.y);
            scorepanel.GetComponent<RectTransform>().anchoredPosition = defaultPos;
            timerpanel.SetActive(Player.player.mode >= 2);
        }


    }

    /// <summary>
    /// Runs after Update, so tooltip dismissal, bonuses and zoom closing in the same frame have
    /// already set bonusAdded.
    /// </summary>
    void LateUpdate()
    {

        // A release counts only when the panels are fully in and the pointer is between 12% and
        // 95% of the screen height, which leaves out the bottom panel and the top bar.
        if (!tooltip.activeSelf && !disableWrong && !Player.player.pause && Input.GetMouseButtonUp(0) && Input.mousePosition.y > Camera.main.pixelHeight*0.12f && Input.mousePosition.y < Camera.main.pixelHeight*0.95f && offset == 0)
        {
            if(!bonusAdded)
                AddWrong();

            // After a hit with the lens open, closing and reopening rebuilds the clone so it shows
            // the current scene.
            if(bonusAdded && zoom.activeSelf)
            {
                Zoom();
                Zoom();
            }

            // Cleared on every counted click, so each bonus protects one click.
            bonusAdded = false;
        }

    }

    /// <summary>
    /// True when the current click already did something (a bonus, tooltip dismissal or zoom
    /// change), so it is not marked as a miss.
    /// </summary>
    bool bonusAdded;

    GameObject zoom;
    GameObject zoomscene;

    float zoomUp;

    /// <summary>
    /// The order matters: the lens closes before items refresh, and offset changes before
    /// UpdatePanelPos uses it at the end.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.W) && Backend.GetInt("Cheats", 0) == 1)
        {
            Win.instance.Show(0);
        }

        if (Player.player.playmode == 3 )
        {
            zoombutton.gameObject.SetActive(false);
        }

        // Fires Zoom once, on the frame the countdown reaches zero.
        if(autoZoom > 0)
        {
            autoZoom -= Time.deltaTime;

            if(autoZoom <= 0)
            {
                Zoom();
            }
        }

        

        // Pausing or right-clicking closes an open lens.
        if (Player.player.pause || Input.GetMouseButtonUp(1))
        {
            if (zoom.activeSelf)
            {
                Zoom();
            }
        }

        // Moves the lens with the pointer and shifts the 1.5x clone the other way, so the lens
        // shows the part of the scene under it. At 1920x1080 with the pointer at (960,540) the
        // clone sits at (0,0); the width term corrects for screens that are not 16:9.
        if (zoom.activeSelf && zoomscene != null)
        {

            Vector2 mousePos = Input.mousePosition;

            float sx = (float)Camera.main.pixelWidth / 1920;
            float sy = (float)Camera.main.pixelHeight / 1080;

            zoomscene.transform.localPosition = new Vector2(1440 - mousePos.x * 1.5f / sy + ((float)Camera.main.pixelWidth / sy - 1920) / 2 * 1.5f, 810 - mousePos.y * 1.5f / sy);
            zoom.transform.position = mousePos;
        }

        // Comparing counts is enough to notice items that were found or added.
        if (Player.player.items != null)
            if (prevItems != Player.player.items.Count)
            {
                UpdateItems();
            }
        

        if(Player.player.foundobjects.Count > 0)
        {
            foreach(Text item in items)
            {
                if(Player.player.foundobjects.Find(delegate(GameObject obj) { return obj.name == item.name; }) != null)
                {
                    // Shrinks found entries toward zero scale, removing twice the frame time's
                    // share of the current size each frame, so they fade out smoothly and never
                    // quite reach zero.
                    item.transform.localScale += (Vector3.zero - item.transform.localScale) * Time.deltaTime * 2;

                }
            }

            foreach (Image silhouette in sil)
            {
                if (Player.player.foundobjects.Find(delegate (GameObject obj) { return obj.name == silhouette.name; }) != null)
                {
                    silhouette.transform.localScale += (Vector3.zero - silhouette.transform.localScale) * Time.deltaTime * 2;
                }
            }
        }

        // Any click closes the tooltip, and the flag stops that click from being marked as a miss.
        if(tooltip.activeSelf)
        {
            if(Input.GetMouseButtonDown(0))
            {
                tooltip.gameObject.SetActive(false);
                bonusAdded = true;
            }
        }

        if (!Player.player.pause && !Win.instance.gameObject.activeSelf)
        {
            var oldOffset = offset;

            // At 2 per second the panels take half a second to slide fully in.
            offset -= Time.deltaTime * 2;

            // The tooltip opens only on the frame the slide finishes, once per player, since the
            // key is stored, and only in playmode 0.
            if(offset <= 0 && oldOffset > 0 && !disableTutorial)
            {
                if(!Backend.HasKey("tutorial_ho") && Player.player.playmode == 0)
                {
                    Backend.SetInt("tutorial_ho", 1);
                    tooltip.SetActive(true);
                    tooltip.transform.Find("text").GetComponent<Text>().text = LocalizedString.Localize("tutorial_ho");
                }
            }

            if (offset < 0)
                offset = 0;

            // Player time is kept in minutes.
            Player.player.time += Time.deltaTime / 60;

            if(!Backend.HasKey("SkipTime"))
            {
                Backend.SetInt("SkipTime", 60);
            }

            // The meter fills in SkipTime seconds, which is 60 unless it was stored otherwise, and
            // is capped at 1.
            Player.player.hint += Time.deltaTime / Backend.GetInt("SkipTime", 0);

            if (Player.player.name == "C H E A T S")
            {
                Player.player.hint += Time.deltaTime * 100;
            }

            if (Player.player.hint > 1)
                Player.player.hint = 1;

            hintbar.fillAmount = Player.player.hint;

            // The hint button is usable only when the meter is full.
            hintbutton.interactable = Player.player.hint == 1;

            var minutes = (int)Mathf.Floor(Player.player.playtime / 60);
            var seconds = (int)(Player.player.playtime % 60);
            timer.text = string.Format("{0:D2}:{1:D2}", minutes, seconds);

            // In the last 30 seconds the timer switches colour every half second; at 12.3 seconds
            // (int)(24.6) is even, so it is white, and at 12.7 it is 25, so it turns pink.
            timer.color = Player.player.playtime > 30 ? Color.white : (int)(Player.player.playtime * 2) % 2 == 0 ? Color.white : new UnityEngine.Color(1, 0.5f, 0.5f, 1);

            score.text = LocalizedString.Localize("score") + " " + Player.player.score.ToString();
        } else
        {
            // When paused or once the win screen is up, the panels slide back out, and the win
            // screen also fades the whole interface.
            offset += Time.deltaTime * 2;

            if(offset > 1)
                offset = 1;

            if(Win.instance.gameObject.activeSelf)
            {
                GetComponent<CanvasGroup>().alpha -= Time.deltaTime;
            }
        }

        UpdatePanelPos();


    }
}
