/*
 * Defines the serializable record for one message-box entry, with read, lock and selection flags
 * and an attached received-item description. It also defines OrderVal, which turns enum values
 * into integer sort keys. MessageData's item accessors read fields of ReceivedItemInformation
 * under different names.
 */
using System;
using UnityEngine;

namespace Share
{
	/**_proc_doc_
	 * @class MessageData
	 * @brief メッセージデータ
	 * @date 2012/09/11
	 * @note
	 */
	[System.Serializable]
	public class MessageData
	{
		[SerializeField]
		private int _ID = 0;
	
		[SerializeField]
		private string _icon_path = null;
	
		[SerializeField]
		private string _caption = null;
	
		[SerializeField]
		private bool _isRead = default(bool);
	
		[SerializeField]
		private bool _isLock = default(bool);
	
		[SerializeField]
		private Share.ShareTime _date;
	
		[SerializeField]
		private Share.MESSAGE_DATA_TYPE _msgType;
	
		[SerializeField]
		private Share.ReceivedItemInformation _item_info;

		[SerializeField]
		private string _text = null;

		[SerializeField]
		private bool _isSelected = default(bool);
	
		/// <summary>
		/// Builds a new ReceivedItemInformation from the four item parts. In both constructors,
		/// text and selection stay at their defaults.
		/// </summary>
		public MessageData (int id, string iconPath, string caption, bool isRead, bool isLock, DateTime date, Share.MESSAGE_DATA_TYPE type, Share.RECEIVED_ITEM_TYPE rType, int id1, int id2, int num)
		{
			_ID = id;
			_icon_path = iconPath;
			_caption = caption;
			_isRead = isRead;
			_isLock = isLock;
			_date = new Share.ShareTime (date);
			_msgType = type;
			_item_info = new Share.ReceivedItemInformation (rType, id1, id2, num);
		}
	
		/// <summary>
		/// Takes a ready item description instead of its parts.
		/// </summary>
		public MessageData (int id, string iconPath, string caption, bool isRead, bool isLock, DateTime date, Share.MESSAGE_DATA_TYPE type, Share.ReceivedItemInformation info)
		{
			_ID = id;
			_icon_path = iconPath;
			_caption = caption;
			_isRead = isRead;
			_isLock = isLock;
			_date = new Share.ShareTime (date);
			_msgType = type;
			_item_info = info;
		}
	
		// プロパティ
		public int id { get { return _ID; } }
	
		public string icon_path { get { return _icon_path; } }
	
		public string caption { get { return _caption; } }

		// 本文 (HTMLのURL)
		public string text {
			get {
				return _text;
			}
			set {
				_text = value;
			}
		}

		public bool isSelected {
			get {
				return _isSelected;
			}
			set {
				_isSelected = value;
			}
		}
	
		public bool IsRead {
			get {
				return _isRead;
			}
			set {
				_isRead = value;	
			}
		}
	
		public bool IsLock {
			get {
				return _isLock;
			}
			set {
				_isLock = value;		
			}
		}
	
		public DateTime date { 
			get { 
				// Converts the stored ShareTime on every read.
				return _date.ToDateTime ();
			}
		}
	
		public string date_string {
			get { 
				return "**日前";
			}
		}
	
		public Share.MESSAGE_DATA_TYPE Type {
			get {
				return _msgType;
			}
			set {
				_msgType = value;
			}
		}
	
		public ReceivedItemInformation get_item_info {
			get {
				return _item_info;
			}
		}
	
		public RECEIVED_ITEM_TYPE item_type {
			get {
				return _item_info.itemType;
			}
		}
	
		/// <summary>
		/// item_id, area_id and num map to no, level and exceedLimitLevel of the item info. Keep
		/// these pairs in step when either type changes.
		/// </summary>
		public int item_id {
			get {
				return _item_info.no;
			}
		}
	
		public int area_id {
			get {
				return _item_info.level;
			}
		}
	
		public int num {
			get {
				return _item_info.exceedLimitLevel;
			}
		}
	}
	
	
	

	
	/// <summary>
	/// 各項目の優先度
	/// ソートなどに利用
	/// </summary>
	public static class OrderVal
	{
		/// <summary>
		/// 属性
		/// </summary>
		public static int ToInt (Share.ELEMENT_TYPE element)
		{
			// LEAF and WATER get fixed keys 2 and 1, so WATER sorts before LEAF. Every other
			// element falls back to its numeric enum value.
			switch (element) {
			case Share.ELEMENT_TYPE.LEAF:
				return 2;
			
			case Share.ELEMENT_TYPE.WATER:
				return 1;
				
			default:
				return (int)element;
			}
		}
	
		/// <summary>
		/// 種族別
		/// </summary>
		public static int ToInt (Share.UNIT_TYPE unit_type)
		{
			// The remaining overloads use the enum's numeric value, so sort order follows the
			// values declared in each enum.
			return (int)unit_type;
		}
		
		/// <summary>
		/// 城主
		/// </summary>
		public static int ToInt (Share.GUARDIAN_TYPE type)
		{
			return (int)type;
		}
		
		public static int ToInt (Share.ATTACK_ICON_TYPE type)
		{
			return (int)type;
		}
	}
}
