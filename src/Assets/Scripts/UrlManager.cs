/*
 * Shows an HTML page in a web view that is placed at a given rectangle on the screen. Open only
 * stores the rectangle, the start address and the callback. The Start coroutine then resolves the
 * address, hands the callback to Init, loads the page, sets the margins and shows the view.
 * Location swaps the address and reloads it through the same resolution step. Addresses starting
 * with "http" or "file:" are used unchanged. Any other name is looked for on disk, and if it is
 * missing it is copied out of a bundled Resources text asset first.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// 表示するHTMLを管理する
/// </summary>
public class HTMLView : WebViewObject
{
	public delegate void delegatefunc( string theURL );

	private System.Action< string >	onCallBack;			// html finish call back

	private	string		baseUrl;

	private	int			x = 0;			// x_pos
	private	int			y = 0;			// y_pos
	private	int			width = 0;		// width
	private int			height = 0;		// hight

	private	string		actualPath = string.Empty;		// 実際にHTMLが存在するパス
	private	string		url = string.Empty;				// WebViewに入力するURL(actualPathを含む)

	/// <summary>
	/// Nothing is drawn here; the stored values are only read when Start runs, so they must be set
	/// before that.
	/// </summary>
	public void Open( string theBaseURL, int theXpos, int theYpos, int theWidth, int theHeight, System.Action<string> theCallBack )
	{
		onCallBack 	= theCallBack;
		x = theXpos;
		y = theYpos;
		width  = theWidth;
		height = theHeight;
		baseUrl= theBaseURL;
	}

	public void Close()
	{
		Destroy( gameObject );
	}

	/// <summary>
	/// Only reloads the page; Init, the margins and the visibility set in Start are kept as they
	/// are.
	/// </summary>
	public void Location( string theURL )
	{
		baseUrl = theURL;
		StartCoroutine( LocationCo() );
	}

	private IEnumerator Start()
	{
		url = string.Empty;
		yield return StartCoroutine( LoadFromFile() );

		Init( (theShouldCloseURL) =>
		{
			onCallBack( theShouldCloseURL );
		});

		LoadURL( url );
		// Margins are distances from each screen edge, so the right and bottom ones come from the
		// far corner: a screen 1080 wide with x 40 and width 1000 gives a right margin of 40.
		SetMargins( x, y, Screen.width - (x+width), Screen.height - (y+height) );
		SetVisibility( true );
	}

	private IEnumerator LocationCo()
	{
		yield return StartCoroutine( LoadFromFile() );

		LoadURL( url );
	}

	/// <summary>
	/// 表示するHTMLのURLを作成する
	/// ローカルファイルの場合でDynamicHTML/以下に存在しない場合は、PersistentDataPathに展開する
	/// </summary>
	private IEnumerator LoadFromFile()
	{
		string txt = string.Empty;

		// TLからのURLは変更しない
		if (
			baseUrl.IndexOf( "http" ) == 0 || 
			baseUrl.IndexOf( "file:" ) == 0
			)
		{
			// httpが含まれるているのは通信時の動的レスポンスを使用する
			url = baseUrl;
			yield break;
		}

		// The prefix decides which directory is searched; either way a missing file drops through
		// to the Resources fallback below.
		if ( baseUrl.IndexOf( "mbox_" ) == 0 || baseUrl.IndexOf( "mainte_" ) == 0 )
		{
			// fileの場合はPersistentDataPathのDynamicHTMLの下を見て無ければResourcesフォルダから読み込む
			string tmpPath = global::SharePathManager.instance.GetMBoxPath() + baseUrl;

			// 明示的にネットから読み込まれたなら、そちらを使用する
			if ( File.Exists(tmpPath) )
			{
				actualPath = tmpPath;
				yield return null;
				url = "file://" + actualPath;
				yield break;
			}
		}
		else
		{
			string tmpPath = global::SharePathManager.instance.GetHTMLFilePath() + baseUrl;

			// 明示的にネットから読み込まれたなら、そちらを使用する
			if ( File.Exists(tmpPath) )
			{
				actualPath = tmpPath;
				yield return null;
				url = "file://" + actualPath;
				yield break;
			}
		}

		// Only the file name without its extension picks the asset, so "a/b.html" loads "HTML/b".
		var parsedPath = Path.GetFileNameWithoutExtension( baseUrl );
		var assets = Resources.Load( "HTML/" + parsedPath ) as TextAsset;

		txt = System.Text.Encoding.UTF8.GetString(assets.bytes);

		// baseURLをローカルでホストに保存する
		actualPath = SharePathManager.instance.BasePath + "/HTML/" + baseUrl;
		// The directories are created first so that the writer can open a path that sits in
		// subfolders of baseUrl.
		Directory.CreateDirectory(Path.GetDirectoryName(actualPath));
		StreamWriter writer = new StreamWriter(actualPath, false, Encoding.UTF8);
		writer.Write(txt);
		writer.Close();

		url = "file://" + actualPath;
	}
}
