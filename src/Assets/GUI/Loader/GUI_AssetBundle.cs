/*
 * Loads troop art from asset bundles through WWW, preferring a downloaded copy on disk and falling
 * back to one bundled in StreamingAssets. Both methods are coroutines on a lazily created
 * singleton, so callers must drive them with a MonoBehaviour's StartCoroutine. Each fetches the
 * bundle first, then a PNG beside it, and reports the first failure through the error callback;
 * either callback may be null.
 */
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
		Debug.Log("Path:" + SharePathManager.instance.GetTroopsIconPath());
		if(File.Exists(SharePathManager.instance.GetTroopsIconPath().Replace("file://", string.Empty) + "atlas"))
		{
			fileurl = SharePathManager.instance.GetTroopsIconPath() + "atlas";
			textureUrl = SharePathManager.instance.GetTroopsIconPath() + "atlas.png";
		}
		else
		{
			localfileurl = "file://" + Application.streamingAssetsPath + "/TroopsIcon/atlas";
			localtextureUrl = "file://" + Application.streamingAssetsPath + "/TroopsIcon/atlas.png";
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
						
						t = assetbundle.Load("atlas", typeof(Texture2D)) as Texture2D;
						collectiontexture = textureDownload.texture;
						
						// Loading Atlas Data
						fileContents = assetbundle.Load("atlasdef", typeof(TextAsset)) as TextAsset;
						// Unload(false) frees the bundle but keeps the assets already loaded from
						// it.
						assetbundle.Unload(false);
						// Without the atlasdef text asset the load is reported as an error and the
						// atlas is left unchanged.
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
								// Walks the replacement chain to its last atlas, so that atlas is
								// the one that receives the new texture.
								while(old.replacement != null)
								{
									if(old.replacement is UIAtlas)
									{
										old = old.replacement as UIAtlas;
									}
								}
								// The final atlas takes the starting material's name, and its own
								// material's main texture becomes the downloaded PNG.
								old.name = material.name;
								material = old.spriteMaterial;
								material.mainTexture = collectiontexture;
								
								old.spriteMaterial = material;
								
								// Release the part of the image set created by Unity.
								if (unload)
								{
									// Asks Unity to free assets that nothing references any more
									// after the texture swap.
									Resources.UnloadUnusedAssets();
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
		
		
 		// With troopId 12 and the file present, the bundle is …12 and the image …12.png; otherwise
 		// the bundled files 0 and 0.png are used.
 		if(File.Exists(SharePathManager.instance.GetTroopsImgPath().Replace("file://", string.Empty) + troopId))
		{
			dirName = SharePathManager.instance.GetTroopsImgPath();
			extension = troopId.ToString();
			fileurl = dirName + extension;
			textureUrl = dirName + extension + ".png";
		}
		else
		{
			dirName = "file://" + Application.streamingAssetsPath + "/TroopsImages/";
			extension = "0";
			localfileurl = dirName + extension;
			localtextureUrl = dirName + extension + ".png";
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
						
						// Asset names come from the troop id, e.g. troops_12 and troops_12_a, even
						// when the fallback bundle was loaded.
						t = assetbundle.Load("troops_" + troopId,typeof(Texture2D)) as Texture2D;
						small_t = assetbundle.Load("troops_" + troopId + "_a",typeof(Texture2D)) as Texture2D;
						assetbundle.Unload(false);
						
						if(complete != null)
						{
							// When the main texture is missing, the _a texture is passed first and
							// the second argument is null.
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
