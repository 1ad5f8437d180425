/*
 * Wraps a setting dictionary with one int field, showPrivilegeUI, which is read on each access and
 * printed by ToString.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RS
{
  public class GenericSetting : JSONSupport
  {
    public GenericSetting(Dictionary<string,object> json)
    {
      // Stores the dictionary reference without copying it.
      base.m_dict = json;
    }


    public int ShowPrivilegeUI
    {
      get
      {
        return getInt("showPrivilegeUI");
      }
    }    


    public override string ToString()
    {
      string str = "setting {\n";

      str += "  showPrivilegeUI:" + ShowPrivilegeUI + "\n";

      str += "}\n";
      return str;
    }
  }
}
