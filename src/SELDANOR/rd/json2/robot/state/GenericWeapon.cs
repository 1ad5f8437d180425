/*
 * Wraps a weapon dictionary: ListCnt reads listCnt, and list(n) wraps the n-th element of list in
 * a GenericWeaponListItem exposing UIdx as a long plus No, Grade and Cnt as ints. ToString
 * concatenates the count and each item's block, in index order.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RS
{
  public class GenericWeapon : JSONSupport
  {
    public GenericWeapon(Dictionary<string,object> json)
    {
      // Stores the dictionary reference as passed, and all getters read from it.
      base.m_dict = json;
    }


    public int ListCnt
    {
      get
      {
        return getInt("listCnt");
      }
    }  


    public GenericWeaponListItem list(int n)
    {
      // A new wrapper is created on each call over element n of list.
      return new GenericWeaponListItem(getListItem("list",n));
    }


    public override string ToString()
    {
      string str = "weapon {\n";

      int i;
      str += "  listCnt:" + ListCnt + "\n";
      for (i = 0 ; i < ListCnt; i++) {
        // ListCnt is read again at each loop test. With listCnt 2, items 0 and 1 are appended.
        str += list(i).ToString();
      }

      str += "}\n";
      return str;
    }
  }






  public class GenericWeaponListItem : JSONSupport
  {
    public GenericWeaponListItem(Dictionary<string,object> json)
    {
      base.m_dict = json;
    }


    public long UIdx
    {
      get
      {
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


    /// <summary>
    /// Grade is the field this item adds beyond the UIdx, No and Cnt shape of the material items.
    /// </summary>
    public int Grade
    {
      get
      {
        return getInt("grade");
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
      str += "    grade:" + Grade + "\n";
      str += "    cnt:" + Cnt + "\n";

      str += "  }\n";
      return str;
    }
  }
}
