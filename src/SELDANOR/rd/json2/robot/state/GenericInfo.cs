using UnityEngine;
using System.Collections.Generic;

namespace SELDANOR
{
  public class GenericInfo : JSONSupport
  {
    public GenericInfo(Dictionary<string,object> json)
    {
      base.Json = json;
    }


    public string URL
    {
      get
      {
        return getString("url");
      }
    }    


    public override string ToString()
    {
      string str = "info {\n";

      str += "  url:" + URL + "\n";

      str += "}\n";
      return str;
    }
  }
}
