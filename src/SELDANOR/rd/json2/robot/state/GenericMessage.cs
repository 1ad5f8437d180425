/*
 * Wraps a message dictionary with two int counters, read under newMessageCnt and
 * notReadMessageCnt. ToString builds a msg block from these values.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RS
{
  public class GenericMessage : JSONSupport
  {
    public GenericMessage(Dictionary<string,object> json)
    {
      // Stores the dictionary reference as passed, and both getters read from it.
      base.m_dict = json;
    }


    public int NewMessageCnt
    {
      get
      {
        return getInt("newMessageCnt");
      }
    }    


    public int NotReadMessageCnt
    {
      get
      {
        return getInt("notReadMessageCnt");
      }
    }    


    public override string ToString()
    {
      string str = "msg {\n";

      str += "  newMessageCnt:" + NewMessageCnt + "\n";

      str += "}\n";
      return str;
    }
  }
}
