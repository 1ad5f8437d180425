/*
 * Wraps a ticket dictionary: ListCnt reads listCnt, and list(n) wraps the n-th element of list in
 * a GenericTicketListItem with int No and Cnt. ToString prints the count and then each entry's
 * block.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RS
{
  public class GenericTicket : JSONSupport
  {
    public GenericTicket(Dictionary<string,object> json)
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


    public GenericTicketListItem list(int n)
    {
      // Builds a fresh wrapper each call, and n is not range-checked here.
      return new GenericTicketListItem(getListItem("list",n));
    }


    public override string ToString()
    {
      string str = "ticket {\n";

      int i;
      str += "  listCnt:" + ListCnt + "\n";
      // With listCnt 0, only the header, the count line and the closing brace are produced.
      for (i = 0 ; i < ListCnt; i++) {
        str += list(i).ToString();
      }

      str += "}\n";
      return str;
    }
  }






  public class GenericTicketListItem : JSONSupport
  {
    public GenericTicketListItem(Dictionary<string,object> json)
    {
      base.m_dict = json;
    }


    /// <summary>
    /// Unlike the other list items, this one has no UIdx, only No and Cnt.
    /// </summary>
    public int No
    {
      get
      {
        return getInt("no");
      }
    }   


    public int Cnt
    {
      get
      {
        return getInt("cnt");
      }
    }   


    public override string ToString()
    {
      string str = "  {\n";

      str += "    no:" + No + "\n";
      str += "    cnt:" + Cnt + "\n";

      str += "  }\n";
      return str;
    }
  }
}
