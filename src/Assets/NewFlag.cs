using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Text;
using System.Collections.Generic;

public class NewFlag
{

    /// <summary>
    /// Public so that XmlSerializer writes and reads it; it is the only state that Save persists.
    /// </summary>
    public saveflags bzs;

    #region CollectMethod
    public void SetNewTroopsUidx(List<long> a)
    {
        // ToArray copies the list, so later changes to the caller's list do not reach bzs; a null
        // list throws here.
        bzs.NewTroopsUidx = new long[a.Count];
        bzs.NewTroopsUidx = a.ToArray();
    }

    public void SetNewGuardiansUidx(List<long> list)
    {
        bzs.NewGuardiansUidx = new long[list.Count];
        bzs.NewGuardiansUidx = list.ToArray();
    }

    public void SetNewCrystalUidx(List<long> a)
    {
        bzs.NewCrystalUidx = new long[a.Count];
        bzs.NewCrystalUidx = a.ToArray();
    }

    public void SetNewWeaponNo(List<int> a)
    {
        bzs.NewWeaponNo = new int[a.Count];
        bzs.NewWeaponNo = a.ToArray();
    }

    public void SetNewWeaponMaterialNo(List<int> a)
    {
        bzs.NewWeaponMaterialNo = new int[a.Count];
        bzs.NewWeaponMaterialNo = a.ToArray();
    }

    public void SetNewEvolutionMaterialNo(List<int> a)
    {
        bzs.NewEvolutionMaterialNo = new int[a.Count];
        bzs.NewEvolutionMaterialNo = a.ToArray();
    }

    public void SetNewRecipeNo(List<int> a)
    {
        bzs.NewRecipeNo = new int[a.Count];
        bzs.NewRecipeNo = a.ToArray();
    }
    #endregion

    #region GetMethod
    public long[] GetNewTroopsUidx()
    {
        // The getters return the stored array itself, not a copy, so edits to it change what the
        // next Save writes.
        return bzs.NewTroopsUidx;
    }

    public long[] GetNewGuardianUidx()
    {
        return bzs.NewGuardiansUidx;
    }

    public long[] GetNewCrystalUidx()
    {
        return bzs.NewCrystalUidx;
    }

    public int[] GetNewWeaponNo()
    {
        return bzs.NewWeaponNo;
    }

    public int[] GetNewWeaponMaterialNo()
    {
        return bzs.NewWeaponMaterialNo;
    }

    public int[] GetNewEvolutionMaterialNo()
    {
        return bzs.NewEvolutionMaterialNo;
    }

    public int[] GetNewRecipeNo()
    {
        return bzs.NewRecipeNo;
    }
    #endregion

    public void Save()
    {
        XmlSerializer serializer = new XmlSerializer(typeof(NewFlag));
        Debug.Log("save path : " + SharePathManager.instance.BasePath.Replace("file://", string.Empty) + "/newflag.xml");
        // The false argument overwrites any earlier file, and UTF8Encoding(false) writes no
        // byte-order mark; Load reads with the same encoding.
        using (var sw = new StreamWriter(SharePathManager.instance.BasePath.Replace("file://", string.Empty) + "/newflag.xml", false, new UTF8Encoding(false)))
        {
            serializer.Serialize(sw, this);
            sw.Close();
        }
    }

    public static NewFlag Load()
    {
        XmlSerializer serializer = new XmlSerializer(typeof(NewFlag));
        NewFlag param = null;

        string path = SharePathManager.instance.BasePath.Replace("file://", string.Empty) + "/newflag.xml";

        if (File.Exists(path))
        {
            using (var sr = new StreamReader(path, new UTF8Encoding(false)))
            {
                // Only malformed XML and serializer failures are caught and logged, which leaves
                // param null; other exceptions, such as I/O errors, propagate to the caller.
                try
                {
                    param = (NewFlag)serializer.Deserialize(sr);
                }
                catch (XmlException e)
                {
                    Debug.LogWarning("newflag load failed : " + e.Message);
                }
                catch (System.InvalidOperationException e)
                {
                    Debug.LogWarning("newflag load failed : " + e.Message);
                }
                finally
                {
                    sr.Close();
                }
            }
        }

        return param;
    }

    public static void Remove()
    {
        // Uses the same path as Save and Load, so after this the next Load returns null.
        string path = SharePathManager.instance.BasePath.Replace("file://", string.Empty) + "/newflag.xml";

        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }
}
