/*
 * Wraps a helper dictionary holding three int counters: friendsUsedHelperNum,
 * nonFriendsUsedHelperNum and friendPt. Each is read on access, and ToString prints all three
 * under a helper header.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RS
{
  public class GenericHelper : JSONSupport
  {
    public GenericHelper(Dictionary<string,object> json)
    {
      // Stores the dictionary reference unchanged, and every getter reads from it.
      base.m_dict = json;
    }


    public int FriendsUsedHelperNum
    {
      get
      {
        return getInt("friendsUsedHelperNum");
      }
    }    


    public int NonFriendsUsedHelperNum
    {
      get
      {
        return getInt("nonFriendsUsedHelperNum");
      }
    }    


    public int FriendPt
    {
      get
      {
        return getInt("friendPt");
      }
    }    


    public override string ToString()
    {
      string str = "helper {\n";

      str += "  friendsUsedHelperNum:" + FriendsUsedHelperNum + "\n";
      str += "  nonFriendsUsedHelperNum:" + NonFriendsUsedHelperNum + "\n";
      str += "  friendPt:" + FriendPt + "\n";

      str += "}\n";
      return str;
    }
  }
}
