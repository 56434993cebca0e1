public delegate void DialogueResponseCallback(bool retry);
public delegate bool SendFunction(DataListObject data);
public delegate void FunctionFinished();

public delegate void PopupOkButtonCallback();
public delegate void OnButtonClicked();

/// <summary>
/// Values count from zero in declaration order. Adding members anywhere but the end renumbers those
/// after them.
/// </summary>
public enum APPTYPE
{
	CORE,
	NUDGE,
	PRIMER,
	PULSE_SURVEY,
	CARDS,
	HUB,
	FLOW,
	CORE_HUB,
	FIREWALL,
	OTHER,
};

public enum COMPANY
{
	ALSARIO,
	SOLROLOR,
};

/// <summary>
/// AML is 0 and FirewallTest is 30. Inserting a member shifts every later value wherever these
/// integers are stored or sent.
/// </summary>
public enum BUILDTYPE
{
	AML,
	AntiBribery_ABC,
	ApprovedPersons,
	BigData,
	ClientAssets,
	Complaints,
	Conflicts,
	Criminal_Finance_Act_2017,
	CyberSecurity,
	Data_Protection_DAPR,
	Directors_And_Officers,
	Equality,
	Ethics,
	FA_Primer_FAPR,
	FCA_Overview,
	FinancialPromotions,
	First_Aid_FAAW,
	First_Aid_Mountain_Rescue,
	Fraud,
	GeneralDataProtectionRegulation_GDPR,
	InfoSec_INSEC,
	MarktAbuse_MKTA,
	PaymentCardIndustry_FrontOfOffice,
	TreatingCustomersFairly,
	Whistleblowing,
	NHS,
	HALIS,
	GDPR_Primer,
	PulseSurvey,
	Hub,
	FirewallTest,

	/// <summary>
	/// None is pinned to 999, so new build types added above it never change its value.
	/// </summary>
	None = 999,
};

public enum GameMode
{
	Normal,
	Ninja,
	Undefined,
};

public enum DebugQuestionMode
{
	Normal, //default
	OneQuestion,
	AllQuestions,
	AllQuestionsPlusAlternatives,
	Invalid,
};

/// <summary>
/// NotDetermined is 0, so an unset value reads as not determined.
/// </summary>
public enum OSNotificationPermission
{
	NotDetermined,
	Denied,
	Authorized,
};

/// <summary>
/// Values are zero-based, so the round number is the value plus one: Three is 2.
/// </summary>
public enum QG_Round
{
	One,
	Two,
	Three,
};

/// <summary>
/// NotLoaded is 0, so a field left at its default reads as not loaded.
/// </summary>
public enum RemoteImageDataStatus
{
	NotLoaded,
	Loading,
	Loaded,
	Error,
};

namespace BestHTTP
{
	internal enum RetryCauses
	{
		/// <summary>
		/// This is the default, and first state of the statemachine
		/// </summary>
		None,

		/// <summary>
		/// The web server or proxy closed the connection without sending the complete response
		/// </summary>
		Reconnect,

		/// <summary>
		/// The web server requires authentication
		/// </summary>
		Authenticate,

		/// <summary>
		/// The proxy requires authentication
		/// </summary>
		ProxyAuthenticate
	}
}

namespace BestHTTP
{
	using System;
	using System.Collections.Generic;
	using Futures;

	/// <summary>
	/// Called for every request before they would be sent to the server. It gives a chance to further customize the request before it gets processed.
	/// </summary>
	public delegate void OnBeforeHeaderSendDelegate(HTTPRequest req);

	/// <summary>
	/// This delegate type is used for upload and download progress reporting.
	/// </summary>
	public delegate void OnUploadProgressDelegate(HTTPRequest originalRequest, long uploaded, long uploadLength);

	/// <summary>
	/// This delegate type is used for upload and download progress reporting.
	/// </summary>
	public delegate void OnDownloadProgressDelegate(HTTPRequest originalRequest, long downloaded, long downloadLength);

	/// <summary>
	/// Called for every header if the response would be subscripted to the HTTPRequest.OnHeaderEnumeration event.
	/// WARNING: It will be called for every header and some of those may be received more than once.
	/// </summary>
	public delegate void OnHeaderEnumerationDelegate(string header, List<string> values);

	/// <summary>
	/// If the response is not handled by its causing HTTPRequest's callback (receives a redirect response and HTTPRequest.RedirectCount is not zero) then this delegate will be called.
	/// Redirection is handled differently in HTTP and HTTPS requests.
	/// For HTTP requests a new Request will be automatically created and the HTTPRequest.Redirected event will be called after the request is processed again.
	/// For HTTPS requests HTTPRequest's callback again will be called after the request is processed with the new response (created internally).
	/// </summary>
	public delegate bool OnBeforeRedirectionDelegate(HTTPRequest originalRequest, HTTPResponse response, Uri redirectUri);

	/// <summary>
	/// Called when the request is finished. It is also subscribed to the HTTPRequest's callback to correctly handle redirections.
	/// </summary>
	public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

	/// <summary>
	/// Unknown is 0, so an unassigned protocol reads as Unknown.
	/// </summary>
	public enum SupportedProtocols
	{
		Unknown,

		HTTP,
		WebSocket,
		ServerSentEvents
	}

	public interface IProtocol
	{
		bool IsClosed { get; }
		void HandleEvents();
	}

	/// <summary>
	/// This delegate has no access modifier, so it is internal to its assembly.
	/// </summary>
	delegate void HTTPConnectionRecycledDelegate(ConnectionBase conn);
}
