/*
 * Wraps a slot dictionary with four int maxima, read under itemMax, troopsMax, guardianMax and
 * offensePartyMax. ToString prints all four under a slot header.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RS
{
  public class GenericSlot : JSONSupport
  {
    public GenericSlot(Dictionary<string,object> json)
    {
      // Keeps the given dictionary reference, and every max property reads from it when accessed.
      base.m_dict = json;
    }


    public int ItemMax
    {
      get
      {
        return getInt("itemMax");
      }
    }    


    public int TroopsMax
    {
      get
      {
        return getInt("troopsMax");
      }
    }    


    public int GuardianMax
    {
      get
      {
        return getInt("guardianMax");
      }
    }    


    public int OffensePartyMax
    {
      get
      {
        return getInt("offensePartyMax");
      }
    }    


    public override string ToString()
    {
      string str = "slot {\n";

      str += "  itemMax:" + ItemMax + "\n";
      str += "  troopsMax:" + TroopsMax + "\n";
      str += "  guardianMax:" + GuardianMax + "\n";
      str += "  offensePartyMax:" + OffensePartyMax + "\n";

      str += "}\n";
      return str;
    }
  }
}
