/*
 * Wraps a guardian dictionary two levels deep. GenericGuardian gives the guardian count and builds
 * a GenericGuardianListItem for index n. Each item exposes its stats and its own nested skill list
 * through SkillListCnt and skillList(n), which wraps entries as GenericGuardianSkillListItem.
 * ToString goes down the same path: the root prints its items, and each item prints its skills
 * between its other fields. This gives indentation of two, four and six spaces for the three
 * levels.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RS
{
  public class GenericGuardian : JSONSupport
  {
    public GenericGuardian(Dictionary<string,object> json)
    {
      // Keeps the given dictionary as is, and all properties read from it when accessed.
      base.m_dict = json;
    }


    public int ListCnt
    {
      get
      {
        return getInt("listCnt");
      }
    }


    public GenericGuardianListItem list(int n)
    {
      // Creates a new item wrapper per call, so callers that need the item several times can keep
      // the result.
      return new GenericGuardianListItem(getListItem("list",n));
    }


    public override string ToString()
    {
      string str = "guardian {\n";

      int i;
      str += "  listCnt:" + ListCnt + "\n";
      str += "  list:\n";
      for (i = 0 ; i < ListCnt; i++) {
        str += list(i).ToString();
      }

      str += "}\n";
      return str;
    }
  }






  public class GenericGuardianListItem : JSONSupport
  {
    public GenericGuardianListItem(Dictionary<string,object> json)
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


    public int Attack
    {
      get
      {
        return getInt("attack");
      }
    }


    public int Hp
    {
      get
      {
        return getInt("hp");
      }
    }    


    /// <summary>
    /// The only property here read as double, through getDouble.
    /// </summary>
    public double Speed
    {
      get
      {
        return getDouble("speed");
      }
    }    


    public int SkillListCnt
    {
      get
      {
        return getInt("skillListCnt");
      }
    }


    /// <summary>
    /// Indexes the item's own skillList key, not the root list, so n ranges over SkillListCnt, not
    /// ListCnt.
    /// </summary>
    public GenericGuardianSkillListItem skillList(int n)
    {
      return new GenericGuardianSkillListItem(getListItem("skillList",n));
    }


    public int IsProtect
    {
      get
      {
        return getInt("isProtect");
      }
    }    


    public long Date
    {
      get
      {
        return getLong("date");
      }
    } 


    public override string ToString()
    {
      string str = "  {\n";

      int i;
      str += "    uIdx:" + UIdx + "\n";
      str += "    no:" + No + "\n";
      str += "    attack:" + Attack + "\n";
      str += "    hp:" + Hp + "\n";
      str += "    speed:" + Speed + "\n";
      str += "    skillListCnt:" + SkillListCnt + "\n";
      // Skill blocks are placed after skillListCnt and before isProtect. With skillListCnt 2, the
      // blocks for skills 0 and 1 appear between those lines.
      for(i = 0; i < SkillListCnt; i++) {
        str += skillList(i).ToString();
      }
      str += "    isProtect:" + IsProtect + "\n";
      str += "    date:" + Date + "\n";

      str += "  }\n";
      return str;
    }
  }






  public class GenericGuardianSkillListItem : JSONSupport
  {
    public GenericGuardianSkillListItem(Dictionary<string,object> json)
    {
      base.m_dict = json;
    }


    public int SkillNo
    {
      get
      {
        return getInt("skillNo");
      }
    } 


    public override string ToString()
    {
      // The four-space indent nests this block inside the guardian item's two-space block.
      string str = "    {\n";

      str += "      skillNo:" + SkillNo + "\n";

      str += "    }\n";
      return str;
    }
  }
}
