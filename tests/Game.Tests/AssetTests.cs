/*
 * Checks that a text file in the downloaded bundle folder is read instead of the built-in asset
 * once both loaders are reset.
 */
using System.IO;
using Xunit;

public class AssetTests
{
	[Fact]
	public void TextDownloadedIntoItsBundleFolderIsReadInsteadOfTheBuiltInAsset()
	{
		string dir = Path.Combine(Device.NewStart(), "AssetBundle");
		Directory.CreateDirectory(Path.Combine(dir, "Information"));
		// The line starting with a tab adds to the key above it, so Greet gives two texts.
		File.WriteAllText(Path.Combine(dir, "Information", "infoTextSet.txt"), "# talk\nGreet\tHello\n\tWelcome back\n");
		RexAssetBundle.RemoveAllAssets();
		ShareInfoTextSet.RemoveInstance();

		Assert.Equal(new[] { "Hello", "Welcome back" }, ShareInfoTextSet.Instance["Greet"]);
	}
}
