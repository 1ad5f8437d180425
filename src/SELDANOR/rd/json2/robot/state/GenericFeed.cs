/*
 * Wraps a feed dictionary whose list entries each carry an OrderNo and an Info string. ListCnt
 * reads listCnt, list(n) builds a new GenericFeedListItem, and ToString prints every entry in
 * index order.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RS
{
  public class GenericFeed : JSONSupport
  {
    public GenericFeed(Dictionary<string,object> json)
    {
      base.m_dict = json;
    }


    public int ListCnt
    {
      get
      {
        return getInt("listCnt");
      }
    }


    public GenericFeedListItem list(int n)
    {
      // Creates a new wrapper on each call, over the n-th element of list.
      return new GenericFeedListItem(getListItem("list",n));
    }


    public override string ToString()
    {
      string str = "feed {\n";

      int i;
      str += "  listCnt:" + ListCnt + "\n";
      for (i = 0 ; i < ListCnt; i++) {
        str += list(i).ToString();
      }

      str += "}\n";
      return str;
    }
  }






  public class GenericFeedListItem : JSONSupport
  {
    public GenericFeedListItem(Dictionary<string,object> json)
    {
      base.m_dict = json;
    }


    public int OrderNo
    {
      get
      {
        return getInt("orderNo");
      }
    }   


    public string Info
    {
      get
      {
        // Read through getString rather than a numeric getter.
        return getString("info");
      }
    }   


    public override string ToString()
    {
      string str = "  {\n";

      str += "    orderNo:" + OrderNo + "\n";
      // If Info is null it is appended as empty text, since C# string concatenation treats null as
      // empty.
      str += "    info:" + Info + "\n";

      str += "  }\n";
      return str;
    }
  }
}
