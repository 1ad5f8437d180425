using System.IO;
using Xunit;

public class AssetTests
{
	[Fact]
	public void TextDownloadedIntoItsBundleFolderIsReadInsteadOfTheBuiltInAsset()
	{
		string dir = Device.NewStart();
		Directory.CreateDirectory(Path.Combine(dir, "Information"));
		File.WriteAllText(Path.Combine(dir, "Information", "infoTextSet.txt"), "# talk\nGreet\tHello\n\tWelcome back\n");
		RexAssetBundle.RemoveAllAssets();
		ShareInfoTextSet.RemoveInstance();

		Assert.Equal(new[] { "Hello", "Welcome back" }, ShareInfoTextSet.Instance["Greet"]);
	}
}
