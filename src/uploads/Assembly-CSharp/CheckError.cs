/*
 * Wraps WebAPI's error state: isExistError reports whether an error is set, and JudgeConnect logs
 * the request kind with that error's text.
 */
using UnityEngine;
using RS.SelvaTec;

//! 通信エラーの確認
public static class CheckError
{
	//! 確認する通信
	public enum type
	{
		STARTGAME,
	}

	//! エラーフラグが立っているか
	public static bool isExistError { get { return WebAPI.isError(); } }

	//! エラーフラグの立ったリクエスト情報を出力する
	public static void JudgeConnect( type connect )
	{
		Debug.Log( connect + " : " + WebAPI.getErrorString( WebAPI.getErrorCode() ) );
	}
}
