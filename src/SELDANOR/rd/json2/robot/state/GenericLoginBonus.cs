/*
 * Wraps a login-bonus dictionary. Its int fields come in two parallel groups, consecutive and
 * cumulative, each with a day count and friendPt, gold and jewel amounts, plus isLogin. It also
 * holds a consecutiveList whose entries, wrapped as GenericConsecutiveListItem, each give days,
 * jewel, friendPt and gold. ConsecutiveListCnt sets how many entries consecutiveList(n) can be
 * asked for, and ToString prints all the scalar fields and then each entry.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RS
{
  public class GenericLoginBonus : JSONSupport
  {
    public GenericLoginBonus(Dictionary<string,object> json)
    {
      // Keeps the passed dictionary reference without copying it, and every property reads through
      // it.
      base.m_dict = json;
    }


    /// <summary>
    /// Kept as an int, not a bool, so callers compare the number themselves.
    /// </summary>
    public int IsLogin
    {
      get
      {
        return getInt("isLogin");
      }
    }    


    /// <summary>
    /// The consecutive group reads keys prefixed consecutive, and the cumulative group below reads
    /// the matching keys prefixed cumulative.
    /// </summary>
    public int ConsecutiveDays
    {
      get
      {
        return getInt("consecutiveDays");
      }
    }    


    public int ConsecutiveBonusFriendPt
    {
      get
      {
        return getInt("consecutiveBonusFriendPt");
      }
    }    


    public int ConsecutiveBonusGold
    {
      get
      {
        return getInt("consecutiveBonusGold");
      }
    }    


    public int ConsecutiveBonusJewel
    {
      get
      {
        return getInt("consecutiveBonusJewel");
      }
    }    


    public int CumulativeDays
    {
      get
      {
        return getInt("cumulativeDays");
      }
    }    


    public int CumulativeBonusFriendPt
    {
      get
      {
        return getInt("cumulativeBonusFriendPt");
      }
    }    


    public int CumulativeBonusGold
    {
      get
      {
        return getInt("cumulativeBonusGold");
      }
    }    


    public int CumulativeBonusJewel
    {
      get
      {
        return getInt("cumulativeBonusJewel");
      }
    }    


    public int ConsecutiveListCnt
    {
      get
      {
        return getInt("consecutiveListCnt");
      }
    }


    /// <summary>
    /// Reads from the consecutiveList key and builds a fresh wrapper for entry n on each call.
    /// </summary>
    public GenericConsecutiveListItem consecutiveList(int n)
    {
      return new GenericConsecutiveListItem(getListItem("consecutiveList",n));
    }


    public override string ToString()
    {
      string str = "loginBonus {\n";

      int i;
      str += "  isLogint:" + IsLogin + "\n";
      str += "  consecutiveDays:" + ConsecutiveDays + "\n";
      str += "  consecutiveBonusFriendPt:" + ConsecutiveBonusFriendPt + "\n";
      str += "  consecutiveBonusGold:" + ConsecutiveBonusGold + "\n";
      str += "  consecutiveBonusJewel:" + ConsecutiveBonusJewel + "\n";
      str += "  cumulativeDays:" + CumulativeDays + "\n";
      str += "  cumulativeBonusFriendPt:" + CumulativeBonusFriendPt + "\n";
      str += "  cumulativeBonusGold:" + CumulativeBonusGold + "\n";
      str += "  cumulativeBonusJewel:" + CumulativeBonusJewel + "\n";
      str += "  consecutiveListCnt:" + ConsecutiveListCnt + "\n";
      // ConsecutiveListCnt is read again at each loop test. With a count of 3, entries 0 to 2 are
      // appended after the count line.
      for (i = 0; i < ConsecutiveListCnt; i++) {
        str += consecutiveList(i).ToString();
      }

      str += "}\n";
      return str;
    }
  }






  public class GenericConsecutiveListItem : JSONSupport
  {
    public GenericConsecutiveListItem(Dictionary<string,object> json)
    {
      base.m_dict = json;
    }


    public int Days
    {
      get
      {
        // Each entry pairs a days value with three reward amounts, all read as int.
        return getInt("days");
      }
    }   


    public int Jewel
    {
      get
      {
        return getInt("jewel");
      }
    }   


    public int FriendPt
    {
      get
      {
        return getInt("friendPt");
      }
    }   


    public int Gold
    {
      get
      {
        return getInt("gold");
      }
    }   


    public override string ToString()
    {
      // Uses a two-space indent so that entries nest inside the loginBonus block.
      string str = "  {\n";

      str += "    days:" + Days + "\n";
      str += "    jewel:" + Jewel + "\n";
      str += "    friendPt:" + FriendPt + "\n";
      str += "    gold:" + Gold + "\n";

      str += "  }\n";
      return str;
    }
  }
}
