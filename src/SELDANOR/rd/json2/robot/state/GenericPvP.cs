/*
 * Wraps a PvP dictionary holding the string lastRankingURL and the ints defenseNewCnt and
 * isTutorialDone. Each is read on access, and ToString prints all three.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RS
{
  public class GenericPvP : JSONSupport
  {
    public GenericPvP(Dictionary<string,object> json)
    {
      // Keeps the passed dictionary reference, and the getters read through it.
      base.m_dict = json;
    }


    public string LastRankingURL
    {
      get
      {
        return getString("lastRankingURL");
      }
    }   


    public int DefenseNewCnt
    {
      get
      {
        return getInt("defenseNewCnt");
      }
    }  


    public int IsTutorialDone
    {
      get
      {
        return getInt("isTutorialDone");
      }
    }   


    public override string ToString()
    {
      string str = "pvp {\n";

      str += "  lastRankingURL:" + LastRankingURL + "\n";
      str += "  defenseNewCnt:" + DefenseNewCnt + "\n";
      str += "  isTutorialDone:" + IsTutorialDone + "\n";

      str += "}\n";
      return str;
    }
  }
}
