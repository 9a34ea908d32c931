/*
 * A record for one chat message row. Column lists the column-name strings, and Table resolves the
 * table name from "gvgChat" through GvGDataStore.getDBTableName. The constructor stores each
 * argument through its property. A message carries its channel name, the sender's user id and
 * name, busyo and daimyo ids, and two timestamps, chatDateTime and createDate.
 */
using System;
using UnityEngine;

public class GvGChat : MonoBehaviour
{
	public class Column
	{
		public static string objectId = "objectId";
		public static string chatChannelName = "chatChannelName";
		public static string userId = "userId";
		public static string userName = "userName";
		public static string gvgBusyoId = "gvgBusyoId";
		public static string gvgDaimyoId = "gvgDaimyoId";
		public static string chatDateTime = "chatDateTime";
		public static string message = "message";
		public static string createDate = "createDate";
	}

	private string objectId;
	private string chatChannelName;
	private string userId;
	private string userName;
	private int gvgBusyoId;
	private int gvgDaimyoId;
	private DateTime chatDateTime;
	private string message;
	private DateTime createDate;

	/// <summary>
	/// Parameters map one-to-one onto the properties; no value is checked or converted before it is
	/// stored.
	/// </summary>
	public GvGChat(string ObjectId, string ChatChannelName, string UserId, string UserName, int GvGBusyoId, int GvGDaimyoId, DateTime ChatDateTime, string Message, DateTime CreateDate)
	{
		this.ObjectId = ObjectId;
		this.ChatChannelName = ChatChannelName;
		this.UserId = UserId;
		this.UserName = UserName;
		this.GvGBusyoId = GvGBusyoId;
		this.GvGDaimyoId = GvGDaimyoId;
		this.ChatDateTime = ChatDateTime;
		this.Message = Message;
		this.CreateDate = CreateDate;
	}

	/// <summary>
	/// Evaluated on every access, so it reflects what getDBTableName returns at that time rather
	/// than a cached name.
	/// </summary>
	public static string Table
	{
		get { return GvGDataStore.getDBTableName("gvgChat"); }
	}

	public string ObjectId { get => objectId; set => objectId = value; }
	public string ChatChannelName { get => chatChannelName; set => chatChannelName = value; }
	public string UserId { get => userId; set => userId = value; }
	public string UserName { get => userName; set => userName = value; }
	public int GvGBusyoId { get => gvgBusyoId; set => gvgBusyoId = value; }
	public int GvGDaimyoId { get => gvgDaimyoId; set => gvgDaimyoId = value; }
	public DateTime ChatDateTime { get => chatDateTime; set => chatDateTime = value; }
	public string Message { get => message; set => message = value; }
	public DateTime CreateDate { get => createDate; set => createDate = value; }
}
