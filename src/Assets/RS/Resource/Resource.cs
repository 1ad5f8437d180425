/*
 * Keeps a local copy of a server-provided XML resource list in the app sandbox, parses it into
 * static state, and downloads only the files that are missing locally or whose MD5 differs from
 * the list. getResList asks WebAPI for the list URL, downloads the list and parses it.
 * getResourceDownload then walks the parsed entries, fills the progress counters and fetches each
 * outdated file one at a time, possibly as numbered parts. All state is static and shared, so
 * getResList must run before downloading, because only it sets mResListFileURL. A second class
 * wraps PlayerPrefs for general keys, a UUID, purchase data and a resource version.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using RS;
using RS.SelvaTec;

namespace RS
{
	public class Resource : ManagerBase<Resource>
	{
		public Resource()
		{
		}

		/// <summary>
		/// Set only by getResListCoroutine; getResourceDownloadCoroutine derives the per-file base
		/// URL from it.
		/// </summary>
		static private string		mResListFileURL = string.Empty;
		/// <summary>
		/// Raw XML text of the resource list, which Deserialize parses.
		/// </summary>
		static private string		mResListReceipt = string.Empty;
		static public  string		mResLocalListFile = string.Empty;
		static private string		mHotfixAppVer = string.Empty;
		static private int			mResVersion = 0;
		static private int			mOSType = 0;
		/// <summary>
		/// Never written anywhere in this class, so it stays empty unless filled from outside.
		/// </summary>
		static private List<string>	mGroupNameList = new List<string>();
		/// <summary>
		/// Cleared and refilled by each Deserialize call.
		/// </summary>
		static private List<ResourceFile>	mResourceFileList = new List<ResourceFile>();

		/// <summary>
		/// Progress counters, reset at the start of every resource download. mDownloaded counts
		/// files, mDownloadCount and mDownloadedSection count parts, and the two sums count bytes.
		/// </summary>
		static private int			mDownloaded = 0;
		static private int			mDownloadCount = 0;
		static private int			mDownloadedSection = 0;
		static private long			mDownloadSumLength = 0;
		static private long			mDownloadedSum = 0;

		static public string ResListFileURL
		{
			get { return mResListFileURL; }
		}

		static public string ResListReceipt
		{
			get { return mResListReceipt; }
		}

		static public string HotfixAppVer
		{
			get { return mHotfixAppVer; }
		}

		static public int ResVersion
		{
			get { return mResVersion; }
		}

		static public int OSType
		{
			get { return mOSType; }
		}

		static public List<string> GroupNameList
		{
			get { return mGroupNameList; }
		}

		static public List<ResourceFile> ResourceFileList
		{
			get { return mResourceFileList; }
		}

		static public int Downloaded
		{
			get { return mDownloaded; }
		}

		/// <summary>
		/// Fraction of all listed files that are present and current, e.g. 3 of 12 gives 0.25.
		/// </summary>
		static public double HumanDownloaded
		{
			get { return (double)mDownloaded / (double)mResourceFileList.Count; }
		}

		static public int DownloadCount
		{
			get { return mDownloadCount; }
		}

		static public int DownloadedSection
		{
			get { return mDownloadedSection; }
		}

		/// <summary>
		/// Part-level progress; each call to the finished action in getDownloadFileCoroutine2 adds
		/// one to the numerator.
		/// </summary>
		static public double HumanDownloadedSection
		{
			get { return (double)mDownloadedSection / (double)mDownloadCount; }
		}

		static public long DownloadSumLength
		{
			get { return mDownloadSumLength; }
		}

		static public long DownloadedSum
		{
			get { return mDownloadedSum; }
		}

		/// <summary>
		/// Byte progress over the group-filtered files; files already up to date are counted as
		/// done in advance.
		/// </summary>
		static public double HumanDownloadedSum
		{
			get { return (double)mDownloadedSum / (double)mDownloadSumLength; }
		}

		static public void Initialize()
		{
			// Unlike IsExistListFile, this creates the sandbox folder when it is missing, so later
			// downloads can write into it.
			string resOutPutFolder = Common.AppContentsPathSandbox;

			// load resList
			string resFileName = "bundle.lst";
			if (!Directory.Exists(resOutPutFolder))
			{
				Directory.CreateDirectory(resOutPutFolder);
			}

			mResLocalListFile = resOutPutFolder + "/" + resFileName;
			if (File.Exists(mResLocalListFile))
			{
				mResListReceipt = File.ReadAllText(mResLocalListFile);
				Deserialize();
			}
		}

		/// <summary>
		/// Re-reads and re-parses the local list on every call, replacing the in-memory state. It
		/// returns false and changes only mResLocalListFile when no list file exists.
		/// </summary>
		static public bool IsExistListFile()
		{
			string resOutPutFolder = Common.AppContentsPathSandbox;
			string resFileName = "bundle.lst";
			mResLocalListFile = resOutPutFolder + "/" + resFileName;
			if (File.Exists(mResLocalListFile))
			{
				mResListReceipt = File.ReadAllText(mResLocalListFile);
				Deserialize();

				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns the resversion attribute of the local list, or -1 when there is no local list.
		/// </summary>
		static public int GetVersion()
		{
			if (IsExistListFile() == true)
			{
				return ResVersion;
			}

			return -1;
		}

		// get the latest resList from server
		static public void getResList(MonoBehaviour mb)
		{
			mb.StartCoroutine(getResListCoroutine(mb));
		}

		// get each resource from server and update the older files
		static public void getResourceDownload(MonoBehaviour mb, string[] groupName=null)
		{
			mb.StartCoroutine(getResourceDownloadCoroutine(mb, groupName));
		}

		/// <summary>
		/// Two steps: fetch the list URL through WebAPI, then download the list to
		/// mResLocalListFile. The parsed text comes from WebAPI.Message, not from reading the saved
		/// file back.
		/// </summary>
		static private IEnumerator getResListCoroutine(MonoBehaviour mb)
		{
			PreCoroutine();
			WebAPI.getResListFileURL(mb);
			while (WebAPI.isDone() == false)
			{
				yield return null;
			}

			// On a failed URL request, PostCoroutine still runs to pair with PreCoroutine, and no
			// list is downloaded.
			if (WebAPI.isError() == true)
			{
				PostCoroutine();
				yield break;
			}

			Action finished = (()=>
			{
				mResListFileURL = WebAPI.getResponseKeyString("resListFileURL");
				Debug.Log (mResListFileURL);
				Debug.Log (mResLocalListFile);

				Action act = (()=>
				{
					// deserialize resList
					mResListReceipt = WebAPI.Message;
					Deserialize();
					PostCoroutine();
				});

				// download resList from serve
				mb.StartCoroutine(getDownloadFileCoroutine(mb, mResListFileURL, mResLocalListFile, act, null));
			});

			NextCoroutine(finished);
		}

		/// <summary>
		/// First pass decides which files need downloading and sets the counters. Second pass
		/// downloads those files strictly one after another, waiting on a local flag before
		/// starting the next.
		/// </summary>
		static private IEnumerator getResourceDownloadCoroutine(MonoBehaviour mb, string[] groupNameFilter=null)
		{
			PreCoroutine();

			string resOutPutFolder = Common.AppContentsPathSandbox;

			mDownloaded = 0;
			mDownloadCount = 0;
			mDownloadedSection = 0;
			mDownloadSumLength = 0;
			mDownloadedSum = 0;

			List<ResourceFile> downloadFileList = new List<ResourceFile>();
			for(int i=0;i<mResourceFileList.Count;i++)
			{
				// The file name encodes group, subfolder and file split by dots, e.g.
				// "ui.tex.icon.png" gives group "ui", folder "tex" and local path
				// sandbox/tex/icon.png.
				string fileName = Path.GetFileName(mResourceFileList[i].resourcePath);
				string fileNameOrg = fileName.Substring(0,fileName.IndexOf("."));
				fileName = fileName.Remove(0,fileName.IndexOf(".")+1);
				string resPathOrg = fileName.Substring(0,fileName.IndexOf("."));
				fileName = resOutPutFolder + "/" + resPathOrg + "/" + fileName.Remove(0,fileName.IndexOf(".")+1);
				Debug.Log ("group:" + fileNameOrg + " path:" + resPathOrg + " file:" + Path.GetFileName(fileName));

				bool isnew = false;
				// A null filter selects every group. Entries outside the filter are never marked
				// new, so they are skipped, yet still counted in mDownloaded if they exist
				// locally.
				if (groupNameFilter == null || 0 <= Array.IndexOf(groupNameFilter, fileNameOrg))
				{
					if (!File.Exists(fileName))
					{
						isnew = true;
					}
					else
					{
						// check hash
						byte[] bytes = File.ReadAllBytes(fileName);
						string hashstr = Encryption.MD5Encode(bytes);
						if (mResourceFileList[i].hash != hashstr)
						{
							isnew = true;
							Debug.Log ("hash check error [" + fileName + "]:" + mResourceFileList[i].hash + "/" + hashstr);
						}
					}

					mDownloadSumLength += mResourceFileList[i].resourceSize;
					if (isnew == false)
					{
						mDownloadedSum += mResourceFileList[i].resourceSize;
					}
				}

				if (isnew == true)
				{
					downloadFileList.Add(mResourceFileList[i]);
					// A positive part count adds that many parts; otherwise the file counts as
					// one, so mDownloadCount is measured in parts.
					if (mResourceFileList[i].revised_resourceStatus > 0)
					{
						mDownloadCount += mResourceFileList[i].revised_resourceStatus;
					}
					else
					{
						mDownloadCount++;
					}
				}

				if (isnew == false && File.Exists(fileName) == true)
				{
					mDownloaded++;
				}
			}

			Debug.Log ("mDownloadListCount:" + mDownloadCount + " " + mDownloadedSum + " / " + mDownloadSumLength);

			// Base for resource files: the list URL up to "/resList" with "/resFile" appended. For
			// example, "a/b/resList/x" becomes "a/b/resFile", and each resourcePath is added to
			// it.
			int pos = mResListFileURL.IndexOf("/resList");
			string resurl = mResListFileURL.Substring(0,pos) + "/resFile";
			for (int i=0;i<downloadFileList.Count;i++)
			{
				string fileName = Path.GetFileName(downloadFileList[i].resourcePath);
				fileName = fileName.Remove(0,fileName.IndexOf(".")+1);
				string resPathOrg = fileName.Substring(0,fileName.IndexOf("."));
				fileName = resOutPutFolder + "/" + resPathOrg + "/" + fileName.Remove(0,fileName.IndexOf(".")+1);

				if (Directory.Exists(resOutPutFolder + "/" + resPathOrg) == false)
				{
					Debug.Log ("CreateDirectory:" + resOutPutFolder + "/" + resPathOrg);
					Directory.CreateDirectory(resOutPutFolder + "/" + resPathOrg);
					Debug.Log ("CreateDirectory:ok");
				}

				bool ascop_done = false;
				int  ascop_error = 0;
				// The callbacks capture i and fileName safely because the loop waits below until
				// this download finishes before moving on.
				mb.StartCoroutine(getDownloadFileCoroutine2(mb, resurl+downloadFileList[i].resourcePath, downloadFileList[i].revised_resourceStatus, fileName, (()=>{
					if (File.Exists(fileName) == true)
					{
						try
						{
							// The list's time value is used as DateTime ticks, which stamps the
							// local file with the server's creation time.
							File.SetLastWriteTime(fileName, new DateTime(downloadFileList[i].resourceCreate));

							Debug.Log (" SetLastWriteTime ok");

							mDownloaded++;
							Debug.Log ("download:[" + (i+1) + "/" + downloadFileList.Count + "]" + fileName + " ok");
						}
						catch(Exception e)
						{
							Debug.Log (e.ToString());
						}
					}
					else
					{
						Debug.Log (" download file not found:"+fileName);
					}
					ascop_done = true;
				}), (()=>{
					ascop_done = true;
					// A flagged error ends the loop below, leaving the remaining files
					// undownloaded; PostCoroutine still runs.
					ascop_error = 1;
					Debug.Log ("download:[" + (i+1) + "/" + downloadFileList.Count + "]" + fileName + " error");
				})));
				while(ascop_done == false)
				{
					yield return null;
				}

				if (ascop_error == 1)
				{
					break;
				}
			}

			PostCoroutine();
		}

		/// <summary>
		/// Single-request download used for the list. The whole response is written over fileName,
		/// then success is called.
		/// </summary>
		static private IEnumerator getDownloadFileCoroutine(MonoBehaviour mb, string url, string fileName, Action success=null, Action error=null)
		{
			PreCoroutine();
			Debug.Log ("getDownloadFileCoroutine:begin "+url);
			WebAPI.getDownloadFile(mb, url);
			while (WebAPI.isDone() == false)
			{
				yield return null;
			}

			if (WebAPI.isError() == true)
			{
				if (error != null)
				{
					error();
				}
				yield break;
			}

			Action finished = (()=>
			{
				Debug.Log (" download ok");

				using (var fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
				{
					try
					{
						fileStream.Write(WebAPI.Content, 0, WebAPI.Content.Length);
						Debug.Log (" filestreeam write ok ["+WebAPI.Content.Length+"]");
					}
					catch(Exception e)
					{
						Debug.Log (e.ToString());
						// A write failure is only recorded on WebAPI; success is still invoked
						// afterwards.
						WebAPI.setError((int)WebAPI.ErrorStatus.WRITE_DATA);
					}
				}
				if (success != null)
				{
					success();
				}
			});

			// The write happens inside finished, which is handed to NextCoroutine together with
			// error.
			NextCoroutine(finished, error);

			Debug.Log("getDownloadFileCoroutine:end");
		}

		/// <summary>
		/// Multi-part download. Parts are requested in order and appended to one file, and success
		/// is called after the loop.
		/// </summary>
		static private IEnumerator getDownloadFileCoroutine2(MonoBehaviour mb, string url, int numOfParts, string fileName, Action success=null, Action error=null)
		{
			PreCoroutine();
			Debug.Log ("getDownloadFileCoroutine2:begin");

			// Opening with Create and closing at once truncates any old file, so the appends below
			// start from empty.
			using (var fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
			{
			}

			// With numOfParts 0 the loop is skipped and the result is an empty file.
			for (int i=0;i<numOfParts;i++)
			{
				if (numOfParts > 1)
				{
					Debug.Log (" dowload " + url + string.Format(".part{0:D4}",i+1));
					// Part names are numbered from 1 and padded to four digits, e.g. url.part0001
					// and then url.part0002.
					WebAPI.getDownloadFile(mb, url + string.Format(".part{0:D4}",i+1));
				}
				else
				{
					Debug.Log (" dowload " + url);
					WebAPI.getDownloadFile(mb, url);
				}
				while (WebAPI.isDone() == false)
				{
					yield return null;
				}

				if (WebAPI.isError() == true)
				{
					if (error != null)
					{
						error();
					}
					break;
				}

				Debug.Log (" download ok ["+(i+1)+"/"+numOfParts+"]");

				Action finished = (()=>
				{
					mDownloadedSection++;
					mDownloadedSum += WebAPI.Content.Length;

					using (var fileStream = new FileStream(fileName, FileMode.Append, FileAccess.Write))
					{
						// Only in the first part of a multi-part file, every byte after the first
						// is XORed with the first byte before writing; the first byte is written
						// unchanged.
						if (numOfParts > 1 && i == 0)
						{
							for(int bi=1;bi<WebAPI.Content.Length;bi++)
							{
								WebAPI.Content[bi] ^= WebAPI.Content[0];
							}
						}
						try
						{
							fileStream.Write(WebAPI.Content, 0, WebAPI.Content.Length);
							Debug.Log (" filestreeam write ok ["+WebAPI.Content.Length+"]");
						}
						catch(Exception e)
						{
							Debug.Log (e.ToString());
							WebAPI.setError((int)WebAPI.ErrorStatus.WRITE_DATA);
						}
					}
				});

				NextCoroutine(finished, error);
			}
			if (success != null)
			{
				success();
			}
			Debug.Log ("getDownloadFileCoroutine2:end");
		}

		/// <summary>
		/// Expects a root element with appversion, resversion and ostype attributes and a files
		/// child whose entries hold url, length, time and hash. A missing node or a non-numeric
		/// value throws during parsing.
		/// </summary>
		static private void Deserialize()
		{
			// resList parse
			mResourceFileList.Clear();

			XmlDocument xmldoc = new XmlDocument();
			xmldoc.LoadXml(mResListReceipt);
			XmlNode root = xmldoc.DocumentElement;
			mHotfixAppVer = ((XmlElement)root).GetAttribute("appversion");
			mResVersion = int.Parse(((XmlElement)root).GetAttribute("resversion"));
			mOSType = int.Parse(((XmlElement)root).GetAttribute("ostype"));

			XmlNodeList fileList = root.SelectSingleNode("files").ChildNodes;
			foreach (XmlNode file in fileList)
			{
				string res_name = file.SelectSingleNode("url").InnerText;
				string part_size = "0";
				string num_of_parts = "1";
				// If url has any attribute, both partsize and partnum are read; otherwise the
				// defaults of part size 0 and one part apply.
				if (file.SelectSingleNode("url").Attributes.Count > 0)
				{
					part_size = file.SelectSingleNode("url").Attributes["partsize"].Value;
					num_of_parts = file.SelectSingleNode("url").Attributes["partnum"].Value;
				}
				long size = long.Parse(file.SelectSingleNode("length").InnerText);
				long time = long.Parse(file.SelectSingleNode("time").InnerText);
				string hash = file.SelectSingleNode("hash").InnerText;

				mResourceFileList.Add(new ResourceFile(res_name, size, time, hash, int.Parse(part_size), int.Parse(num_of_parts)));
			}
		}
	}

	/// <summary>
	/// Thin static wrappers over PlayerPrefs. Most setters call PlayerPrefs.Save to flush
	/// immediately.
	/// </summary>
	public class Save
	{
		public Save()
		{
		}

		// [common KVS]
		static public bool chkKV(string key)
		{
			return PlayerPrefs.HasKey(key);  
		}
		static public string getKV(string key)
		{  
			return PlayerPrefs.GetString(key); 
		}
		static public void setKV(string key, string val)
		{  
			PlayerPrefs.SetString(key, val);  
			PlayerPrefs.Save();
		}
		static public void clrKV(string key)
		{  
			PlayerPrefs.DeleteKey(key);  
			PlayerPrefs.Save();
		}

		// [UUID]
		static public bool chkUUID()
		{  
			return PlayerPrefs.HasKey("UUID");  
		}
		static public string getUUID()
		{  
			return PlayerPrefs.GetString("UUID"); 
		}
		static public void setUUID(string val)
		{  
			PlayerPrefs.SetString("UUID", val);  
			PlayerPrefs.Save();
		}
		static public void clrUUID()
		{  
			PlayerPrefs.DeleteKey("UUID");  
			PlayerPrefs.Save();
		}

		// [Purchases]
		static public void setPurchasesTransactionId(int tranid)
		{
			// This is the only setter that does not call PlayerPrefs.Save, so the value is flushed
			// by the next Save or when the application quits.
			PlayerPrefs.SetInt("tranId", tranid);  
		}

		/// <summary>
		/// True if any one of the three receipt keys exists; tranId and productId are not checked.
		/// </summary>
		static public bool chkPurchasesInfo()
		{  
			if (PlayerPrefs.HasKey("receiptData") ||
				PlayerPrefs.HasKey("purchaseData") ||
				PlayerPrefs.HasKey("dataSignature") )
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Missing keys come back as PlayerPrefs defaults: 0 for tranId and an empty string for the
		/// rest.
		/// </summary>
		static public Dictionary<string, object> getPurchasesInfo()
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			dict.Add("tranId", PlayerPrefs.GetInt("tranId"));  
			dict.Add("productId", PlayerPrefs.GetString("productId"));  
			dict.Add("receiptData", PlayerPrefs.GetString("receiptData"));  
			dict.Add("purchaseData", PlayerPrefs.GetString("purchaseData"));  
			dict.Add("dataSignature", PlayerPrefs.GetString("dataSignature"));  
			return dict;
		}
		static public void setPurchasesInfo(string productid, string receiptdata, string purchasedata, string signature)
		{
			PlayerPrefs.SetString("productId", productid);  
			PlayerPrefs.SetString("receiptData", receiptdata);  
			PlayerPrefs.SetString("purchaseData", purchasedata);  
			PlayerPrefs.SetString("dataSignature", signature);  
			PlayerPrefs.Save();
		}
		static public void clrPurchasesInfo()
		{  
			PlayerPrefs.DeleteKey("tranId");  
			PlayerPrefs.DeleteKey("productId");  
			PlayerPrefs.DeleteKey("receiptData");  
			PlayerPrefs.DeleteKey("purchaseData");  
			PlayerPrefs.DeleteKey("dataSignature");  
			PlayerPrefs.Save();
		}

		// [Resource]
		static public bool chkResVer()
		{  
			return PlayerPrefs.HasKey("ResVer");  
		}
		/// <summary>
		/// The first call stores 1, so this never reports the key as missing.
		/// </summary>
		static public int getResVer()
		{
			if (chkResVer() == false)
			{
				setResVer(1);
			}
			return PlayerPrefs.GetInt("ResVer"); 
		}
		static public void setResVer(int val)
		{  
			PlayerPrefs.SetInt("ResVer", val);  
			PlayerPrefs.Save();
		}
	}

}
