/*
 * Wraps a weapon-material dictionary: ListCnt reads listCnt, and list(n) wraps the n-th element of
 * list in a GenericWeaponMaterialListItem with UIdx as a long and No and Cnt as ints. ToString
 * prints the count and each item's block.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RS
{
  public class GenericWeaponMaterial : JSONSupport
  {
    public GenericWeaponMaterial(Dictionary<string,object> json)
    {
      // Keeps the passed dictionary reference, with no copy made here.
      base.m_dict = json;
    }


    public int ListCnt
    {
      get
      {
        return getInt("listCnt");
      }
    }


    public GenericWeaponMaterialListItem list(int n)
    {
      // No bounds check is made on n here, and a fresh wrapper is returned per call.
      return new GenericWeaponMaterialListItem(getListItem("list",n));
    }


    public override string ToString()
    {
      string str = "weaponMaterial {\n";

      int i;
      str += "  listCnt:" + ListCnt + "\n";
      // With listCnt 3, the blocks for items 0 to 2 are appended in order.
      for (i = 0 ; i < ListCnt; i++) {
        str += list(i).ToString();
      }

      str += "}\n";
      return str;
    }
  }






  public class GenericWeaponMaterialListItem : JSONSupport
  {
    public GenericWeaponMaterialListItem(Dictionary<string,object> json)
    {
      base.m_dict = json;
    }


    public long UIdx
    {
      get
      {
        // Read with getLong so that values beyond the int range are kept.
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
