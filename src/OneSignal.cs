#if ONESIGNAL_DEBUG
#endif
using System.Collections.Generic;
using UnityEngine;

public class OSNotification {
	public enum DisplayType {
		Notification = 0,
		InAppAlert = 1,
		None = 2
	}
	
	public bool isAppInFocus;
	public bool shown;
	public bool silentNotification;
	public int androidNotificationId;
	public OSNotification.DisplayType displayType;
	public OSNotificationPayload payload;
}

public class OSNotificationOpenedResult {
	public OSNotificationAction action;
	public OSNotification notification;
}

public class OSNotificationAction {
	public string actionID;
	public ActionType type;

	public enum ActionType {
  		Opened, 
  		ActionTaken
	};
}

public class OSNotificationPayload {
	public string notificationID;
	public string sound;
	public string title;
	public string body;
	public string subtitle;
	public string launchURL;
	public Dictionary<string, object> additionalData;
	public Dictionary<string, object> actionButtons;
	public bool    contentAvailable;
    public int     badge;
    public string  smallIcon, largeIcon, bigPicture;
    public string  smallIconAccentColor;
    public string  ledColor;
    public int     lockScreenVisibility = 1;
    public string  groupKey;
    public string  groupMessage;
    public string fromProjectNumber;
}

public class OSPermissionStateChanges {
    public OSPermissionState to;
    public OSPermissionState from;
}

public class OSPermissionState {
    public bool hasPrompted;
    public OSNotificationPermission status;
}

public class OSSubscriptionStateChanges {
    public OSSubscriptionState to;
    public OSSubscriptionState from;
}

public class OSPermissionSubscriptionState {
    public OSPermissionState permissionStatus;
    public OSSubscriptionState subscriptionStatus;
}

public class OSSubscriptionState {
	public bool userSubscriptionSetting;
    public string userId;
    public string pushToken;
    public bool subscribed;
}
