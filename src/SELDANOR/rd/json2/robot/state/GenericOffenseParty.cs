/*
 * Wraps an offense-party dictionary. It holds a mainPartyNo plus a list of parties, each a
 * GenericOffensePartyListItem with a partyId, one leader index, four sub indexes and an isCostOver
 * flag stored as an int. ListCnt and list(n) give access to the parties by position, and ToString
 * prints mainPartyNo, the count and each party block in order.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RS
{
  public class GenericOffenseParty : JSONSupport
  {
    public GenericOffenseParty(Dictionary<string,object> json)
    {
      // Keeps the given dictionary reference, and every property reads from it when accessed.
      base.m_dict = json;
    }


    public int MainPartyNo
    {
      get
      {
        return getInt("mainPartyNo");
      }
    }   


    public int ListCnt
    {
      get
      {
        return getInt("listCnt");
      }
    }


    public GenericOffensePartyListItem list(int n)
    {
      // A new wrapper is built per call, with no check on n here.
      return new GenericOffensePartyListItem(getListItem("list",n));
    }


    public override string ToString()
    {
      string str = "offenseParty {\n";

      int i;
      str += "  mainPartyNo:" + MainPartyNo + "\n";
      str += "  listCnt:" + ListCnt + "\n";
      // With listCnt 2, the blocks for parties 0 and 1 follow the mainPartyNo and listCnt lines.
      for (i = 0 ; i < ListCnt; i++) {
        str += list(i).ToString();
      }

      str += "}\n";
      return str;
    }
  }






  public class GenericOffensePartyListItem : JSONSupport
  {
    public GenericOffensePartyListItem(Dictionary<string,object> json)
    {
      base.m_dict = json;
    }


    public int PartyId
    {
      get
      {
        return getInt("partyId");
      }
    }    


    public long LeaderUTroopsIdx
    {
      get
      {
        // The leader slot and the four sub slots are separate long keys, not an array.
        return getLong("leaderUTroopsIdx");
      }
    }    


    public long SubUTroopsIdx1
    {
      get
      {
        return getLong("subUTroopsIdx1");
      }
    }    


    public long SubUTroopsIdx2
    {
      get
      {
        return getLong("subUTroopsIdx2");
      }
    }    


    public long SubUTroopsIdx3
    {
      get
      {
        return getLong("subUTroopsIdx3");
      }
    }    


    public long SubUTroopsIdx4
    {
      get
      {
        return getLong("subUTroopsIdx4");
      }
    }    


    /// <summary>
    /// An int, not a bool, so callers compare the value themselves.
    /// </summary>
    public int IsCostOver
    {
      get
      {
        return getInt("isCostOver");
      }
    }    


    public override string ToString()
    {
      string str = "  {\n";

      str += "    partyId:" + PartyId + "\n";
      str += "    leaderUTroopsIdx:" + LeaderUTroopsIdx + "\n";
      str += "    subUTroopsIdx1:" + SubUTroopsIdx1 + "\n";
      str += "    subUTroopsIdx2:" + SubUTroopsIdx2 + "\n";
      str += "    subUTroopsIdx3:" + SubUTroopsIdx3 + "\n";
      str += "    subUTroopsIdx4:" + SubUTroopsIdx4 + "\n";
      str += "    isCostOver:" + IsCostOver + "\n";

      str += "  }\n";
      return str;
    }
  }
}
