/*
 * Loads a tab-separated text asset from an asset bundle once, at construction, and serves its
 * entries by name through the indexer. Each entry starts on a two-column line holding the name and
 * the first text. Single-column lines after it are added to that entry until the next two-column
 * line. A missing asset leaves the table empty, and an unknown name returns an empty array rather
 * than null.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;


public class ShareInfoTextSet {
    private static ShareInfoTextSet instance = null;
    /// <summary>
    /// Maps each name to its lines of text; only load fills it.
    /// </summary>
    private Dictionary<string, string[]> m_smalltalkDic;

    // コンストラクタ
    private ShareInfoTextSet() {
        Awake();
    }

    // インスタンスの取得
    public static ShareInfoTextSet Instance {
        get {
            if( instance == null ) {
                instance = new ShareInfoTextSet();
            }
            return instance;
        }
    }

    // インスタンスの削除
    public static void RemoveInstance() {
        instance = null;
    }

    // テキストの取得
    public string[] this[string name] {
        get {
            string[] a_structData;
            if( m_smalltalkDic.TryGetValue( name, out a_structData ) ) {
                return a_structData;
            }
            return new string[0];
        }
    }


    // 起動時処理
    private void Awake() {
        m_smalltalkDic = new Dictionary<string, string[]>();
        load();
    }

    // データの読み込み
    private void load() {
        TextAsset a_textAsset = RexAssetBundle.Load( "Information/infoTextSet", "Information" ) as TextAsset;
        if( a_textAsset == null ) {
            return;
        }

        string textIndex = a_textAsset.text;
        // Splitting on \n alone leaves a trailing \r on CRLF files; the Trim below removes it.
        string[] lines = Regex.Split( textIndex, "\n" );
        string a_structName = string.Empty;
        List<string> structDataList = new List<string>();
        foreach( string line in lines ) {
            // 文字列リプレース
            string a_replaceLine = Regex.Replace( line, "\t+", "\t" ).Trim();      // タブを1つに
            // 空行 or コメント行は無視
            if( Regex.IsMatch( a_replaceLine, "^#" ) || Regex.IsMatch( a_replaceLine, "^$" ) ) {
                continue;
            }

            string[] column = Regex.Split( a_replaceLine.Trim(), "\t" );
            // A line with three or more columns goes to the else branch, and only its first column
            // is kept.
            if( column.Length == 2 ) {
                // 構造体情報を更新
                if( !string.IsNullOrEmpty( a_structName ) ) {
                    // A repeated name replaces the earlier entry.
                    m_smalltalkDic[a_structName] = structDataList.ToArray();
                }
                // Any continuation lines seen before the first name line are cleared here and
                // lost.
                structDataList.Clear();
                a_structName = column[0];
                // 名前部分を通常文字列として格納
                structDataList.Add( column[1].Trim() );
            }
            // 続きの行
            else {
                structDataList.Add( column[0].Trim() );
            }
        }
        // 最後に出てきた構造体の情報を入れる
        if( structDataList.Count > 0 && !string.IsNullOrEmpty( a_structName ) ) {
            m_smalltalkDic[a_structName] = structDataList.ToArray();
        }
    }

}
