/*
 * Resolves asset paths to objects, preferring a matching file in the downloaded content folder
 * (read as a text asset) over Resources.Load. Results are cached in one of two dictionaries: the
 * static one filled by Load and the per-instance one filled by the LoadAsset coroutines. Load
 * checks the instance cache before the static one, so assets preloaded by LoadAsset are served
 * without touching disk. Each cache is emptied only by its own removal call, which can also
 * destroy the cached objects. CopyHTMLFolder separately mirrors the HTML files from the asset path
 * into the HTML folder, one file per frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

//-----------------------------------------------------------------------------
/// <summary>
/// ゲームのアセットをパスで読み込む.
/// RS.Resource がダウンロードしたファイル（アプリのコンテンツパス/バンドル名/ファイル名）を優先し、
/// 無ければアプリに含まれるもの（Resources）を使う. 読み込んだアセットは解除するまで持つ.
/// </summary>
//-----------------------------------------------------------------------------
public class RexAssetBundle : SingletonMonoBehaviour<RexAssetBundle>
{
    private static Dictionary<string, Object> s_assets = new Dictionary<string, Object>();   // Load で読み込んだアセット.
    private Dictionary<string, Object> m_objects = new Dictionary<string, Object>();         // LoadAsset で読み込んだアセット.
    /// <summary>
    /// Number of LoadAsset coroutines still running, and IsLoading is true while it is above zero.
    /// Each run adds one on entry and removes it on both the error exit and the success exit.
    /// </summary>
    private int m_nLoading;

    /// <summary>
    /// アセットを返す（読み込み済みでなければ読み込む）.
    /// </summary>
    public static Object Load(string path, string bundleName = null)
    {
        Object asset;
        // The instance cache is checked first. A cached object that Unity has destroyed compares
        // equal to null, so it falls through to the static cache and a reload.
        if (Instance != null && Instance.m_objects.TryGetValue(path, out asset) && asset != null)
        {
            return asset;
        }
        if (!s_assets.TryGetValue(path, out asset) || asset == null)
        {
            // A failed load caches null, so the next call for the same path tries again.
            asset = LoadFile(path, bundleName);
            s_assets[path] = asset;
        }
        return asset;
    }

    /// <summary>
    /// アセットを読み込む. options は呼び出し側の読み込み指定（このローダーでは使わない）.
    /// </summary>
    public IEnumerator LoadAsset(string path, string bundleName = null, Action onLoaded = null, Action<string> onError = null, params bool[] options)
    {
        return LoadAsset(new string[] { path }, bundleName, onLoaded, onError, options);
    }

    public IEnumerator LoadAsset(string[] paths, string bundleName = null, Action onLoaded = null, Action<string> onError = null, params bool[] options)
    {
        m_nLoading++;
        foreach (string path in paths)
        {
            Object asset = LoadFile(path, bundleName);
            // Loads one path per frame, and the result is checked after the yield.
            yield return null;
            if (asset == null)
            {
                // The first missing path stops the run: onError gets that path and onLoaded is not
                // called. Paths already loaded in this run stay cached.
                m_nLoading--;
                if (onError != null) onError(path);
                yield break;
            }
            m_objects[path] = asset;
        }
        m_nLoading--;
        if (onLoaded != null) onLoaded();
    }

    public bool IsLoading()
    {
        return m_nLoading > 0;
    }

    /// <summary>
    /// LoadAsset で読み込んだアセットを解除する. isDestroy ならアセットも破棄する.
    /// </summary>
    public void RemoveObjAll(bool isDestroy = false)
    {
        Remove(m_objects, isDestroy);
    }

    /// <summary>
    /// Load で読み込んだアセットを解除する. isDestroy ならアセットも破棄する.
    /// </summary>
    public static void RemoveAllAssets(bool isDestroy = false)
    {
        Remove(s_assets, isDestroy);
    }

    /// <summary>
    /// アセットバンドルの HTML を HTML フォルダにコピーする.
    /// </summary>
    public IEnumerator CopyHTMLFolder()
    {
        // The asset path is given as a file URL, and removing the scheme leaves a file-system path
        // that Directory can use.
        string src = SharePathManager.instance.GetHTMLAssetPath().Replace("file://", "");
        string dst = SharePathManager.instance.GetHTMLFilePath();
        // The destination is created even when the source folder is missing.
        Directory.CreateDirectory(dst);
        if (!Directory.Exists(src))
        {
            yield break;
        }
        foreach (string file in Directory.GetFiles(src))
        {
            // Existing files are overwritten, one file per frame.
            File.Copy(file, dst + Path.GetFileName(file), true);
            yield return null;
        }
    }

    static void Remove(Dictionary<string, Object> assets, bool isDestroy)
    {
        if (isDestroy)
        {
            foreach (Object asset in assets.Values)
            {
                if (asset != null) Destroy(asset);
            }
        }
        // The dictionary is cleared whether or not the objects were destroyed.
        assets.Clear();
    }

    // ダウンロードしたファイルはテキストアセットとして読む. バンドル名が無ければパスのフォルダ名.
    static Object LoadFile(string path, string bundleName)
    {
        string name = Path.GetFileName(path);
        // Example: path UI/Icons/sword with no bundle name looks in the content path's Icons
        // folder for any file named sword.* and takes the first one returned.
        string dir = RS.Common.AppContentsPathSandbox + "/" + (bundleName ?? Path.GetFileName(Path.GetDirectoryName(path)));
        string file = Directory.Exists(dir) ? Directory.GetFiles(dir, name + ".*").FirstOrDefault() : null;
        if (file != null)
        {
            // A downloaded file always becomes a TextAsset holding its text, named after the
            // path's file name. When no such file exists, Resources.Load is used.
            return new TextAsset(File.ReadAllText(file)) { name = name };
        }
        return Resources.Load(path);
    }
}
