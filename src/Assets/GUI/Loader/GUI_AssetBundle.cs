using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

public class GUI_AssetBundle  
{
	private static GUI_AssetBundle _instance = null;
	
	private GUI_AssetBundle()
	{
	}
	
	public static GUI_AssetBundle instance
	{
		get
		{
			if(_instance == null)
				_instance = new GUI_AssetBundle();
			return _instance;
		}
	}

	/// <summary>
	/// Updates the troops avator atlas.
	/// </summary>
	/// <param name="atlas">Atlas.</param>
	public IEnumerator UpdateTroopsIconAtlas(UIAtlas atlas, Action complete, Action<string> error, bool unload = false)
	{
		// Loading AssetBundle
		Material material = atlas.spriteMaterial;

		string fileurl;
		string textureUrl;
		
		string localtextureUrl;
		string localfileurl;

		WWW download;
		Debug.Log("Path:" + MyUrlCollection.AtlasDefSDPath);
		if(File.Exists(MyUrlCollection.AtlasDefSDPath))
		{
			fileurl = "file:///" + MyUrlCollection.AtlasDefSDPath;
			textureUrl = "file:///" + MyUrlCollection.AtlasAtlasSDPath;
		}
		else
		{
			localfileurl = Res.GetStreamingPath(Res.SpriteAtlasDef());
			localtextureUrl = Res.GetStreamingPath(Res.SpriteAtlasAtlas());
			fileurl = localfileurl;
			textureUrl = localtextureUrl;
		}

		AssetBundle assetbundle;
		Texture2D t;
		Texture2D collectiontexture;
		TextAsset fileContents;
		using(download = new WWW(fileurl))
		{
			yield return download;
			
			if(!string.IsNullOrEmpty(download.error))
			{
				if(error != null)
					error(download.error);
			}
			else
			{
				using(var textureDownload = new WWW(textureUrl))
				{
					yield return textureDownload;
					
					if(!string.IsNullOrEmpty(textureDownload.error))
					{
						// error
						if(error != null)
							error(textureDownload.error);
					}
					else
					{
						assetbundle = download.assetBundle;
						
						t = assetbundle.Load(Res.GetAtlasTextureName(), typeof(Texture2D)) as Texture2D as Texture2D;
						collectiontexture = textureDownload.texture;
						
						// Loading Atlas Data
						fileContents = assetbundle.Load(Res.GetAtlasdefAssetName(), typeof(TextAsset)) as TextAsset;
						if(fileContents == null)
						{
							if(error != null)
								error(String.Format("Map class {0} do not exit.", material.name));
						}
						else
						{
							if(material is UnityEngine.Material)
							{
								UIAtlas old = atlas;
								while(old.replacement != null)
								{
									if(old.replacement is UIAtlas)
									{
										old = old.replacement as UIAtlas;
									}
								}
								old.name = material.name;
								material = old.spriteMaterial;
								material.mainTexture = collectiontexture;
								
								old.spriteMaterial = material;
								
								// Refresh
								GUI_GarrisonB_TroopList garrison = (GUI_GarrisonB_TroopList) UnityEngine.Object.FindObjectOfType(typeof(GUI_GarrisonB_TroopList));
								if (garrison != null)
								{
									garrison.ReloadTroopsInfo();
								}
								
								foreach(GUI_VipBase vip in Resources.FindObjectsOfTypeAll(typeof(GUI_VipBase)))
								{
									vip.UpdateAtlas(old);
								}
								
								// Refresh
								GUI_RecruitB recruit = (GUI_RecruitB) UnityEngine.Object.FindObjectOfType(typeof(GUI_RecruitB));
								if (recruit != null)
								{
									recruit.SetUnitTimer();
									recruit.CancelOnClick();
								}

								// Refresh Head Icon
								foreach (GameObject startingMenu in GameObject.FindGameObjectsWithTag("StartingMenu"))
								{
									StartingMenuGUIController[] StartingMenuList = (StartingMenuGUIController[]) startingMenu.GetComponentsInChildren(typeof(StartingMenuGUIController));
									foreach(StartingMenuGUIController startingMenuGUIController in StartingMenuList)
									{
										startingMenuGUIController.UpdateEffect();
									}
								}
								
								// Release the part of the image set created by Unity.
								if (unload)
								{
									_SYS_CTRL.Unload("Atlases/Scripts/Bundle");
								}

								if(complete != null)
									complete();
							}
							else if(error != null)
							{
								error(String.Format("Map file {0} do not exit.", material.name));
							}
						}
					}
				}
				
				download.Dispose();
			}
		}

		yield break;
	}
	
	public IEnumerator GetTroopsImg(int troopId,Action<Texture2D, Texture2D> complete, Action<string> error)
	{
		string fileurl;
		string textureUrl;
		
		string localtextureUrl;
		string localfileurl;
		WWW download;
		
		
		string extension;
		
		string dirName;
		
		TroopsInfo troopsInfo = _SYS_CTRL.data.GetTroopsInfo(troopId);
		
 		if(File.Exists(MyUrlCollection.TroopSDFilePath(troopsInfo.imagePathA, troopsInfo.imagePathB)))
		{
			dirName = troopsInfo.imagePathA;
			extension = troopsInfo.imagePathB;
			fileurl = "file:///" + MyUrlCollection.TroopSDFilePath(dirName, extension);
			textureUrl = "file:///" +  MyUrlCollection.TroopSDTexturePath(Res.SpriteTroopsAtlas(dirName, extension),dirName,extension);
		}
		else
		{
			dirName = "0";
			extension = "0";
			localfileurl = Res.GetStreamingPath(Res.SpriteTroopsDef(dirName, extension));
			localtextureUrl = Res.GetStreamingPath(Res.SpriteTroopsAtlas(dirName, extension));
			fileurl =  localfileurl;
			textureUrl =  localtextureUrl;
		}
		
		
		using(download = new WWW(fileurl))
		{
			yield return download;
			if(!string.IsNullOrEmpty(download.error))
			{
				// error
				if(error != null)
					error(download.error);
			}
			else
			{
				using(var textureDownload = new WWW(textureUrl))
				{
					yield return textureDownload;
					if(!string.IsNullOrEmpty(textureDownload.error))
					{
						// error
						if(error != null)
							error(textureDownload.error);
					}
					else
					{
						AssetBundle assetbundle = download.assetBundle;
						UnityEngine.Object t,small_t;
						
						t = assetbundle.Load(Res.SpriteTroopsTextureName(troopId),typeof(Texture2D)) as Texture2D as Texture2D;
						small_t = assetbundle.Load(Res.SpriteTroopsTextureSmallName(troopId),typeof(Texture2D)) as Texture2D as Texture2D;
						
						if(complete != null)
						{
							if (t == null)
							{
								complete((Texture2D)small_t,null);
							}
							else  
							{
								complete((Texture2D)t, (Texture2D) small_t);
							}
						}
					}
				}
			}
		}
		
		yield break;
	}
}
