/*
 * Runs a TCP proxy inside a Unity scene so that a remote client can drive the NP plugin wrapper
 * and receive its events. Start listens on port 8888, and each frame Update pumps
 * Sony.NP.Main.Update and moves a three-state machine forward: wait for a connection, read a
 * handshake naming a port and connect back to the client on it, then answer one JSON request at a
 * time. A request is either answered by a fixed switch or resolved by reflection to a static
 * method on a nested type of NPWrapper. After the handshake every handler in RegisterCallbacks is
 * subscribed, and each forwards its event through SendCallback as a JSON packet holding only the
 * handler's method name, while the message itself is kept in static fields for later requests.
 * When the client drops, the handlers are removed, both sockets close and the machine returns to
 * waiting.
 */
using System.Net.Sockets;
using UnityEngine;
using System.Net;
using System.Text;
using System.IO;
using LitJson;
using System;
using System.Reflection;
using System.Diagnostics;

using Sony.NP;
using Messaging = Sony.NP.Messaging;
using Matching_ = Sony.NP.Matching;
using Friends = Sony.NP.Friends;
using Facebook = Sony.NP.Facebook;
using Trophies = Sony.NP.Trophies;
using Commerce = Sony.NP.Commerce;
using Dialogs = Sony.NP.Dialogs;
using Main = Sony.NP.Main;
using Messages = Sony.NP.Messages;
using Twitter = Sony.NP.Twitter;
using User = Sony.NP.User;
using Ticketing = Sony.NP.Ticketing;
using WordFilter = Sony.NP.WordFilter;
using Ranking = Sony.NP.Ranking;
using Requests = Sony.NP.Requests;
using TusTss = Sony.NP.TusTss;

public class NPWrapperManager : MonoBehaviour
{
	/// <summary>
	/// Most recent plugin message seen by SendCallback. The GetCheckPlusResult_msg request reads
	/// it, so any later event replaces the message that request sees.
	/// </summary>
	public static Messages.PluginMessage lastPluginMessage;
	public static PluginMessageCopy lastPluginMessageCopy;

	/// <summary>
	/// Logger that mirrors the Unity console lines for connections, handshakes and incoming
	/// requests; CheckForRestart also clears it.
	/// </summary>
	public Logger log;

	/// <summary>
	/// Tinted red each frame while both restart buttons are held and white otherwise, as feedback
	/// for the hold.
	/// </summary>
	public SpriteRenderer aliveIndicator;
	/// <summary>
	/// Seconds that both restart buttons have been held without a break; it goes back to 0 on
	/// release or once it reaches 2.
	/// </summary>
	float heldForSec;

	public NPWrapperManager()
	{
	}

	/// <summary>
	/// Tells the client that a plugin event fired. The event's identity is the name of the method
	/// that called this one, taken from the stack, so a handler called OnSignedIn sends
	/// {"name":"OnSignedIn"}. BinaryWriter.Write(string) prefixes the UTF-8 bytes with their length
	/// as a 7-bit encoded integer, so that 21-character packet goes out as one byte of 21 followed
	/// by 21 bytes. Only the name travels; the client must issue a request to read any detail.
	/// </summary>
	void SendCallback(Messages.PluginMessage msg)
	{
		// Before a handshake there is no callback stream, and the return happens before
		// lastPluginMessage is set, so events seen while no client is connected are not recorded
		// either.
		if (callbackBinaryStream == null)
			return;
		lastPluginMessage = msg;

		// Frame 0 is SendCallback itself and frame 1 is the handler that called it. Calling this
		// from anywhere other than a handler, or wrapping a handler in another method, changes the
		// name the client receives.
		StackTrace stackTrace = new StackTrace();
		StackFrame caller = stackTrace.GetFrame(1);
		MethodBase callerMethod = caller.GetMethod();

		CallbackPacket packet = new CallbackPacket();
		packet.name = callerMethod.Name;

		string output = JsonMapper.ToJson(packet);
		callbackBinaryStream.Write(output);
		callbackBinaryStream.Flush();
	}

