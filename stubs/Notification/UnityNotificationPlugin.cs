// Stand-in for the native push/local-notification plug-in: no push service here; local notifications are kept in a list.
using System;
using System.Collections.Generic;

public static class UnityNotificationPlugin
{
	public static readonly List<string> localNotifications = new List<string>();

	static bool registeredOnServer;

	public static void Initialize()
	{
	}

	// no push service: nothing ever calls these back
	public static void SetErrorCallback(Action<string> cb) { }
	public static void SetRegisteredCallback(Action<string> cb) { }
	public static void SetMessageCallback(Action<Dictionary<string, object>> cb) { }
	public static void SetUnregisteredCallback(Action<string> cb) { }
	public static void SetDeleteMessagesCallback(Action<int> cb) { }

	// no push service: a device is never registered, and a request to register goes unanswered
	public static bool IsRegistered() { return false; }
	public static string GetRegistrationId() { return string.Empty; }
	public static void Register(string[] senderIds) { }

	public static bool IsRegisteredOnServer() { return registeredOnServer; }
	public static void SetRegisteredOnServer(bool flag) { registeredOnServer = flag; }
	public static void SetRegisterOnServerLifespan(long lifespan) { }

	public static void SetLocalNotifications(string keyword, long time, string message, string title, string key)
	{
		localNotifications.Add(keyword);
	}

	public static void CancelLocalNotifications(string keyword)
	{
		localNotifications.Remove(keyword);
	}

	public static void CancelLocalNotificationsAll()
	{
		localNotifications.Clear();
	}
}
