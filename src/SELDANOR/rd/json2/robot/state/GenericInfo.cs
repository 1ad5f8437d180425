/*
 * Wraps an info dictionary with a single string field read under the url key, which ToString
 * prints.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RS
{
  public class GenericInfo : JSONSupport
  {
    public GenericInfo(Dictionary<string,object> json)
    {
      base.m_dict = json;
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
