/*
 * Wraps a profile dictionary with publicUserId, userName, homeTownArea and livingArea. The number
 * fields are read as int and the name is read through getString. ToString prints all four fields.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RS
{
  public class GenericProfile : JSONSupport
  {
    public GenericProfile(Dictionary<string,object> json)
    {
      // Stores the dictionary reference unchanged, and the getters read from it on access.
      base.m_dict = json;
    }


    public int PublicUserId
    {
      get
      {
        return getInt("publicUserId");
      }
    }    


    public string UserName
    {
      get
      {
        return getString("userName");
      }
    }    


    public int HomeTownArea
    {
      get
      {
        return getInt("homeTownArea");
      }
    }    


    public int LivingArea
    {
      get
      {
        return getInt("livingArea");
      }
    }    


    public override string ToString()
    {
      string str = "profile {\n";

      str += "  publicUserId:" + PublicUserId + "\n";
      // A null userName is appended as empty text, following C# string concatenation.
      str += "  userName:" + UserName + "\n";
      str += "  homeTownArea:" + HomeTownArea + "\n";
      str += "  livingArea:" + LivingArea + "\n";

      str += "}\n";
      return str;
    }
  }
}
