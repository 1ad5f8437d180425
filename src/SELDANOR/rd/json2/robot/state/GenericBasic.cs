/*
 * Read-only typed view over a JSON dictionary of facility state: levels, flags, level-up costs,
 * plant crystal and coin values, and gold. Each property reads its one key through JSONSupport's
 * getInt or getLong on every access, and nothing is cached.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RS
{
  public class GenericBasic : JSONSupport
  {
    public GenericBasic(Dictionary<string,object> json)
    {
      // Keeps the dictionary reference itself, so later changes to that dictionary show through
      // the properties.
      base.m_dict = json;
    }


    public int Barracks
    {
      get
      {
        return getInt("barracks");
      }
    }    


    public int barracksFlg
    {
      get
      {
        return getInt("barracksFlg");
      }
    }    


    public long barracksLvCost
    {
      get
      {
        return getLong("barracksLvCost");
      }
    }    


    public int Plant
    {
      get
      {
        return getInt("plant");
      }
    }    


    public int plantFlg
    {
      get
      {
        return getInt("plantFlg");
      }
    }    


    public long plantLvcost
    {
      get
      {
        // The key is spelled plantLvcost with a lowercase c, unlike barracksLvCost and
        // defenseLvCost, and it must match the JSON key exactly.
        return getLong("plantLvcost");
      }
    }    


    public int Defense
    {
      get
      {
        return getInt("defense");
      }
    }    


    public int defenseFlg
    {
      get
      {
        return getInt("defenseFlg");
      }
    }    


    public long defenseLvCost
    {
      get
      {
        return getLong("defenseLvCost");
      }
    }    


    public int plantCrystal
    {
      get
      {
        return getInt("plantCrystal");
      }
    }    


    /// <summary>
    /// Unlike the other Flg values, this one is read as a long.
    /// </summary>
    public long plantCrystalFlg
    {
      get
      {
        return getLong("plantCrystalFlg");
      }
    }    


    public long plantCoin
    {
      get
      {
        return getLong("plantCoin");
      }
    }    


    public int plantCoinFlg
    {
      get
      {
        return getInt("plantCoinFlg");
      }
    }    


    // the account's gold, which the server keeps (the client has no other way to learn it at login)
    public long Gold
    {
      get
      {
        return getLong("gold");
      }
    }    

  }
}
