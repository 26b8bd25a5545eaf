/*
 * Groups string constants for external service and server configuration in one static class that
 * is read by member name elsewhere. Several values come in pairs split by mobile platform, so
 * callers must pick the matching iphone or android member.
 */
using System;

public static class ValnevexSecretGenerated
{
	/// <summary>
	/// Because these are const, each value is copied into every referencing assembly at compile
	/// time, so a change here needs those assemblies rebuilt.
	/// </summary>
	public const String Facebook_link_url = "http://www.game-site.example";
	public const String iTunesAppId = "YOUR_ITUNES_APP_ID";
	public const String serverURL = "game-server.example";
	/// <summary>
	/// The iphone and android members must be kept in step, since this class never chooses between
	/// them at runtime.
	/// </summary>
	public const String Flurry_iphone = "YOUR_FLURRY_IPHONE_KEY";
	public const String Facebook_app_invite_message = "txt_facebookInviteFriendsMsg";
	public const String Tapjoy_id_iphone = "YOUR_TAPJOY_IPHONE_ID";
	public const String secret = "YOUR_SECRET";
	public const String Google_cloud_messaging_android = "YOUR_GCM_SENDER_ID";
	public const String Google_purchase_encoded64key = "YOUR_GOOGLE_PURCHASE_BASE64_KEY";
	public const String Twitter_API_key = "YOUR_TWITTER_API_KEY";
	public const String Facebook_application_name = "Pocket Road Trip";
	public const String Tapjoy_secret_android = "YOUR_TAPJOY_ANDROID_SECRET";
	public const String Twitter_API_secret = "YOUR_TWITTER_API_SECRET";
	public const String Supersonic_iphone = "YOUR_SUPERSONIC_IPHONE_KEY";
	public const String Flurry_android = "YOUR_FLURRY_ANDROID_KEY";
	public const String Facebook_webpage_id = "YOUR_FACEBOOK_WEBPAGE_ID";
	public const String localSecret = "YOUR_LOCAL_SECRET";
	public const String Facebook_picture_url = "http://www.game-site.example/images/pocket-mine-icon.png";
	public const String Supersonic_android = "YOUR_SUPERSONIC_ANDROID_KEY";
	public const String Facebook_app_namespace_prt = "pocketroadtrip";
	public const String Tapjoy_id_android = "YOUR_TAPJOY_ANDROID_ID";
	public const String Tapjoy_secret_iphone = "YOUR_TAPJOY_IPHONE_SECRET";
	public const String Facebook_game_app_id = "YOUR_FACEBOOK_APP_ID";
}
