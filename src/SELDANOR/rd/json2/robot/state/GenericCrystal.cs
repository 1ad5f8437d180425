/*
 * Wraps a crystal dictionary: ListCnt reads listCnt, and list(n) wraps the n-th element of list in
 * a new GenericCrystalListItem holding UIdx, No and Lvl. ToString prints the count and then each
 * item's indented block.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RS
{
  public class GenericCrystal : JSONSupport
  {
    public GenericCrystal(Dictionary<string,object> json)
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


    public GenericCrystalListItem list(int n)
    {
      // No bounds check is made here, and n is passed straight to getListItem.
      return new GenericCrystalListItem(getListItem("list",n));
    }


    public override string ToString()
    {
      string str = "crystal {\n";

      int i;
      str += "  listCnt:" + ListCnt + "\n";
      // With listCnt 0 the loop body never runs, and the output is just the header, the count line
      // and the closing brace.
      for (i = 0 ; i < ListCnt; i++) {
        str += list(i).ToString();
      }

      str += "}\n";
      return str;
    }
  }






  public class GenericCrystalListItem : JSONSupport
  {
    public GenericCrystalListItem(Dictionary<string,object> json)
    {
      base.m_dict = json;
    }


    public long UIdx
    {
      get
      {
        // UIdx uses getLong while No and Lvl use getInt.
        return getLong("uIdx");
      }
    }  


    public int No
    {
      get
      {
        return getInt("no");
      }
    }   


    public int Lvl
    {
      get
      {
        return getInt("lvl");
      }
    }   


    public override string ToString()
    {
      string str = "  {\n";

      str += "    uIdx:" + UIdx + "\n";
      str += "    no:" + No + "\n";
      str += "    lvl:" + Lvl + "\n";

      str += "  }\n";
      return str;
    }
  }
}
