using UnityEngine;
using System.Collections.Generic;

namespace SELDANOR
{
  public class GenericSetting : JSONSupport
  {
    public GenericSetting(Dictionary<string,object> json)
    {
      base.Json = json;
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
