using System.Collections.Generic;

//! 端末の通貨
public static class CurrencySymbol
{
	//! 通貨の種類 (Native.GetCurrencySymbol の値)
	public enum Symbols
	{
	}

	//! 通貨の種類ごとの記号 (元の表はないので空)
	public static Dictionary<Symbols, string> symbolList = new Dictionary<Symbols, string>();
}
