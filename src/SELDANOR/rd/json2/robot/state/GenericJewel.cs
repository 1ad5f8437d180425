/*
 * Wraps a JSON dictionary and reads its castle_jewel key as an integer on each access.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RS
{
  public class GenericJewel : JSONSupport
  {
    public GenericJewel(Dictionary<string,object> json)
    {
      base.m_dict = json;
    }

    public int castle_jewel
    {
      get
      {
        return getInt("castle_jewel");
      }
    }
  }
}
