/*
 * Loads and switches crystal models, choosing each prefab by a guardian's type, element and
 * variation. ModelNames builds one flat table from every base name, element suffix and two-digit
 * variant. CheckPrefabIndex turns a guardian number into a position in that table, and Index
 * caches that position. CrystalInit either updates the guardian or steps to the next entry, then
 * starts the base-class Init coroutine on RexAssetBundle with the paths from GetPrefabPaths.
 * ChildInit then prepares factory pivots and press buttons on the loaded children.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;


// 水晶、ギミック類
// int で属性、ガーディアンのインデックスに対応させる.
public class CityCrystal : CityCharGroup
{
	/// <summary>
	/// The first entry is the fallback in GetModelName when no entry matches a guardian type; its
	/// GuardianType is left at the enum's default.
	/// </summary>
	private static ModelSetttingsPropeties[] ModelSettings =
			new ModelSetttingsPropeties[] {
				new ModelSetttingsPropeties(){
					ModelBaseName="0500_Crystal",
				},
				new ModelSetttingsPropeties(){
					ModelBaseName="0501_Crystal",
					GuardianType = Share.GUARDIAN_TYPE.WYBURN
				},
				new ModelSetttingsPropeties(){
					ModelBaseName="0502_Crystal",
					GuardianType = Share.GUARDIAN_TYPE.MINOTAUR
				},
				new ModelSetttingsPropeties(){
					ModelBaseName="0503_Crystal",
					GuardianType = Share.GUARDIAN_TYPE.OCTOPUS
				},
				new ModelSetttingsPropeties(){
					ModelBaseName="0504_Crystal",
					GuardianType = Share.GUARDIAN_TYPE.GP
				},
			};

	private class ModelSetttingsPropeties
	{
		public string ModelBaseName;
		public Share.GUARDIAN_TYPE GuardianType;
	}

	public const string RESOUCE_PATH = "Maps/TM/Crystal/";
	const string PLANT_NAME = "PlantCrystal";
	private string[] modelNames = null;
	private List<CityCharButton.ButtonProperties> buttons;
	/// <summary>
	/// ChangeElementModelName indexes this array by element value plus one, so slot 0 belongs to
	/// element value -1.
	/// </summary>
	private static string[] elementIndexNames = new string[]{ "Mu","Re","Gr","Bl","Ye","Pu"};

	public List<CityCharButton.ButtonProperties> FactoryButtons
	{
		get
		{
			if(buttons == null)
			{
				buttons = new List<CityCharButton.ButtonProperties>();
			}
			return buttons;
		}
		protected set{ buttons = value; }
	}

    public string[] ModelNames
    {
        get
        {
			if(modelNames == null)
			{
				modelNames = new string[0];
			}
            // The table is rebuilt whenever it is empty. Entries are grouped by base name, then
            // element, then the variants 01 and 02, so a name sits at ((base * elementCount) +
            // element) * 2 + variant; for example, an element of value 0 on 0500_Crystal gives
            // 0500_Crystal_Re01 and then 0500_Crystal_Re02.
            if (modelNames.Length == 0)
            {
               var modelBaseNames = ModelSettings.Select(a => a.ModelBaseName).ToArray();
						 var elementTypes = ShareUtils.GetEnumValues<Share.ELEMENT_TYPE>().Where(q => (int)q >= 0).ToArray();
						 modelNames = CreateAllPrefabNames( modelBaseNames,
													elementTypes,
													1);
            }
            return modelNames;
        }
    }
    public string currentModelName
    {
        get
        {
            if (ModelNames.Length > 0)
            {
                // The clamped value is written back into Index, so later reads use the same
                // position.
                Index = ShareUtils.ClampIndex(Index, ModelNames.Length);
                return ModelNames[Index];
            }
            return string.Empty;
        }
    }

    public int Index
    {
        get
        {
			// A value below zero means the index is unresolved. CheckPrefabIndex can itself return
			// -1 when the guardian's key is not in ModelNames, and then resolution is tried again
			// on the next read.
			if(_index<0)
			{
				_index = CheckPrefabIndex(GuardianNo);
			}
			return _index;
		}
        private set{ _index = value; }
    }
	int _index = -1;

	public  static CityCrystal CreateInstance (GameObject parent)
	{
		GameObject plant = CreateObject(  PLANT_NAME, parent );
		if(plant)
		{
			CityCrystal com = plant.AddComponent<CityCrystal>() as CityCrystal;
			return com;
		}
		return null;
	}

	[SerializeField]
	int KeyGuardianNo = 0;

	public int GuardianNo
	{
		get{ return KeyGuardianNo; }
		private set{ KeyGuardianNo = value; }
	}

	//ガーディアン情報を見て, シーンファイル名を決めて読む
	// キャラクター読み込みに似せている
	public bool CrystalInit( int no )
	{
		if( no < 0 )
		{
			// When cycling, a GuardianNo that resolves to a table entry sets the index to that
			// entry instead of advancing it. Only a crystal without such a guardian steps forward,
			// wrapping from the last entry back to 0.
			int prev = (GuardianNo>0)?CheckPrefabIndex( GuardianNo ):-1;
			if( prev >= 0)//直前の番号からガーディアン番号が分かるなら
			{
				Index = prev;
			}
			else
			{
				// Reading Index first resolves an unset value, so the step starts from the
				// guardian-based or default position.
				Index++;
				if(Index>=ModelNames.Length)
				{
					Index = 0;
				}
			}
			RexAssetBundle.Instance.StartCoroutine( Init(GetPrefabPaths()) );
			return true;
		}
		else
		{
			GuardianNo = no;
			// If an index is already resolved and the guardian's key maps to the same entry, the
			// method returns false and skips the reload. For example, no = 0 skips the lookup,
			// CheckPrefabIndex returns the current _index, and nothing is reloaded. If the index
			// is unresolved, the reload runs and Index is resolved lazily while the paths are
			// built.
			if( _index >= 0)
			{
				int update = CheckPrefabIndex(GuardianNo);
				if( _index == update )
				{
					return false;
				}
				else
				{
					Index = update;
				}
			}
			RexAssetBundle.Instance.StartCoroutine( Init(GetPrefabPaths()) );
			return true;
		}
	}

	public override void ChildInit()
	{
		int cityObjectLayer = LayerMask.NameToLayer("CityObject");
		base.ChildInit();

		// The list is recreated on each call, so buttons from a previous model are dropped before
		// the loaded children are scanned.
		FactoryButtons = new List<CityCharButton.ButtonProperties>();

		foreach( GameObject go in activeChildren.Where(gameObject => gameObject != null).ToArray() )
		{
			Transform pivotParentTransform = go.transform.FindChild("Pivot");
			// Only a child named Pivot on the CityObject layer gets a CityObjectBase and a
			// CityFactoryPivot, and each is added only when missing. The pivot search also accepts
			// one already present in its descendants.
			if(pivotParentTransform)
			{
				GameObject pivotParent = pivotParentTransform.gameObject;
				if( pivotParent.layer == cityObjectLayer )
				{
					CityObjectBase cityObject = pivotParent.GetComponent<CityObjectBase>();
					if( cityObject == null )
					{
						cityObject = pivotParent.AddComponent<CityObjectBase>();
					}
					
					CityFactoryPivot factorypivot = pivotParent.GetComponentInChildren<CityFactoryPivot>();
					if( factorypivot == null )
					{
						factorypivot = pivotParent.AddComponent<CityFactoryPivot>();
					}
				}
			}

			// Every non-null child gets a button entry, whether or not it has a pivot.
			CityCharButton.ButtonProperties bp = new CityCharButton.ButtonProperties(go,-1);
			bp.CheckComponents();
			FactoryButtons.Add(bp);
		}

	}

	#region Prefabの読み込み

	public override string[] GetPrefabPaths()
	{
		var names = GetPrefabNames();
		return names.Select(a => RESOUCE_PATH + a).ToArray() ;
	}

    string[] GetPrefabNames()
    {
        var modelBaseName = currentModelName;
        // Two part names are produced per model by appending _01 and _02. For example,
        // 0500_Crystal_Re01 becomes Maps/TM/Crystal/0500_Crystal_Re01_01 and _02 after
        // GetPrefabPaths.
        return Enumerable.Range(0, 2)
            .Select(a => { return modelBaseName + string.Format("_{0:D2}", (a + 1)); })
            .ToArray();
    }

    public int CheckPrefabIndex(int mainGuardianNo)
    {
			//デバッグ表示用の色などの指定を兼ねる
			Share.GUARDIAN_TYPE gt = Share.GUARDIAN_TYPE.GREAT_DRAGON;
			Share.ELEMENT_TYPE et = Share.ELEMENT_TYPE.FIRE;
			int position = 0;
			ShareDefenseDB db = ShareDefenseDB.ins;
        //ガーディアンの必要なデータ
			//空のデータはNoが0
			Share.GuardianInformation guardian = (mainGuardianNo>0)? db.GetGuardianInfoByNo(mainGuardianNo):null;
        //空のデータ以外なら
			if(guardian != null && guardian.RareList!=0)
			{
				gt = (Share.GUARDIAN_TYPE)guardian.guardianType;//gtに対象の型の番号を入れる
				et = (Share.ELEMENT_TYPE)guardian.element;
				position = guardian.variationNumber;
			}
			//クリスタルの指定がPrefabで入っている励磁は
			//その番号を使う
			else if(_index >=0)
			{
				// A guardian number of 0 or less, or a record whose RareList is 0, keeps the
				// current index when one is set and otherwise falls back to entry 0.
				return _index;
			}
			else//未指定の時は,[No1]
			{
				return 0;
			}
			// Variation 0 gives the suffix 01. A variation of 2 or more, or any type and element
			// pair absent from the table, makes IndexOf return -1.
			string _key = ChangeElementModelName( GetModelName(gt), et) + string.Format("{0:D2}", (position + 1));
        // インデックスを探す
        return System.Array.IndexOf(ModelNames, _key);
    }

    private string[] CreateAllPrefabNames(string[] modelNames , Share.ELEMENT_TYPE[] elements , int position = 1)
    {
        var models = CreateModelNames(modelNames,elements);
        List<string> list = new List<string>();
        foreach (var model in models)
        {
            // position is inclusive, so the default of 1 yields the two suffixes 01 and 02.
            for (int i = 0; i <= position; i++)
            {
                list.Add(model + string.Format("{0:D2}", (i + 1)));
            }
        }
        return list.ToArray();
    }

    public static string[] CreateModelNames(string[] baseName, Share.ELEMENT_TYPE[] elements)
    {
			// A null argument gives an empty array instead of an exception.
			if(baseName == null || elements==null)
			{
				return new string[0];
			}
			List<string> list = new List<string>();
         foreach(string s in baseName)
         {
				list.AddRange(elements.Select(e => ChangeElementModelName(s, e) ).ToArray());
         }
			return list.ToArray();
    }

    // GuardianType → Model名へ
    string GetModelName(Share.GUARDIAN_TYPE gt)//ガーディアンの型.
    {
        // This is a linear search; a type with no match falls back to the first entry's base name.
        for (int i = 0; i < ModelSettings.Length; ++i)
        {
            if (ModelSettings[i].GuardianType == gt)
            {
                return ModelSettings[i].ModelBaseName;
            }
        }
        return ModelSettings[0].ModelBaseName;
    }

    // 属性の違いによるModel名の違いを調整
    static public string ChangeElementModelName(string Key,Share.ELEMENT_TYPE ELEMENT)
    {
        if (string.IsNullOrEmpty(Key))
        {
            return Key;
        }
        // The element value is shifted by one to index elementIndexNames, so value 0 gives Key_Re.
        // A null or empty key is returned as is.
        int mod = ((int)ELEMENT + 1);
        return Key + "_" + elementIndexNames[mod];
    }

	#endregion

	public void OnFactiryPress(bool press)
	{
		if( FactoryButtons.Count>0 )
		{
			// Only buttons flagged isNeedPressInit receive the press state.
			var gos = FactoryButtons.FindAll(g=>g.isNeedPressInit);
			foreach( CityCharButton.ButtonProperties bp in gos )
			{
				bp.OnPress(press);
			}
		}
	}

    public void NextCristal()
    {
        // A negative number takes the cycling branch, which always starts a reload and returns
        // true.
        CrystalInit(-1);
    }
}
