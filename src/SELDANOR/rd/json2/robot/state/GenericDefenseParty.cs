/*
 * Wraps a defense-party dictionary whose list holds one entry per party. Each
 * GenericDefensePartyListItem has a Type and five long slots, UIdx1 to UIdx5, each read under its
 * own key. GenericDefenseParty gives the entry count through ListCnt and builds a new item wrapper
 * for index n on each list(n) call. ToString nests the items' text inside the party block, in
 * index order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace RS
{
  public class GenericDefenseParty : JSONSupport
  {
    public GenericDefenseParty(Dictionary<string,object> json)
    {
      // Keeps the dictionary reference as passed, and every getter reads from it when accessed.
      base.m_dict = json;
    }


    public int ListCnt
    {
      get
      {
        return getInt("listCnt");
      }
    }


    public GenericDefensePartyListItem list(int n)
    {
      // Returns a new wrapper each time, with nothing cached between calls.
      return new GenericDefensePartyListItem(getListItem("list",n));
    }


    public override string ToString()
    {
      string str = "defenseParty {\n";

      int i;
      str += "  listCnt:" + ListCnt + "\n";
      for (i = 0 ; i < ListCnt; i++) {
        str += list(i).ToString();
      }

      str += "}\n";
      return str;
    }
  }






  public class GenericDefensePartyListItem : JSONSupport
  {
    public GenericDefensePartyListItem(Dictionary<string,object> json)
    {
      base.m_dict = json;
    }


    public int Type
    {
      get
      {
        return getInt("type");
      }
    }    


    /// <summary>
    /// The five slots are separate keys, uIdx1 to uIdx5, not an array, so each one is read on its
    /// own.
    /// </summary>
    public long UIdx1
    {
      get
      {
        return getLong("uIdx1");
      }
    }    


    public long UIdx2
    {
      get
      {
        return getLong("uIdx2");
      }
    }    


    public long UIdx3
    {
      get
      {
        return getLong("uIdx3");
      }
    }    


    public long UIdx4
    {
      get
      {
        return getLong("uIdx4");
      }
    }    


    public long UIdx5
    {
      get
      {
        return getLong("uIdx5");
      }
    }    


    public override string ToString()
    {
      string str = "  {\n";

      // Prints type and then the five slots in numeric order, each on an indented line.
      str += "    type:" + Type + "\n";
      str += "    uIdx1:" + UIdx1 + "\n";
      str += "    uIdx2:" + UIdx2 + "\n";
      str += "    uIdx3:" + UIdx3 + "\n";
      str += "    uIdx4:" + UIdx4 + "\n";
      str += "    uIdx5:" + UIdx5 + "\n";

      str += "  }\n";
      return str;
    }
  }
}
