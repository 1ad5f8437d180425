/*
 * Wraps an evolution-material dictionary: ListCnt reads listCnt, and list(n) wraps the n-th
 * element of list in a GenericEvolutionMaterialListItem exposing UIdx, No and Cnt. ToString
 * concatenates the count and each item's block, in index order.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RS
{
  public class GenericEvolutionMaterial : JSONSupport
  {
    public GenericEvolutionMaterial(Dictionary<string,object> json)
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


    public GenericEvolutionMaterialListItem list(int n)
    {
      // No bounds check is made here, and n goes straight to getListItem.
      return new GenericEvolutionMaterialListItem(getListItem("list",n));
    }


    public override string ToString()
    {
      string str = "evolutionMaterial {\n";

      int i;
      str += "  listCnt:" + ListCnt + "\n";
      // With listCnt 2 this appends the blocks for items 0 and 1, and ListCnt is read again at
      // each test.
      for (i = 0 ; i < ListCnt; i++) {
        str += list(i).ToString();
      }

      str += "}\n";
      return str;
    }
  }






  public class GenericEvolutionMaterialListItem : JSONSupport
  {
    public GenericEvolutionMaterialListItem(Dictionary<string,object> json)
    {
      base.m_dict = json;
    }


    public long UIdx
    {
      get
      {
        // UIdx is read as long, while No and Cnt are read as int.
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

      str += "    uIdx:" + UIdx + "\n";
      str += "    no:" + No + "\n";
      str += "    cnt:" + Cnt + "\n";

      str += "  }\n";
      return str;
    }
  }
}
