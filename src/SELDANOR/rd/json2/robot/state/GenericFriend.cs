/*
 * Wraps a friend JSON dictionary and adds no accessors beyond those JSONSupport provides.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RS
{
  public class GenericFriend : JSONSupport
  {
    public GenericFriend(Dictionary<string,object> json)
    {
      base.m_dict = json;
    }
  }
}
