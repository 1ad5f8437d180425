// Stand-in for the game's server: the resource files it makes and serves, listed in the resList that RS.Resource reads.
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Linq;
using RS;

namespace GameServer
{
	public class ResourceSet
	{
		public const int RES_VERSION = 1;

		public const int PART_SIZE = 1024;

		private readonly Dictionary<string, byte[]> served = new Dictionary<string, byte[]>();

		private readonly string filePath;

		public string ListUrl { get; private set; }

		// Each package (group) "A" and "B" holds the troop image list img_<x>.lst that RexOnlineProc.CheckExpandFile checks, and the file it lists;
		// "A" holds the troops' images too.
		public ResourceSet(string baseUrl)
		{
			ListUrl = baseUrl + "resList.xml";
			filePath = new Uri(baseUrl).AbsolutePath + "resFile/";
			long time = DateTime.Now.Ticks;
			XElement files = new XElement("files");
			foreach (string suffix in new string[] { "a", "b" })
			{
				string group = suffix.ToUpperInvariant();
				string imageName = "img_" + suffix + "_0001.dat";
				byte[] image = MakeBytes(suffix == "a" ? PART_SIZE * 2 + 552 : 700);
				XElement list = new XElement("list", new XElement("file", new XElement("FileName", imageName), new XElement("FileLengh", image.Length)));
				AddFile(files, group + ".TroopsImages." + imageName, image, time);
				AddFile(files, group + ".TroopsImages.img_" + suffix + ".lst", Encoding.UTF8.GetBytes(list.ToString()), time);
			}
			// each troop's image, the bundle and its picture GUI_AssetBundle.GetTroopsImg reads as TroopsImages/NO and NO.png
			foreach (int no in GameApi.TroopNos)
			{
				AddFile(files, "A.TroopsImages." + no, MakeBytes(64), time);
				AddFile(files, "A.TroopsImages." + no + ".png", MakeBytes(64), time);
			}
			// the versus hub's banner, the bundle SharePvp.GetBannerAsync reads as VsBannerImages/vs_0001.unity3d
			AddFile(files, "A.VsBannerImages.vs_0001.unity3d", MakeBytes(64), time);
			XElement resList = new XElement("resList", new XAttribute("appversion", "1.0.0"), new XAttribute("resversion", RES_VERSION), new XAttribute("ostype", 2), files);
			served[new Uri(ListUrl).AbsolutePath] = Encoding.UTF8.GetBytes(resList.ToString());
		}

		public byte[] Get(string path)
		{
			byte[] bytes;
			return served.TryGetValue(path, out bytes) ? bytes : null;
		}

		// A file larger than PART_SIZE is served in parts .part0001...; bytes 1..n of the first part are XOR-ed with its byte 0.
		private void AddFile(XElement files, string name, byte[] data, long time)
		{
			XElement url = new XElement("url", "/" + name);
			int parts = (data.Length + PART_SIZE - 1) / PART_SIZE;
			if (parts > 1)
			{
				url.Add(new XAttribute("partsize", PART_SIZE), new XAttribute("partnum", parts));
				for (int i = 0; i < parts; i++)
				{
					byte[] part = data.AsSpan(i * PART_SIZE, Math.Min(PART_SIZE, data.Length - i * PART_SIZE)).ToArray();
					if (i == 0)
					{
						for (int b = 1; b < part.Length; b++)
						{
							part[b] ^= part[0];
						}
					}
					served[filePath + name + string.Format(".part{0:D4}", i + 1)] = part;
				}
			}
			else
			{
				served[filePath + name] = data;
			}
			files.Add(new XElement("file", url, new XElement("length", data.Length), new XElement("time", time), new XElement("hash", Encryption.MD5Encode(data))));
		}

		private static byte[] MakeBytes(int length)
		{
			byte[] data = new byte[length];
			for (int i = 0; i < length; i++)
			{
				data[i] = (byte)(i * 31 + 7);
			}
			return data;
		}
	}
}
