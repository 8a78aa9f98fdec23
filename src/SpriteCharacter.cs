/*
 * Keeps per-character progress in Backend under keys built from the object's name (_exp, _order,
 * _max, _unlock). It also reads board-specific remote settings keyed by boardConfig plus prefix.
 * Awake and Start settle the order cap, extra orders, order tiles and reward multiplier. The other
 * methods derive level, progress and prices from stored experience through the GetExpForLvl table.
 * Non-collectable characters count completed orders locally, while collectable ones pass
 * completion to the current ScriptParser mission and take their next order from its action cost.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpriteCharacter : MonoBehaviour
{
    public string prefix;
    public bool collectable;
    public bool legendary;
    public float multiplier = 3f;
    public string currency = "star";
    public int maxOrders;
    public int addOrders;
    public Sprite avatar;
    public int location = 0;
    public Tile[] orders;
    public bool loopBack = false;
    public bool disableFlip = false;
    public Sprite[] idle;
    public Sprite[] happy;
    public string card;

    public void Awake()
    {
        // A saved cap replaces the inspector value.
        if (Backend.HasKey(name + "_max"))
            maxOrders = Backend.GetInt(name + "_max", 0);

        // If more orders are already completed than the cap allows, the cap becomes one above the
        // count and is saved. For example, a cap of 5 with 7 stored orders becomes 8.
        if (maxOrders > 0 && Backend.GetInt(name + "_order", 0) > maxOrders)
        {
            maxOrders = Backend.GetInt(name + "_order", 0) + 1;
            Backend.SetInt(name + "_max", maxOrders);
        }
    }

    void Start()
    {
        // Remote overrides apply only when GameField.instance exists.
        if (GameField.instance != null)
        {
            // The remote value is read only when addOrders starts positive; after this step every
            // collectable has at least one.
            if (addOrders > 0 && collectable && !string.IsNullOrEmpty(prefix))
                addOrders = Backend.RemoteGetInt(GameField.instance.boardConfig + prefix + "_add", addOrders);
            if (collectable && addOrders <= 0)
                addOrders = 1;
            if (maxOrders > 0 && collectable && !string.IsNullOrEmpty(prefix))
            {
                int max = Backend.RemoteGetInt(GameField.instance.boardConfig + prefix + "_max", maxOrders);
                // The remote cap can only raise the cap, never lower it.
                if (max > maxOrders)
                {
                    maxOrders = max;
                    Backend.SetInt(name + "_max", maxOrders);
                }
            }
            if (collectable && !string.IsNullOrEmpty(prefix) && !string.IsNullOrEmpty(Backend.RemoteGetString(GameField.instance.boardConfig + prefix + "_orders", "")))
            {
                string[] orderNames = Backend.RemoteGetString(GameField.instance.boardConfig + prefix + "_orders", "").Split(new[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);

                if (orderNames.Length > 0)
                {
                    Tile[] newOrders = new Tile[orderNames.Length];
                    // Each remote name maps to a tile. An unknown name falls back to the inspector
                    // tile at the same index, or to set_1_3 past the end of that list.
                    for (int i = 0; i < orderNames.Length; i++)
                    {
                        Tile t = GameField.instance.FindTile(orderNames[i]);
                        if (t == null)
                        {
                            if (i >= orders.Length)
                            {
                                t = GameField.instance.FindTile("set_1_3");
                            }
                            else
                                t = orders[i];
                        }
                        newOrders[i] = t;
                    }
                    orders = newOrders;
                }
            }
            if (collectable && !legendary)
            {
                float mult = 3f;
                // A failed parse leaves multiplier unchanged; when the key is absent, the default
                // string sets 3 here and 5 for legendary characters below.
                if (float.TryParse(Backend.RemoteGetString(GameField.instance.boardConfig + "CollectableFactor", mult.ToString()), out mult))
                    multiplier = mult;
            }
            if (collectable && legendary)
            {
                float mult = 5f;
                if (float.TryParse(Backend.RemoteGetString(GameField.instance.boardConfig + "LegendaryFactor", mult.ToString()), out mult))
                    multiplier = mult;
            }
        }
    }

    /// <summary>
    /// Fraction of the way through the current level. For example, 12 exp is level 3 (10 to 15),
    /// giving (12 - 10) / 5 = 0.4.
    /// </summary>
    public float GetExpProgress()
    {
        int lvl = GetLvl();
        int exp = Backend.GetInt(name + "_exp", 0);
        int expForLvl = GetExpForLvl(lvl);
        int expForNextLvl = GetExpForLvl(lvl + 1);
        return (float)(exp - expForLvl) / (float)(expForNextLvl - expForLvl);
    }

    public int GetLevelupExp()
    {
        return GetExpForLvl(GetLvl() + 1) - GetExp();
    }

    /// <summary>
    /// Sets experience exactly to the next level's threshold. At 12 exp, a = 10, b = 5 and c = 2,
    /// so 3 is added and the character reaches level 4.
    /// </summary>
    public void LevelupNoPlates()
    {
        int a = GetExpForLvl(GetLvl());
        int b = GetExpForLvl(GetLvl() + 1) - a;
        int c = GetExp() - a;
        Backend.SetInt(name + "_exp", Backend.GetInt(name + "_exp", 0) + b - c);
    }

    public int GetLevelupPrice()
    {
        int a = GetExpForLvl(GetLvl());
        int b = GetExpForLvl(GetLvl() + 1) - a;
        int c = GetExp() - a;
        // The missing experience (b - c) is scaled by chest price, this character's multiplier and
        // the legendary or collectable level-up factor, then divided by 100.
        return (int)((b - c) * Backend.ChestPrice * multiplier * (legendary ? Backend.LegendaryLevelupFactor : Backend.CollectableLevelupFactor) / 100f);
    }

    public float GetRewardMultiplier()
    {
        if (!collectable)
            return 1f;
        if (legendary)
            return GetLvl() + multiplier;
        return GetLvl() + multiplier;
    }

    /// <summary>
    /// Cumulative experience needed to reach a level. A table covers levels up to 6 (40), then each
    /// level adds 15: level 7 needs 55 and level 8 needs 70.
    /// </summary>
    public int GetExpForLvl(int lvl)
    {
        if (lvl == 0)
            return 0;
        if (lvl == 1)
            return 2;
        if (lvl == 2)
            return 5;
        if (lvl == 3)
            return 10;
        if (lvl == 4)
            return 15;
        if (lvl == 5)
            return 25;
        if (lvl == 6)
            return 40;
        return (lvl - 3) * 15 - 5;
    }

    public void AddExp(int amount)
    {
        // Negative amounts subtract experience, but the stored total is clamped at 0.
        int exp = Backend.GetInt(name + "_exp", 0) + amount;
        if (exp < 0)
            exp = 0;
        Backend.SetInt(name + "_exp", exp);
    }

    public int GetExp()
    {
        return Backend.GetInt(name + "_exp", 0);
    }

    public int GetLvl()
    {
        if (!collectable)
            return 0;
        int lvl = 0;
        int exp = Backend.GetInt(name + "_exp", 0);
        // Climbs from level 0 until exp lies in [threshold(lvl), threshold(lvl+1)). The thresholds
        // keep rising, so this ends for any exp of 0 or more.
        while (true)
        {
            int a = GetExpForLvl(lvl);
            int b = GetExpForLvl(lvl + 1);
            if (exp >= a && exp < b)
                break;
            lvl++;
        }
        return lvl;
    }

    public void CompleteOrder()
    {
        if (!collectable)
        {
            Backend.SetInt(name + "_order", Backend.GetInt(name + "_order", 0) + 1);
        }
        else
        {
            ScriptParser.instance.CompleteMission();
        }
    }

    public void AddMoreOrders(int c)
    {
        maxOrders += c;
        Backend.SetInt(name + "_max", maxOrders);
    }

    public int GetRemainingOrders()
    {
        // Only collectables with a positive cap are limited; all others report int.MaxValue.
        if (collectable && maxOrders > 0)
            return maxOrders - Backend.GetInt(name + "_order", 0);
        return int.MaxValue;
    }

    public bool Unlocked()
    {
        return Backend.GetInt(name + "_unlock", 0) == 1;
    }

    public bool CollectableAndAvailable()
    {
        return collectable && Unlocked() && !legendary;
    }

    public bool CanOrder()
    {
        return true;
    }

    public void Unlock()
    {
        Backend.SetInt(name + "_unlock", 1);
    }

    public Tile[] GetNextOrder()
    {
        if (!collectable)
            return null;
        // Returns null for non-collectables or when there is no mission action cost; names
        // FindTile cannot resolve are dropped.
        string[] nextActions = ScriptParser.instance.GetCurrentMissionActionCost();
        if (nextActions == null)
            return null;
        List<Tile> result = new List<Tile>();
        for (int i = 0; i < nextActions.Length; i++)
        {
            Tile t = GameField.instance.FindTile(nextActions[i]);
            if (t != null)
                result.Add(t);
        }
        return result.ToArray();
    }

    void Update()
    {
    }
}