	#region WordFilter Callbacks
	/// <summary>
	/// Each handler is a separate one-line method because its own name becomes the event name sent
	/// by SendCallback. Renaming a handler changes what the client sees, and every handler needs a
	/// matching += and -= line in RegisterCallbacks and CleanupCallbacks.
	/// </summary>
	private void OnCommentCensored(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnCommentNotCensored(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnCommentSanitized(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnWordFilterError(Messages.PluginMessage msg) { SendCallback(msg); }

	#endregion

	#region User Callbacks
	private void OnGotRemoteUserNpID(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnGotRemoteUserProfile(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnGotUserProfile(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnPresenceError(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnPresenceSet(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnSignedIn(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnSignedOut(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnSignInError(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnUserProfileError(Messages.PluginMessage msg) { SendCallback(msg); }
	#endregion

	#region Twitter Callbacks
	private void OnTwitterDialogCanceled(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnTwitterDialogFinished(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnTwitterDialogStarted(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnTwitterMessagePosted(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnTwitterMessagePostFailed(Messages.PluginMessage msg) { SendCallback(msg); }
	#endregion

	#region TusTss Callbacks
	private void OnTssDataRecieved(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnTssNoData(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnTusDataRecieved(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnTusDataSet(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnTusTssError(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnTusVariablesModified(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnTusVariablesRecieved(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnTusVariablesSet(Messages.PluginMessage msg) { SendCallback(msg); }
	#endregion

	#region Trophies Callbacks
	private void OnAlreadyAwardedTrophy(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnAwardedTrophy(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnAwardTrophyFailed(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnGotGameInfo(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnGotGroupInfo(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnGotProgress(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnGotTrophyInfo(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnPackageRegistered(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnRegisterPackageFailed(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnTrophyError(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnUnlockedPlatinum(Messages.PluginMessage msg) { SendCallback(msg); }
	#endregion

	#region Ticketing Callbacks
	/// <summary>
	/// Both Ticketing and Commerce have an OnError event, so their handlers carry a module prefix;
	/// the client receives Ticketing_OnError or Commerce_OnError as the event name.
	/// </summary>
	private void Ticketing_OnError(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnGotAccessToken(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnGotTicket(Messages.PluginMessage msg) { SendCallback(msg); }
	#endregion

	#region System Callbacks
	private void OnConnectionDown(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnConnectionUp(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnGotBandwidth(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnGotNetInfo(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnNetInfoError(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnSysEvent(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnSysNpMessageArrived(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnSysResume(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnSysStorePurchase(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnSysStoreRedemption(Messages.PluginMessage msg) { SendCallback(msg); }
	#endregion

	#region Requests Callbacks
	private void OnAccountLanguageResult(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnCheckPlusResult(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnParentalControlResult(Messages.PluginMessage msg) { SendCallback(msg); }
	#endregion

	#region Ranking Callbacks
	private void OnCacheRegistered(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnGotFriendRank(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnGotOwnRank(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnGotRankList(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnNotBestScore(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnRankingError(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnRegisteredNewBestScore(Messages.PluginMessage msg) { SendCallback(msg); }
	#endregion

	#region Messaging Callbacks
	private void OnCustomDataMessageRetrieved(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnCustomInviteMessageRetrieved(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnInGameDataMessageRetrieved(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnMessageCanceled(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnMessageError(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnMessageNotSent(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnMessageNotSentFreqTooHigh(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnMessageSent(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnMessageSessionInviteAccepted(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnMessageSessionInviteReceived(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnSessionInviteMessageRetrieved(Messages.PluginMessage msg) { SendCallback(msg); }
	#endregion

	#region Matching Callbacks
	private void OnCreatedSession(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnFoundSessions(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnJoinedSession(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnJoinInvalidSession(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnKickedOut(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnLeftSession(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnSessionDestroyed(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnSessionError(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnUpdatedSession(Messages.PluginMessage msg) { SendCallback(msg); }
	#endregion

	#region Main Callbacks
	private void OnLog(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnLogError(Messages.PluginMessage msg) { SendCallback(msg); }
	/// <summary>
	/// Copies the warning into the static lastOnLogWarningMessage before forwarding it, so that a
	/// later GetLastOnLogWarningMessage_fake request can return its type, user, number and text as
	/// plain fields.
	/// </summary>
	private void OnLogWarning(Messages.PluginMessage msg)
	{
		lastOnLogWarningMessage.type = msg.type;
		lastOnLogWarningMessage.userId = msg.userId;
		lastOnLogWarningMessage.Int = msg.Int;
		lastOnLogWarningMessage.Text = msg.Text;
		// Stores the text form of the message in a field named ToString, because the copy struct
		// has only plain fields for the JSON writer to serialise.
		lastOnLogWarningMessage.ToString = msg.ToString();

		SendCallback(msg);
	}

	/// <summary>
	/// Becomes true the first time the plugin reports that it is initialised. Nothing in this class
	/// resets it, so it survives a client disconnect and lets a later Initialize request be
	/// answered by replaying the event.
	/// </summary>
	bool NPInitialized = false;
	/// <summary>
	/// Runs the after-initialisation steps in order: set the flag, call ConfigureServices, forward
	/// the event to the client, then ensure RankManager is initialised. When Update replays this
	/// for a second client it passes a default message, which SendCallback then stores as
	/// lastPluginMessage.
	/// </summary>
	private void OnNPInitialized(Messages.PluginMessage msg)
	{
		NPInitialized = true;
		ConfigureServices();

		SendCallback(msg);
		RankManager.EnsureInitialized();
	}
	#endregion

	#region Friends Callbacks
	private void OnFriendsListError(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnFriendsListUpdated(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnFriendsPresenceUpdated(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnGotFriendsList(Messages.PluginMessage msg) { SendCallback(msg); }
	#endregion

	#region Facebook Callbacks
	private void OnFacebookDialogFinished(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnFacebookDialogStarted(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnFacebookMessagePosted(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnFacebookMessagePostFailed(Messages.PluginMessage msg) { SendCallback(msg); }
	#endregion

	#region Commerce Callbacks
	/// <summary>
	/// The four OnDlg handlers sit under this region, but RegisterCallbacks subscribes them to
	/// Sony.NP.Dialogs events.
	/// </summary>
	private void OnDlgCommerceClosed(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnDlgFriendsListClosed(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnDlgProfileClosed(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnDlgSharedPlayHistoryClosed(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnCheckoutFinished(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnCheckoutStarted(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnConsumedEntitlement(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnDownloadListFinished(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnDownloadListStarted(Messages.PluginMessage msg) { SendCallback(msg); }
	private void Commerce_OnError(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnGotCategoryInfo(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnGotEntitlementList(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnGotProductInfo(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnGotProductList(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnProductBrowseAborted(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnProductBrowseFinished(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnProductBrowseStarted(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnProductBrowseSuccess(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnProductCategoryBrowseFinished(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnProductCategoryBrowseStarted(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnProductVoucherInputFinished(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnProductVoucherInputStarted(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnSessionAborted(Messages.PluginMessage msg) { SendCallback(msg); }
	private void OnSessionCreated(Messages.PluginMessage msg) { SendCallback(msg); }
	#endregion

	#region Proxy
	public void Start()
	{
		// Starts a fresh restart-hold count, then listens on every local interface at port 8888.
		// Update calls Pending on this listener, so it must exist before the first frame.
		heldForSec = 0;
		serverSocket = new TcpListener(IPAddress.Any, 8888);
		serverSocket.Start();
	}

	/// <summary>
	/// Subscribes every forwarding handler to its plugin event. Update calls it once per handshake,
	/// after the callback stream exists, so an event can never reach SendCallback with no stream
	/// for a connected client. CleanupCallbacks must remove exactly the same set: subscribing again
	/// without removing first would forward each event twice.
	/// </summary>
	void RegisterCallbacks()
	{
		Sony.NP.WordFilter.OnCommentCensored += OnCommentCensored;
		Sony.NP.WordFilter.OnCommentNotCensored += OnCommentNotCensored;
		Sony.NP.WordFilter.OnCommentSanitized += OnCommentSanitized;
		Sony.NP.WordFilter.OnWordFilterError += OnWordFilterError;

		Sony.NP.User.OnGotRemoteUserNpID += OnGotRemoteUserNpID;
		Sony.NP.User.OnGotRemoteUserProfile += OnGotRemoteUserProfile;
		Sony.NP.User.OnGotUserProfile += OnGotUserProfile;
		Sony.NP.User.OnPresenceError += OnPresenceError;
		Sony.NP.User.OnPresenceSet += OnPresenceSet;
		Sony.NP.User.OnSignedIn += OnSignedIn;
		Sony.NP.User.OnSignedOut += OnSignedOut;
		Sony.NP.User.OnSignInError += OnSignInError;
		Sony.NP.User.OnUserProfileError += OnUserProfileError;

		Sony.NP.Twitter.OnTwitterDialogCanceled += OnTwitterDialogCanceled;
		Sony.NP.Twitter.OnTwitterDialogFinished += OnTwitterDialogFinished;
		Sony.NP.Twitter.OnTwitterDialogStarted += OnTwitterDialogStarted;
		Sony.NP.Twitter.OnTwitterMessagePosted += OnTwitterMessagePosted;
		Sony.NP.Twitter.OnTwitterMessagePostFailed += OnTwitterMessagePostFailed;

		Sony.NP.TusTss.OnTssDataRecieved += OnTssDataRecieved;
		Sony.NP.TusTss.OnTssNoData += OnTssNoData;
		Sony.NP.TusTss.OnTusDataRecieved += OnTusDataRecieved;
		Sony.NP.TusTss.OnTusDataSet += OnTusDataSet;
		Sony.NP.TusTss.OnTusTssError += OnTusTssError;
		Sony.NP.TusTss.OnTusVariablesModified += OnTusVariablesModified;
		Sony.NP.TusTss.OnTusVariablesRecieved += OnTusVariablesRecieved;
		Sony.NP.TusTss.OnTusVariablesSet += OnTusVariablesSet;

		Sony.NP.Trophies.OnAlreadyAwardedTrophy += OnAlreadyAwardedTrophy;
		Sony.NP.Trophies.OnAwardedTrophy += OnAwardedTrophy;
		Sony.NP.Trophies.OnAwardTrophyFailed += OnAwardTrophyFailed;
		Sony.NP.Trophies.OnGotGameInfo += OnGotGameInfo;
		Sony.NP.Trophies.OnGotGroupInfo += OnGotGroupInfo;
		Sony.NP.Trophies.OnGotProgress += OnGotProgress;
		Sony.NP.Trophies.OnGotTrophyInfo += OnGotTrophyInfo;
		Sony.NP.Trophies.OnPackageRegistered += OnPackageRegistered;
		Sony.NP.Trophies.OnRegisterPackageFailed += OnRegisterPackageFailed;
		Sony.NP.Trophies.OnTrophyError += OnTrophyError;
		Sony.NP.Trophies.OnUnlockedPlatinum += OnUnlockedPlatinum;

		Sony.NP.Ticketing.OnError += Ticketing_OnError;
		Sony.NP.Ticketing.OnGotAccessToken += OnGotAccessToken;
		Sony.NP.Ticketing.OnGotTicket += OnGotTicket;

		Sony.NP.System.OnConnectionDown += OnConnectionDown;
		Sony.NP.System.OnConnectionUp += OnConnectionUp;
		Sony.NP.System.OnGotBandwidth += OnGotBandwidth;
		Sony.NP.System.OnGotNetInfo += OnGotNetInfo;
		Sony.NP.System.OnNetInfoError += OnNetInfoError;
		Sony.NP.System.OnSysEvent += OnSysEvent;
		Sony.NP.System.OnSysNpMessageArrived += OnSysNpMessageArrived;
		Sony.NP.System.OnSysResume += OnSysResume;
		Sony.NP.System.OnSysStorePurchase += OnSysStorePurchase;
		Sony.NP.System.OnSysStoreRedemption += OnSysStoreRedemption;

		Sony.NP.Requests.OnAccountLanguageResult += OnAccountLanguageResult;
		Sony.NP.Requests.OnCheckPlusResult += OnCheckPlusResult;
		Sony.NP.Requests.OnParentalControlResult += OnParentalControlResult;

		Sony.NP.Ranking.OnCacheRegistered += OnCacheRegistered;
		Sony.NP.Ranking.OnGotFriendRank += OnGotFriendRank;
		Sony.NP.Ranking.OnGotOwnRank += OnGotOwnRank;
		Sony.NP.Ranking.OnGotRankList += OnGotRankList;
		Sony.NP.Ranking.OnNotBestScore += OnNotBestScore;
		Sony.NP.Ranking.OnRankingError += OnRankingError;
		Sony.NP.Ranking.OnRegisteredNewBestScore += OnRegisteredNewBestScore;

		Sony.NP.Messaging.OnCustomDataMessageRetrieved += OnCustomDataMessageRetrieved;
		Sony.NP.Messaging.OnCustomInviteMessageRetrieved += OnCustomInviteMessageRetrieved;
		Sony.NP.Messaging.OnInGameDataMessageRetrieved += OnInGameDataMessageRetrieved;
		Sony.NP.Messaging.OnMessageCanceled += OnMessageCanceled;
		Sony.NP.Messaging.OnMessageError += OnMessageError;
		Sony.NP.Messaging.OnMessageNotSent += OnMessageNotSent;
		Sony.NP.Messaging.OnMessageNotSentFreqTooHigh += OnMessageNotSentFreqTooHigh;
		Sony.NP.Messaging.OnMessageSent += OnMessageSent;
		Sony.NP.Messaging.OnMessageSessionInviteAccepted += OnMessageSessionInviteAccepted;
		Sony.NP.Messaging.OnMessageSessionInviteReceived += OnMessageSessionInviteReceived;
		Sony.NP.Messaging.OnSessionInviteMessageRetrieved += OnSessionInviteMessageRetrieved;

		Sony.NP.Matching.OnCreatedSession += OnCreatedSession;
		Sony.NP.Matching.OnFoundSessions += OnFoundSessions;
		Sony.NP.Matching.OnJoinedSession += OnJoinedSession;
		Sony.NP.Matching.OnJoinInvalidSession += OnJoinInvalidSession;
		Sony.NP.Matching.OnKickedOut += OnKickedOut;
		Sony.NP.Matching.OnLeftSession += OnLeftSession;
		Sony.NP.Matching.OnSessionDestroyed += OnSessionDestroyed;
		Sony.NP.Matching.OnSessionError += OnSessionError;
		Sony.NP.Matching.OnUpdatedSession += OnUpdatedSession;

		Sony.NP.Main.OnLog += OnLog;
		Sony.NP.Main.OnLogError += OnLogError;
		Sony.NP.Main.OnLogWarning += OnLogWarning;
		Sony.NP.Main.OnNPInitialized += OnNPInitialized;

		Sony.NP.Friends.OnFriendsListError += OnFriendsListError;
		Sony.NP.Friends.OnFriendsListUpdated += OnFriendsListUpdated;
		Sony.NP.Friends.OnFriendsPresenceUpdated += OnFriendsPresenceUpdated;
		Sony.NP.Friends.OnGotFriendsList += OnGotFriendsList;

		Sony.NP.Facebook.OnFacebookDialogFinished += OnFacebookDialogFinished;
		Sony.NP.Facebook.OnFacebookDialogStarted += OnFacebookDialogStarted;
		Sony.NP.Facebook.OnFacebookMessagePosted += OnFacebookMessagePosted;
		Sony.NP.Facebook.OnFacebookMessagePostFailed += OnFacebookMessagePostFailed;

		Sony.NP.Dialogs.OnDlgCommerceClosed += OnDlgCommerceClosed;
		Sony.NP.Dialogs.OnDlgFriendsListClosed += OnDlgFriendsListClosed;
		Sony.NP.Dialogs.OnDlgProfileClosed += OnDlgProfileClosed;
		Sony.NP.Dialogs.OnDlgSharedPlayHistoryClosed += OnDlgSharedPlayHistoryClosed;

		Sony.NP.Commerce.OnCheckoutFinished += OnCheckoutFinished;
		Sony.NP.Commerce.OnCheckoutStarted += OnCheckoutStarted;
		Sony.NP.Commerce.OnConsumedEntitlement += OnConsumedEntitlement;
		Sony.NP.Commerce.OnDownloadListFinished += OnDownloadListFinished;
		Sony.NP.Commerce.OnDownloadListStarted += OnDownloadListStarted;
		Sony.NP.Commerce.OnError += Commerce_OnError;
		Sony.NP.Commerce.OnGotCategoryInfo += OnGotCategoryInfo;
		Sony.NP.Commerce.OnGotEntitlementList += OnGotEntitlementList;
		Sony.NP.Commerce.OnGotProductInfo += OnGotProductInfo;
		Sony.NP.Commerce.OnGotProductList += OnGotProductList;
		Sony.NP.Commerce.OnProductBrowseAborted += OnProductBrowseAborted;
		Sony.NP.Commerce.OnProductBrowseFinished += OnProductBrowseFinished;
		Sony.NP.Commerce.OnProductBrowseStarted += OnProductBrowseStarted;
		Sony.NP.Commerce.OnProductBrowseSuccess += OnProductBrowseSuccess;
		Sony.NP.Commerce.OnProductCategoryBrowseFinished += OnProductCategoryBrowseFinished;
		Sony.NP.Commerce.OnProductCategoryBrowseStarted += OnProductCategoryBrowseStarted;
		Sony.NP.Commerce.OnProductVoucherInputFinished += OnProductVoucherInputFinished;
		Sony.NP.Commerce.OnProductVoucherInputStarted += OnProductVoucherInputStarted;
		Sony.NP.Commerce.OnSessionAborted += OnSessionAborted;
		Sony.NP.Commerce.OnSessionCreated += OnSessionCreated;
	}
	void CleanupCallbacks()
	{
		// Undoes RegisterCallbacks line for line. KillClient calls it on every drop and on
		// destroy, including when no handshake has happened.
		Sony.NP.WordFilter.OnCommentCensored -= OnCommentCensored;
		Sony.NP.WordFilter.OnCommentNotCensored -= OnCommentNotCensored;
		Sony.NP.WordFilter.OnCommentSanitized -= OnCommentSanitized;
		Sony.NP.WordFilter.OnWordFilterError -= OnWordFilterError;

		Sony.NP.User.OnGotRemoteUserNpID -= OnGotRemoteUserNpID;
		Sony.NP.User.OnGotRemoteUserProfile -= OnGotRemoteUserProfile;
		Sony.NP.User.OnGotUserProfile -= OnGotUserProfile;
		Sony.NP.User.OnPresenceError -= OnPresenceError;
		Sony.NP.User.OnPresenceSet -= OnPresenceSet;
		Sony.NP.User.OnSignedIn -= OnSignedIn;
		Sony.NP.User.OnSignedOut -= OnSignedOut;
		Sony.NP.User.OnSignInError -= OnSignInError;
		Sony.NP.User.OnUserProfileError -= OnUserProfileError;

		Sony.NP.Twitter.OnTwitterDialogCanceled -= OnTwitterDialogCanceled;
		Sony.NP.Twitter.OnTwitterDialogFinished -= OnTwitterDialogFinished;
		Sony.NP.Twitter.OnTwitterDialogStarted -= OnTwitterDialogStarted;
		Sony.NP.Twitter.OnTwitterMessagePosted -= OnTwitterMessagePosted;
		Sony.NP.Twitter.OnTwitterMessagePostFailed -= OnTwitterMessagePostFailed;

		Sony.NP.TusTss.OnTssDataRecieved -= OnTssDataRecieved;
		Sony.NP.TusTss.OnTssNoData -= OnTssNoData;
		Sony.NP.TusTss.OnTusDataRecieved -= OnTusDataRecieved;
		Sony.NP.TusTss.OnTusDataSet -= OnTusDataSet;
		Sony.NP.TusTss.OnTusTssError -= OnTusTssError;
		Sony.NP.TusTss.OnTusVariablesModified -= OnTusVariablesModified;
		Sony.NP.TusTss.OnTusVariablesRecieved -= OnTusVariablesRecieved;
		Sony.NP.TusTss.OnTusVariablesSet -= OnTusVariablesSet;

		Sony.NP.Trophies.OnAlreadyAwardedTrophy -= OnAlreadyAwardedTrophy;
		Sony.NP.Trophies.OnAwardedTrophy -= OnAwardedTrophy;
		Sony.NP.Trophies.OnAwardTrophyFailed -= OnAwardTrophyFailed;
		Sony.NP.Trophies.OnGotGameInfo -= OnGotGameInfo;
		Sony.NP.Trophies.OnGotGroupInfo -= OnGotGroupInfo;
		Sony.NP.Trophies.OnGotProgress -= OnGotProgress;
		Sony.NP.Trophies.OnGotTrophyInfo -= OnGotTrophyInfo;
		Sony.NP.Trophies.OnPackageRegistered -= OnPackageRegistered;
		Sony.NP.Trophies.OnRegisterPackageFailed -= OnRegisterPackageFailed;
		Sony.NP.Trophies.OnTrophyError -= OnTrophyError;
		Sony.NP.Trophies.OnUnlockedPlatinum -= OnUnlockedPlatinum;

		Sony.NP.Ticketing.OnError -= Ticketing_OnError;
		Sony.NP.Ticketing.OnGotAccessToken -= OnGotAccessToken;
		Sony.NP.Ticketing.OnGotTicket -= OnGotTicket;

		Sony.NP.System.OnConnectionDown -= OnConnectionDown;
		Sony.NP.System.OnConnectionUp -= OnConnectionUp;
		Sony.NP.System.OnGotBandwidth -= OnGotBandwidth;
		Sony.NP.System.OnGotNetInfo -= OnGotNetInfo;
		Sony.NP.System.OnNetInfoError -= OnNetInfoError;
		Sony.NP.System.OnSysEvent -= OnSysEvent;
		Sony.NP.System.OnSysNpMessageArrived -= OnSysNpMessageArrived;
		Sony.NP.System.OnSysResume -= OnSysResume;
		Sony.NP.System.OnSysStorePurchase -= OnSysStorePurchase;
		Sony.NP.System.OnSysStoreRedemption -= OnSysStoreRedemption;

		Sony.NP.Requests.OnAccountLanguageResult -= OnAccountLanguageResult;
		Sony.NP.Requests.OnCheckPlusResult -= OnCheckPlusResult;
		Sony.NP.Requests.OnParentalControlResult -= OnParentalControlResult;

		Sony.NP.Ranking.OnCacheRegistered -= OnCacheRegistered;
		Sony.NP.Ranking.OnGotFriendRank -= OnGotFriendRank;
		Sony.NP.Ranking.OnGotOwnRank -= OnGotOwnRank;
		Sony.NP.Ranking.OnGotRankList -= OnGotRankList;
		Sony.NP.Ranking.OnNotBestScore -= OnNotBestScore;
		Sony.NP.Ranking.OnRankingError -= OnRankingError;
		Sony.NP.Ranking.OnRegisteredNewBestScore -= OnRegisteredNewBestScore;

		Sony.NP.Messaging.OnCustomDataMessageRetrieved -= OnCustomDataMessageRetrieved;
		Sony.NP.Messaging.OnCustomInviteMessageRetrieved -= OnCustomInviteMessageRetrieved;
		Sony.NP.Messaging.OnInGameDataMessageRetrieved -= OnInGameDataMessageRetrieved;
		Sony.NP.Messaging.OnMessageCanceled -= OnMessageCanceled;
		Sony.NP.Messaging.OnMessageError -= OnMessageError;
		Sony.NP.Messaging.OnMessageNotSent -= OnMessageNotSent;
		Sony.NP.Messaging.OnMessageNotSentFreqTooHigh -= OnMessageNotSentFreqTooHigh;
		Sony.NP.Messaging.OnMessageSent -= OnMessageSent;
		Sony.NP.Messaging.OnMessageSessionInviteAccepted -= OnMessageSessionInviteAccepted;
		Sony.NP.Messaging.OnMessageSessionInviteReceived -= OnMessageSessionInviteReceived;
		Sony.NP.Messaging.OnSessionInviteMessageRetrieved -= OnSessionInviteMessageRetrieved;

		Sony.NP.Matching.OnCreatedSession -= OnCreatedSession;
		Sony.NP.Matching.OnFoundSessions -= OnFoundSessions;
		Sony.NP.Matching.OnJoinedSession -= OnJoinedSession;
		Sony.NP.Matching.OnJoinInvalidSession -= OnJoinInvalidSession;
		Sony.NP.Matching.OnKickedOut -= OnKickedOut;
		Sony.NP.Matching.OnLeftSession -= OnLeftSession;
		Sony.NP.Matching.OnSessionDestroyed -= OnSessionDestroyed;
		Sony.NP.Matching.OnSessionError -= OnSessionError;
		Sony.NP.Matching.OnUpdatedSession -= OnUpdatedSession;

		Sony.NP.Main.OnLog -= OnLog;
		Sony.NP.Main.OnLogError -= OnLogError;
		Sony.NP.Main.OnLogWarning -= OnLogWarning;
		Sony.NP.Main.OnNPInitialized -= OnNPInitialized;

		Sony.NP.Friends.OnFriendsListError -= OnFriendsListError;
		Sony.NP.Friends.OnFriendsListUpdated -= OnFriendsListUpdated;
		Sony.NP.Friends.OnFriendsPresenceUpdated -= OnFriendsPresenceUpdated;
		Sony.NP.Friends.OnGotFriendsList -= OnGotFriendsList;

		Sony.NP.Facebook.OnFacebookDialogFinished -= OnFacebookDialogFinished;
		Sony.NP.Facebook.OnFacebookDialogStarted -= OnFacebookDialogStarted;
		Sony.NP.Facebook.OnFacebookMessagePosted -= OnFacebookMessagePosted;
		Sony.NP.Facebook.OnFacebookMessagePostFailed -= OnFacebookMessagePostFailed;

		Sony.NP.Dialogs.OnDlgCommerceClosed -= OnDlgCommerceClosed;
		Sony.NP.Dialogs.OnDlgFriendsListClosed -= OnDlgFriendsListClosed;
		Sony.NP.Dialogs.OnDlgProfileClosed -= OnDlgProfileClosed;
		Sony.NP.Dialogs.OnDlgSharedPlayHistoryClosed -= OnDlgSharedPlayHistoryClosed;

		Sony.NP.Commerce.OnCheckoutFinished -= OnCheckoutFinished;
		Sony.NP.Commerce.OnCheckoutStarted -= OnCheckoutStarted;
		Sony.NP.Commerce.OnConsumedEntitlement -= OnConsumedEntitlement;
		Sony.NP.Commerce.OnDownloadListFinished -= OnDownloadListFinished;
		Sony.NP.Commerce.OnDownloadListStarted -= OnDownloadListStarted;
		Sony.NP.Commerce.OnError -= Commerce_OnError;
		Sony.NP.Commerce.OnGotCategoryInfo -= OnGotCategoryInfo;
		Sony.NP.Commerce.OnGotEntitlementList -= OnGotEntitlementList;
		Sony.NP.Commerce.OnGotProductInfo -= OnGotProductInfo;
		Sony.NP.Commerce.OnGotProductList -= OnGotProductList;
		Sony.NP.Commerce.OnProductBrowseAborted -= OnProductBrowseAborted;
		Sony.NP.Commerce.OnProductBrowseFinished -= OnProductBrowseFinished;
		Sony.NP.Commerce.OnProductBrowseStarted -= OnProductBrowseStarted;
		Sony.NP.Commerce.OnProductBrowseSuccess -= OnProductBrowseSuccess;
		Sony.NP.Commerce.OnProductCategoryBrowseFinished -= OnProductCategoryBrowseFinished;
		Sony.NP.Commerce.OnProductCategoryBrowseStarted -= OnProductCategoryBrowseStarted;
		Sony.NP.Commerce.OnProductVoucherInputFinished -= OnProductVoucherInputFinished;
		Sony.NP.Commerce.OnProductVoucherInputStarted -= OnProductVoucherInputStarted;
		Sony.NP.Commerce.OnSessionAborted -= OnSessionAborted;
		Sony.NP.Commerce.OnSessionCreated -= OnSessionCreated;
	}

	/// <summary>
	/// Body of a request. Call is a path of three segments, for example
	/// ["NPWrapper","User","IsSignedIn"], and only the first three are used. When property is true,
	/// the path is looked up in the property switch. Otherwise Args are passed in order, and their
	/// runtime types choose the method overload.
	/// </summary>
	public class Request
	{
		public bool property = false;
		public string[] Call { get; set; }
		public object[] Args { get; set; }
	}

	/// <summary>
	/// First message from a client; port is where the client accepts the callback connection.
	/// </summary>
	public class Handshake
	{
		public int port;
	}

	/// <summary>
	/// General reply. deserialiser holds the CLR type name of value, for example "Boolean" for a
	/// bool, so the client knows how to convert it.
	/// </summary>
	public class Response
	{
		public bool error = false;
		public object value;
		public string deserialiser = null;
	}

	/// <summary>
	/// Reply for the GetLastError calls, holding the bool return value together with the ResultCode
	/// from the out parameter.
	/// </summary>
	public class Response2
	{
		public bool error = false;
		public bool value;
		public ResultCode resultCode;
	}

	/// <summary>
	/// Reply carrying the two out values of Requests.GetCheckPlusResult.
	/// </summary>
	public class Response3
	{
		public bool error = false;
		public bool CheckPlusResult;
		public int userId;
	}

	/// <summary>
	/// Reply carrying the found matching sessions, with deserialiser set to "SessionList".
	/// </summary>
	public class Response4
	{
		public bool error = false;
		public Matching_.Session[] list;
		public string deserialiser = null;
	}

	/// <summary>
	/// Reply for GetSessionInviteSessionAttribute: the returned ErrorCode plus the attribute info
	/// from the out parameter.
	/// </summary>
	public class Response5
	{
		public bool error = false;

		public ErrorCode returnValue;
		public Matching_.SessionAttributeInfo attributeInfo;
	}

	public class Response_string
	{
		public string text;
	}

	public class Response_PluginMessage
	{
		public string text;
	}

	/// <summary>
	/// Packet written on the callback channel; name is the handler method that fired.
	/// </summary>
	public class CallbackPacket
	{
		public string name;
	}
	#endregion
	#region Receiver

	/// <summary>
	/// Remote address of the connected client, used to open the callback connection back to it.
	/// </summary>
	string clientAddress;
	/// <summary>
	/// Listener created in Start; it accepts request connections.
	/// </summary>
	private TcpListener serverSocket;
	/// <summary>
	/// Connection on which the client sends requests and receives replies.
	/// </summary>
	private TcpClient clientSocket;
	/// <summary>
	/// Outbound connection that the proxy opens to the client's handshake port, used only for event
	/// packets.
	/// </summary>
	private TcpClient callbackSocket;
	/// <summary>
	/// Writer over the callback connection. It stays null until the handshake and is set back to
	/// null by KillClient, and SendCallback uses that null to drop events.
	/// </summary>
	private BinaryWriter callbackBinaryStream;
	/// <summary>
	/// 0 means waiting for a client, 1 means waiting for the handshake and 2 means serving
	/// requests; OnClientDropped sets it back to 0.
	/// </summary>
	int state = 0;

	//Checks whether the remote end has closed the connection
	bool SocketDisconnected(TcpClient client)
	{
		// Reports the peer as gone when the socket is no longer connected, or when a 1-microsecond
		// Poll says the socket is readable while no bytes are available, which is how a closed
		// connection looks.
		Socket socket = client.Client;
		return !socket.Connected || (socket.Poll(1, SelectMode.SelectRead) && socket.Available == 0);
	}

	public void Update()
	{
		// Pumps the plugin every frame, even with no client, then checks the restart buttons, then
		// runs at most one step of the state machine, so at most one request is read per frame.
		Sony.NP.Main.Update();
		CheckForRestart();

		//Check for stuffs and move state forwards
		switch (state)
		{
			case 0:
				// Accept only when a connection is already pending, because AcceptTcpClient would
				// otherwise block the main thread.
				if (serverSocket.Pending())
				{
					clientSocket = serverSocket.AcceptTcpClient();
					// This size also sets the read buffers in states 1 and 2, so each message must
					// arrive whole in a single read of under 4096 bytes.
					clientSocket.ReceiveBufferSize = 4096;
					clientAddress = ((IPEndPoint)clientSocket.Client.RemoteEndPoint).Address.ToString();

					// Created here but left unconnected until the handshake supplies the port.
					callbackSocket = new TcpClient();

					if (log != null) log.Log("Client connected (" + clientAddress + ")");
					UnityEngine.Debug.Log("[NP PROXY] Client connected (" + clientAddress + ")");

					state = 1;
				}
				break;

			case 1:
				if (SocketDisconnected(clientSocket))
				{
					OnClientDropped(clientSocket);
					return;
				}

				if (clientSocket.Available > 0)
				{
					// The fresh buffer is all zeros, so the text ends at the first NUL; for
					// {"port":9000} the 13 bytes are followed by zeros and IndexOf returns 13.
					// Messages must therefore contain no NUL characters.
					byte[] buffer = new byte[clientSocket.ReceiveBufferSize];
					NetworkStream dataStream = clientSocket.GetStream();
					dataStream.Read(buffer, 0, clientSocket.ReceiveBufferSize);
					string incoming = Encoding.ASCII.GetString(buffer);
					incoming = incoming.Substring(0, incoming.IndexOf('\0'));
					Handshake request = JsonMapper.ToObject<Handshake>(incoming);
					int port = request.port;
					if (log != null) log.Log("Handshake received, serving port " + port);
					UnityEngine.Debug.Log("[NP PROXY] Handshake received, serving port " + port);

					// Connects to the port the client named; if that throws, it tries once more on
					// the next port, for example 9000 and then 9001. A second failure throws out
					// of Update and leaves the state at 1.
					try
					{
						callbackSocket.Connect(clientAddress, port);
					}
					catch
					{
						port = port + 1;
						callbackSocket.Connect(clientAddress, port);
					}
					

					NetworkStream callbackStream = callbackSocket.GetStream();
					callbackBinaryStream = new BinaryWriter(callbackStream);

					// Handlers are attached only now, after callbackBinaryStream is set, so no
					// event is forwarded before the client has acknowledged the handshake.
					RegisterCallbacks();

					// The acknowledgement goes back on the request connection as plain ASCII JSON
					// with value true, before any request is served.
					Response response = new Response();
					response.value = true;
					response.deserialiser = null;

					byte[] output_array = Encoding.ASCII.GetBytes(JsonMapper.ToJson(response));
					dataStream.Write(output_array, 0, output_array.Length);
					dataStream.Flush();

					state = 2;
				}
				break;

			case 2:
				if (SocketDisconnected(clientSocket))
				{
					OnClientDropped(clientSocket);
					return;
				}

				if (clientSocket.Available > 0)
				{
					// Reply used when no branch produces output, for example an unknown property
					// name, a method returning null or void, or a replayed Initialize.
					string output = "{}";

					byte[] buffer = new byte[clientSocket.ReceiveBufferSize];
					NetworkStream dataStream = clientSocket.GetStream();
					dataStream.Read(buffer, 0, clientSocket.ReceiveBufferSize);
					string incoming = Encoding.ASCII.GetString(buffer);
					incoming = incoming.Substring(0, incoming.IndexOf('\0'));

					Request json = JsonMapper.ToObject<Request>(incoming);
					// Call must have at least three segments, since both switches and the log line
					// index into it.
					string dataOutput = "Method : " + string.Join(".", json.Call);

					if (log != null) log.Log("Data received :\n    " + dataOutput);
					UnityEngine.Debug.Log("[NP PROXY] Data received :\n " + dataOutput);

					object result = null;

					//Return property values
					if (json.property)
					{
						// Read-only values looked up by their full path. A path not listed here
						// leaves result null, and the reply is "{}".
						switch (json.Call[0] + "." + json.Call[1] + "." + json.Call[2])
						{
							case "NPWrapper.User.signedIn":
								result = NPWrapper.User.signedIn;
								break;
							case "NPWrapper.User.IsSignedIn":
								result = NPWrapper.User.IsSignedIn;
								break;
							case "NPWrapper.User.IsSignedInPSN":
								result = NPWrapper.User.IsSignedInPSN;
								break;
							case "NPWrapper.User.IsSigninBusy":
								result = NPWrapper.User.IsSigninBusy;
								break;
							case "NPWrapper.User.IsUserProfileBusy":
								result = NPWrapper.User.IsUserProfileBusy;
								break;
							case "NPWrapper.Matching.IsHost":
								result = NPWrapper.Matching.IsHost;
								break;
							case "NPWrapper.Matching.SessionIsBusy":
								result = NPWrapper.Matching.SessionIsBusy;
								break;
							case "NPWrapper.Matching.InSession":
								result = NPWrapper.Matching.InSession;
								break;
						}

						if (result != null)
						{
							Response res = new Response();
							res.value = result;
							// The deserialiser is the runtime type name; for these bool properties
							// that gives "Boolean".
							res.deserialiser = result.GetType().Name;

							output = JsonMapper.ToJson(res);
						}
					}
					else
					{
						//Execute non-void method
						switch (json.Call[0] + "." + json.Call[1] + "." + json.Call[2])
						{
							// These calls are handled by hand because they return data through out
							// parameters or through fields stored in this class, and the
							// reflection path below sends only a method's return value.
							case "NPWrapper.System.GetLastError":
								Response2 res2 = new Response2();
								ResultCode resultCode;
								res2.value = Sony.NP.System.GetLastError(out resultCode);
								res2.resultCode = resultCode;

								output = JsonMapper.ToJson(res2);
								break;

							case "NPWrapper.Matching.GetLastError":
								Response2 res3 = new Response2();
								ResultCode resultCode2;
								res3.value = Matching_.GetLastError(out resultCode2);
								res3.resultCode = resultCode2;

								output = JsonMapper.ToJson(res3);
								break;

							case "NPWrapper.Requests.GetCheckPlusResult_msg":
								Response3 res4 = new Response3();
								bool CheckPlusResult;
								int userId;
								// Reads whatever message came last, so the client should ask for
								// this right after the OnCheckPlusResult callback arrives and
								// before another event replaces lastPluginMessage.
								Requests.GetCheckPlusResult(NPWrapperManager.lastPluginMessage, out CheckPlusResult, out userId);

								res4.CheckPlusResult = CheckPlusResult;
								res4.userId = userId;
								output = JsonMapper.ToJson(res4);
								break;

							case "NPWrapper.System.GetLastOnLogWarningMessage_fake":
								// Returns the copy stored by OnLogWarning; before any warning it
								// is the default struct, with a null Text.
								output = JsonMapper.ToJson(lastOnLogWarningMessage);
								break;

							case "NPWrapper.Matching.GetFoundSessionList":
								Response4 res5 = new Response4();
								res5.list = Matching_.GetFoundSessionList();
								res5.deserialiser = "SessionList";

								output = JsonMapper.ToJson(res5);
								break;

							case "NPWrapper.Matching.GetSessionInviteSessionAttribute":
								Matching_.SessionAttributeInfo attribInfo;
								// Args[0] must be the session invite string, as the cast requires.
								ErrorCode err = Matching_.GetSessionInviteSessionAttribute((string)json.Args[0], out attribInfo);
								Response5 res6 = new Response5();
								res6.returnValue = err;
								res6.attributeInfo = attribInfo;
								output = JsonMapper.ToJson(res6);
								break;

							default:
								//Ok, increasing lest smelly
								try
								{
									// A repeated Initialize, for example from a client connecting
									// after an earlier one, is not passed to the plugin again.
									// Once it is initialised, OnNPInitialized is replayed so the
									// new client still gets the event, and break leaves result
									// null, so the reply is "{}".
									if (json.Call[0] + "." + json.Call[1] + "." + json.Call[2] == "NPWrapper.Main.Initialize")
									{
										//This is required so we don't break the runtime when a second client connects after NPWrapper hasn't been closed since the last one
										if (NPInitialized)
										{
											OnNPInitialized(default(Messages.PluginMessage));
											break;
										}
									}

									// Builds the signature used to find the overload from the
									// runtime types the JSON reader produced for Args. With no
									// Args it uses EmptyTypes, which selects the parameterless
									// overload, and a method is found only if its parameter types
									// exactly match those runtime types.
									Type[] argsOverload = Type.EmptyTypes;
									if (json.Args != null && json.Args.Length > 0)
									{
										argsOverload = new Type[json.Args.Length];
										for (int i = 0; i < json.Args.Length; i++)
										{
											argsOverload[i] = json.Args[i].GetType();
										}
									}

									// The only path the reflection branch accepts starts with
									// NPWrapper; any other first segment throws.
									if (json.Call[0] != "NPWrapper")
										throw new InvalidOperationException("Unsupported call target: " + json.Call[0]);

									// The nested type is named by the second segment and the
									// method by the third. Invoke is given a null target, so only
									// static methods can be reached.
									Type _type = Type.GetType(json.Call[0]);
									Type _subType = _type.GetNestedType(json.Call[1]);
									MethodInfo _method = _subType.GetMethod(json.Call[2], argsOverload);

									result = _method.Invoke(null, json.Args);
								}
								catch
								{
									// Rethrows, so an exception leaves Update and no reply is
									// written for that request.
									throw;
								}

								// A void method returns null from Invoke, so no Response is built
								// and the reply stays "{}".
								if (result != null)
								{
									Response res = new Response();
									res.value = result;
									res.deserialiser = result.GetType().Name;

									output = JsonMapper.ToJson(res);
								}
								break;
						}
					}

					//Return values
					byte[] output_array = Encoding.ASCII.GetBytes(output);
					// Replies are raw ASCII with no length prefix or terminator, unlike the
					// length-prefixed callback channel.
					dataStream.Write(output_array, 0, output_array.Length);
					dataStream.Flush();
				}

				break;
		}
	}

	//Called when a client drops
	void OnClientDropped(TcpClient client)
	{
		// Logs the drop, releases the client's sockets and handlers, and returns to state 0 so the
		// next Update can accept a new client.
		if (log != null) log.Log("Client dropped (" + clientAddress + ")");
		UnityEngine.Debug.Log("Client dropped (" + clientAddress + ")");

		KillClient();
		state = 0;
	}

	//Kill the server if this script dies
	public void OnDestroy()
	{
		// Stops the listener so the port is released when the component is destroyed, then
		// releases any client the same way a drop does.
		if (serverSocket != null)
		{
			serverSocket.Stop();
			serverSocket = null;
		}
		KillClient();
	}

	//Helper function to kill and cleanup resources
	private void KillClient()
	{
		// Removes the handlers before closing sockets, so no event tries to write to a connection
		// that is being torn down.
		CleanupCallbacks();

		if (clientSocket != null)
		{
			clientSocket.Close();
			clientSocket = null;
		}

		if (callbackSocket != null)
		{
			callbackSocket.Close();
			callbackSocket = null;
			// Clearing the writer makes SendCallback return early from now on.
			callbackBinaryStream = null;
		}
	}

	private void CheckForRestart()
	{
		// Both restart buttons must be held together. Each frame adds that frame's time, so at 60
		// frames per second the count reaches 2 after about 120 frames.
		if (heldForSec < 2)
		{
			if (UnityEngine.Input.GetButton("RestartProxyL") && UnityEngine.Input.GetButton("RestartProxyR"))
			{
				heldForSec += UnityEngine.Time.deltaTime;

				// Requires aliveIndicator to be assigned, since it is tinted on every frame below
				// the threshold.
				aliveIndicator.color = Color.red;
			}
			else
			{
				heldForSec = 0;

				aliveIndicator.color = Color.white;
			}
		}
		else
		{
			// Once 2 seconds have been held, the next frame clears the log and starts the count
			// again; this is the only action the hold triggers here.
			log.Clear();

			heldForSec = 0;
		}
	}
	#endregion

	void ConfigureServices()
	{
	}

	/// <summary>
	/// Plain-field snapshot of a plugin message, which the JSON writer can serialise for the
	/// GetLastOnLogWarningMessage_fake request.
	/// </summary>
	public struct PluginMessageCopy
	{
		public Messages.MessageType type;
		public int userId;
		public int Int;
		public string Text;
		public string ToString;
	}
	/// <summary>
	/// Written only by OnLogWarning and read by the GetLastOnLogWarningMessage_fake request; it is
	/// static, so it outlives client connections.
	/// </summary>
	public static PluginMessageCopy lastOnLogWarningMessage;
}
