/*
 * Wraps a troops dictionary so callers read its fields through typed properties instead of raw key
 * lookups. GenericTroops holds the top-level dictionary; ListCnt reads listCnt, and list(n) wraps
 * the n-th element of list in a new GenericTroopsListItem on each call. Each property calls the
 * inherited getter when it is read, so no value is cached here. ToString walks indexes 0 to
 * ListCnt-1 and appends each item's own block, which gives an indented text dump of the whole
 * structure.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RS
{
  public class GenericTroops : JSONSupport
  {
    public GenericTroops(Dictionary<string,object> json)
    {
      // Stores the given dictionary reference as m_dict without copying it or checking for null,
      // and every getter below reads from it.
      base.m_dict = json;
    }


    public int ListCnt
    {
      get
      {
        return getInt("listCnt");
      }
    }


    /// <summary>
    /// Builds a fresh wrapper on every call, so two calls with the same n give two objects over the
    /// same element.
    /// </summary>
    public GenericTroopsListItem list(int n)
    {
      return new GenericTroopsListItem(getListItem("list",n));
    }


    public override string ToString()
    {
      string str = "troops {\n";

      int i;
      str += "  listCnt:" + ListCnt + "\n";
      str += "  list:\n";
      // ListCnt is read again from the dictionary at each loop test. With listCnt 3, items 0, 1
      // and 2 are appended in order.
      for (i = 0 ; i < ListCnt; i++) {
        str += list(i).ToString();
      }

      str += "}\n";
      return str;
    }
  }





  public class GenericTroopsListItem : JSONSupport
  {
    public GenericTroopsListItem(Dictionary<string,object> json)
    {
      base.m_dict = json;
    }


    /// <summary>
    /// Read with getLong rather than getInt, so values beyond the int range are kept.
    /// </summary>
    public long UIdx
    {
      get
      {
        return getLong("uIdx");
      }
    }  


    public int No
    {
      get
      {
        return getInt("no");
      }
    }   


    public int Lvl
    {
      get
      {
        return getInt("lvl");
      }
    }   


    public int SpAttackLvl
    {
      get
      {
        return getInt("spAttackLvl");
      }
    }   


    public int WeaponNo
    {
      get
      {
        return getInt("weaponNo");
      }
    }  


    /// <summary>
    /// Exposed as an int, not a bool, so callers compare the number themselves.
    /// </summary>
    public int IsProtect
    {
      get
      {
        return getInt("isProtect");
      }
    }   


    public int Exp
    {
      get
      {
        return getInt("exp");
      }
    }   


    public long Date
    {
      get
      {
        return getLong("date");
      }
    }  


    public int LimitBreakCnt
    {
      get
      {
        return getInt("limitBreakCnt");
      }
    }  


    public override string ToString()
    {
      string str = "  {\n";

      str += "    uIdx:" + UIdx + "\n";
      str += "    no:" + No + "\n";
      str += "    lvl:" + Lvl + "\n";
      str += "    spAttackLv:" + SpAttackLvl + "\n";
      str += "    weaponNo:" + WeaponNo + "\n";
      str += "    isProtect:" + IsProtect + "\n";
      str += "    exp:" + Exp + "\n";
      str += "    date:" + Date + "\n";
      str += "    limitBreakCnt:" + LimitBreakCnt + "\n";

      str += "  }\n";
      return str;
    }
  }
}
