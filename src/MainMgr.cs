/*
 * Runs the startup scene. It loads saved settings, fetches the localization text and the game info
 * from the server, and asks for terms consent and passes a version check before entry. It then
 * handles login and server choice, downloads system data and player data in batches spread over
 * frames, and loads the game scene asynchronously. Control passes through chained callbacks: each
 * server request names a success handler and a failure handler, and each success handler starts
 * the next request. The integer iLoading is a busy count shared by buttons and callbacks. The
 * static curMgr lets other code reach this instance through the static wrappers.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using System;
using System.Collections;
using ES3Internal;
using ZenlaVia;

public class MainMgr : MonoBehaviour {

	[Header( "UI" )]
	[SerializeField] private Camera camUI = null;
	[SerializeField] private TextMeshProUGUI txtMainStart = null;
	[SerializeField] private TextMeshProUGUI txtMainMsg = null;
	[SerializeField] private TextMeshProUGUI txtMainVer = null;
	[SerializeField] private TextMeshProUGUI txtLoginInfo = null;
	[SerializeField] private TextMeshProUGUI txtLoginSv = null;
	[SerializeField] private TextMeshProUGUI txtLoginChar = null;
	[SerializeField] private GameObject groupLogin = null;
	[SerializeField] private GameObject groupServer = null;
	[SerializeField] private ButtonIV btnSvHamburger = null;
	[SerializeField] private GameObject groupServer_2 = null;
	[SerializeField] private TextMeshProUGUI[] txtSvNames = null;
	[SerializeField] private TextMeshProUGUI[] txtSvInfos = null;
	[SerializeField] private ButtonIV[] btnSvSelect = null;
	[SerializeField] private TextMeshProUGUI[] txtSvNames_2 = null;
	[SerializeField] private TextMeshProUGUI[] txtSvInfos_2 = null;
	[SerializeField] private Transform trfPopup = null;

	private IVPp1Button checkNet;
	private IVPp1Button[] pp1Buttons = null;
	private IVPp2Button pp2Button = null;
	private IVPpToast toastTop = null;

	private TouchViewer touchViewer = null;

	[SerializeField] private GameObject imgMainStart = null;
	[SerializeField] private Slider loadingBar = null;
	[SerializeField] private TextMeshProUGUI loadingPercent = null;
	[SerializeField] private TextMeshProUGUI txtMainServer = null;
	[SerializeField] private TextMeshProUGUI txtMainServerConfirm = null;
	[SerializeField] private GameObject objGuestLogin = null;
	[SerializeField] private GameObject objGoogleLogin = null;

	[Header( "Terms" )]
	[SerializeField] private GameObject objTerms = null;
	[SerializeField] private TextMeshProUGUI txtTermsTitle = null;
	[SerializeField] private TextMeshProUGUI txtTermsConfirm = null;
	[SerializeField] private TextMeshProUGUI txtAllTermsConfirm = null;
	[SerializeField] private TextMeshProUGUI[] txtTermsCheck = null;
	[SerializeField] private TextMeshProUGUI[] txtTermsViewBtn = null;
	[SerializeField] private Toggle[] toggleTermsCheck = null;
	[SerializeField] private ButtonIV termsConfirm = null;

	/// <summary>
	/// Starts at 1 so the guarded login buttons return early until Start finishes and lowers it to
	/// 0. Every guarded button raises it, and the matching failure handler lowers it.
	/// </summary>
	private int iLoading = 1;
	/// <summary>
	/// -1 means SSetLoginUi has not been called yet. The first call only stores its argument here.
	/// Later calls read the stored value: 0 shows the touch-to-start login UI, and a positive value
	/// goes straight to the account request.
	/// </summary>
	private int iInitFirebase = -1;
	/// <summary>
	/// A 1-based server number. Code that marks the chosen button indexes btnSvSelect with
	/// iServer-1, so a value of 0 or above the button count would index out of range.
	/// </summary>
	private int iServer = 1;
	private bool termsAgree = false;
	private bool isFirstLogin = false;
	/// <summary>
	/// Set in Start. The static wrappers act on this instance. GetServer and GoogleLoginPress read
	/// it without a null check, so they need Start to have run.
	/// </summary>
	private static MainMgr curMgr;
	public static int GetServer() { return curMgr.iServer; }


	public static bool IsMain() { return ( curMgr != null ); }
	
	/// <summary>
	/// The cover camera stays held while popups, managers and saved settings are set up. One frame
	/// later the server and login labels are filled from localization, and the cover is released.
	/// </summary>
	IEnumerator Start() {
		CoverCamera.Init();
		CoverCamera.SetCamera( camUI );
		CoverCamera.Hold();

		// Assigned before any setup that may call back through the static wrappers, so those calls
		// find this instance.
		curMgr = this;
		this.txtMainVer.text = Global.AppVersion();

		// Must run before anything reads iServer, termsAgree or isFirstLogin, because it loads all
		// three from the save file.
		LoadServerAndMain();
		GameObject go = Instantiate( Resources.Load<GameObject>( "Effect/TouchViewer" ) );
		this.touchViewer = go.GetComponent<TouchViewer>();
		touchViewer.SetCamera( this.camUI );

		IVCameraController.SSetTrace( false );
		AnalyticsMgr.Init();
		SvConnectManager.Instance.Init();

		SingleMgr.Instance.Init();

		// The popups are found by child name under trfPopup, so these child names must exist in
		// the scene hierarchy for the lookups to succeed.
		this.pp1Buttons = trfPopup.Find( "popup1Buttons" ).GetComponentsInChildren<IVPp1Button>( true );
		this.pp2Button = trfPopup.Find( "popup2Button" ).GetComponent<IVPp2Button>();
		this.toastTop = trfPopup.Find( "toastTop" ).GetComponent<IVPpToast>();
		// 네트워크 상태 팝업
		this.checkNet = trfPopup.Find( "CheckNetwork" ).GetChild(0).GetComponent<IVPp1Button>();
		// Popup init
		for( int a=0; a<this.pp1Buttons.Length; a++ ) this.pp1Buttons[a].Init();
		this.pp2Button.Init();
		this.toastTop.Init();

		this.checkNet.Init();

		// main init
		groupLogin.SetActive( false );
		groupServer.SetActive( false );
		txtMainStart.gameObject.SetActive( false );
		curMgr.imgMainStart.SetActive( false );
		this.txtMainStart.text = "Touch to Start";
		// Placeholder text shown until localization arrives and ALocalizeSucc replaces it with a
		// localized message.
		this.txtMainMsg.text = "…    N  O  W      L  O  A  D  I  N  G    …";
		this.txtMainMsg.gameObject.SetActive( true );

		SingleMgr.Instance.InitializeSDK();
		
		// Seeds the network clock from the device's UTC time. ACheckVerSucc later replaces it with
		// the server time.
		TimeUtils.SetNetworkTime( DateTime.UtcNow, true );

		// Starts the startup callback chain: localization, then version check, then the terms or
		// login UI.
		SvConnectManager.Instance.RequestSvString( true, 2, UrlApi.GetAssetUrl( "Localization.xml" ), ALocalizeSucc, ALocalizeFail );
		SvConnectManager.Instance.RequestEventImageList( true );

		yield return null;

		this.txtMainServer.text = FormatString.StringFormat( LocalizationText.GetText( "server_num" ), iServer.ToString() );
		this.txtLoginInfo.text = LocalizationText.GetText( "main_servertitle" );
		this.txtLoginSv.text = LocalizationText.GetText( "all_server" );
		this.txtLoginChar.text = LocalizationText.GetText( "all_char" );

		// On a first login the server menu button stays hidden until ConfirmServer shows it after
		// the first server choice.
		if( isFirstLogin ) {
			btnSvHamburger.gameObject.SetActive( false );
		}

		CoverCamera.Release();
		// Lowers the busy count from its starting 1. This opens the buttons unless a login path
		// has already raised the count again.
		iLoading--;
	}

	// Loda Data and Start Main
	void LoadServerAndMain() {
		// Each key gets a default the first time, so the Load that follows never reads a missing
		// key. A fresh save file ends with Server=1, Terms=false and FirstLogin=true.
		if( !ES3.KeyExists( "Server", "sm.es3" ) ) {
			isFirstLogin = true;
			ES3.Save( "Server", 1, "sm.es3" );
		}
		this.iServer = ES3.Load<int>( "Server", "sm.es3" );

		if( !ES3.KeyExists( "Terms", "sm.es3" ) ) {
			ES3.Save( "Terms", false, "sm.es3" );
		}
        this.termsAgree = ES3.Load<bool>( "Terms", "sm.es3" );

		if( !ES3.KeyExists( "FirstLogin", "sm.es3" ) ) {
			ES3.Save( "FirstLogin", true, "sm.es3" );
		}

		// The saved FirstLogin flag decides isFirstLogin. ConfirmServer saves it as false after
		// the first server choice.
		this.isFirstLogin = ES3.Load<bool>( "FirstLogin", "sm.es3" );
	}

	#region Terms

	/// <summary>
	/// Hides the loading message and fills the terms panel. Check labels use keys built from
	/// index+1, so txtTermsCheck[0] reads "terms_1" and txtTermsCheck[1] reads "terms_2".
	/// </summary>
	void OpenTerms() {
		this.txtMainMsg.gameObject.SetActive( false );
		objTerms.SetActive( true );

		this.txtTermsTitle.text = LocalizationText.GetText( "terms_title" );

		for (int a=0; a<txtTermsCheck.Length; a++) {
			txtTermsCheck[a].text = LocalizationText.GetText( FormatString.StringFormat( "terms_{0}", a+1 ) );
		}

		for (int a=0; a<txtTermsViewBtn.Length; a++) {
			txtTermsViewBtn[a].text = LocalizationText.GetText( "all_see" );
		}

		this.txtTermsConfirm.text = LocalizationText.GetText( "all_ok" );
		this.txtAllTermsConfirm.text = LocalizationText.GetText("all_terms_agree");
    }

	/// <summary>
	/// Toggles 0 and 1 are the required agreements, and the confirm button is enabled only when
	/// both are on. Toggles 2 and 3 feed the two notification settings, so the array needs at least
	/// four entries.
	/// </summary>
	public void CheckTermsInteractive() {
		SoundMgr.PlaySfx( SoundName.BtnPress );

		if (this.toggleTermsCheck[0].isOn && this.toggleTermsCheck[1].isOn) this.termsConfirm.interactable = true;
		else this.termsConfirm.interactable = false;

		SettingMgr.StartSwitchNotify(this.toggleTermsCheck[2].isOn);
		SettingMgr.StartSwitchNightNotify(this.toggleTermsCheck[3].isOn);
    }

	/// <summary>
	/// Turns every toggle on and applies both notification settings as enabled, without checking
	/// individual toggles.
	/// </summary>
	public void CheckAllTermsInteractive() {
		for (int a=0; a<this.toggleTermsCheck.Length; a++) {
			this.toggleTermsCheck[a].isOn = true;
		}
		SoundMgr.PlaySfx( SoundName.BtnPress );
		this.termsConfirm.interactable = true;
		SettingMgr.StartSwitchNotify(true);
		SettingMgr.StartSwitchNightNotify(true);
    }

	/// <summary>
	/// Does nothing unless both required toggles are on. It saves consent so later launches skip
	/// OpenTerms, then hands over to SSetLoginUi with type 0.
	/// </summary>
	public void TermsCheck() {
		if (this.toggleTermsCheck[0].isOn && this.toggleTermsCheck[1].isOn) {
			objTerms.SetActive( false );
			termsAgree = true;

			SoundMgr.PlaySfx( SoundName.BtnPress );
			ES3.Save( "Terms", termsAgree, "sm.es3" );
			SSetLoginUi( 0 );
		}
    }

	/// <summary>
	/// Opens the localized terms address in the platform browser.
	/// </summary>
	public void Terms1OpenURL() {
		SoundMgr.PlaySfx( SoundName.BtnPress );
		Application.OpenURL( LocalizationText.GetText( "url_terms" ) );
    }

	/// <summary>
	/// Opens the localized privacy address in the platform browser.
	/// </summary>
	public void Terms2OpenURL() {
        SoundMgr.PlaySfx( SoundName.BtnPress );
		Application.OpenURL( LocalizationText.GetText( "url_privacy" ) );
    }

	#endregion

	#region Download Localization and Verion Check

	/// <summary>
	/// The message is hard-coded in English because localization failed to load. The popup's action
	/// ends the game, so startup cannot continue.
	/// </summary>
	private void ALocalizeFail( SvError error ) {
		Debug.LogError( "LocalizationText load fail." );
		OpenPopup1Button( "Failed to connect to server. Please restart the game.\nIf the same problem repeats, please check the network connection.", SingleMgr.GameFinishOnly, "Confirm", "OK", true, 0 );
	}

	/// <summary>
	/// An empty response counts as a failure, so localization is never built from empty content.
	/// </summary>
	private void ALocalizeSucc( string strresult ) {
		if( string.IsNullOrEmpty( strresult ) ) {
			ALocalizeFail( new SvError( eErrorCode.NULL_OR_EMPTY ) );
			return;
		}
		LocalizationText.CreateContent( strresult );
		this.txtMainMsg.text = LocalizationText.GetText( "checking_ver" );
		// The version check depends on localization having been loaded, because its handlers show
		// localized messages.
		SvConnectManager.Instance.RequestSvGet( true, 2, UrlApi.GetUrl( "game/info" ), typeof( TorbeLor.dGame ), ACheckVerSucc, ACheckVerFail );
	}

	void ACheckVerFail(SvError error) {
    }

	/// <summary>
	/// A null or wrongly typed result goes to the failure handler. Otherwise the server time
	/// replaces the local seed. Maintenance goes to OpenInspectPopup, and the other case goes
	/// through the version check.
	/// </summary>
	private void ACheckVerSucc( object result ) {
		TorbeLor.dGame data = result as TorbeLor.dGame;
		if( data == null ) {
			ACheckVerFail( new SvError( eErrorCode.NULL_OR_EMPTY ) );
			return;
		}
		TimeUtils.SetNetworkTime( data.serverTime, true );
		if (data.isUpdate) {
			OpenInspectPopup( data.updateStartAt, data.updateEndAt );
		} else {
			int ver_min = data.aosMin;
			int ver_max = data.aosMax;
			// B_CCheck becomes true for any aosCouponMax of 0 or more and false for negative
			// values. For example, 0 gives true and -1 gives false.
			SingleMgr.B_CCheck = data.aosCouponMax >= 0;
			// A minimum version above 1 stops entry here. The popup is opened with bclose false
			// and its action runs SingleMgr.GameUpdate.
			if( ver_min > 1 ) {
				this.txtMainMsg.text = LocalizationText.GetText( "error_newclient" );
				OpenPopup1Button( LocalizationText.GetText("error_newclient"), SingleMgr.GameUpdate, LocalizationText.GetText( "all_update" ), LocalizationText.GetText( "all_update" ), false, 0 );
			} else {
				// Entry path: start the background music, request the ban-word list without
				// waiting for it, store the notice info, then show either terms or login.
				AddressableMgr.Init( 3 );
				SoundMgr.SPlayBgm( 1 );
				
				SvConnectManager.Instance.RequestSvString( true, 2, UrlApi.GetAssetUrl( "BanWord.xml" ), ABanWordSucc, ABanWordFail );

				DataHandler.SetUpdateNoticeInfo(data.isNotice, data.updateStartAt, data.updateMsg);

				this.txtMainMsg.text = LocalizationText.GetText( "loading_now" );
				// Until consent has been saved, every launch passes through the terms panel.
				// TermsCheck then continues to SSetLoginUi.
				if( !termsAgree ) {
					OpenTerms();
				} else {
					SSetLoginUi(0);
				}
            }
        }
    }

    /// <summary>
    /// A failed ban-word load ends the game through the same hard-coded English popup as a failed
    /// localization load.
    /// </summary>
    void ABanWordFail( SvError error ) {
		Debug.LogError( "BanWord load fail." );
		OpenPopup1Button("Failed to connect to server. Please restart the game.\nIf the same problem repeats, please check the network connection.", SingleMgr.GameFinishOnly);
	}

	/// <summary>
	/// Empty content counts as a failure. Otherwise the chat filter is built from the downloaded
	/// list.
	/// </summary>
	void ABanWordSucc( string strresult ) {
		if( string.IsNullOrEmpty( strresult ) ) {
			ABanWordFail( new SvError( eErrorCode.NULL_OR_EMPTY ) );
			return;
		}
		ChatFilter.BanWordFilter.CreateContent( strresult );
	}

	#endregion

	/// <summary>
	/// If the current network time lies inside the start–end window, the message shows both times
	/// converted to local time. Otherwise a generic maintenance message is shown. Both popups end
	/// the game when confirmed.
	/// </summary>
	public void OpenInspectPopup(DateTime utcstart, DateTime utcend) {
		this.txtMainMsg.text = LocalizationText.GetText( "exc_inspectmsg" );

		if (TimeUtils.Now() >= utcstart && TimeUtils.Now() <= utcend) {
			OpenPopup1Button( string.Format( LocalizationText.GetText( "msg_inspecttime" ), TimeUtils.ToLocalTime( utcstart ), TimeUtils.ToLocalTime( utcend ) ), SingleMgr.GameFinishOnly );
		} else {
			OpenPopup1Button( LocalizationText.GetText( "exc_inspectmsg" ), SingleMgr.GameFinishOnly );
		}
    }

	#region Login

	// Called After PlatformsSDK Init
	public static void SSetLoginUi(int isettype) {
		// Stored 0 shows the touch-to-start UI, and a positive stored value raises the busy count
		// and requests the account at once. A later call with 0 keeps the stored value. For
		// example, calls with 0 then 2 record 0, then store 2 and log in. Calls with 1 then 0 log
		// in on the second call.
		if( curMgr != null ) {
			// 앱 시작하자마자 로그인 성공하는경우 이 함수는 로그인씬에서 호출되어 파이어베이스init 보다 먼저 호출된다. 
			// 로그인씬에서 한번 호출되어진 첫번째 상황이라면 fire에이스 initset을 진행해준다.
			if(curMgr.iInitFirebase < 0) {
				curMgr.iInitFirebase = isettype;
			} else {
				if(isettype > 0) curMgr.iInitFirebase = isettype;
				// setUi
				if(curMgr.iInitFirebase == 0) {
					curMgr.groupLogin.SetActive( true );
					curMgr.groupServer.SetActive( false );
					curMgr.txtMainStart.gameObject.SetActive( true );
					curMgr.txtMainMsg.gameObject.SetActive( false );
				} else {
					curMgr.iLoading ++;		// 재탭방지를 위한 로딩수 증가
					// loginui
					curMgr.groupLogin.SetActive( false );
					curMgr.groupServer.SetActive( false );
					curMgr.txtMainStart.gameObject.SetActive( false );
					curMgr.txtMainMsg.gameObject.SetActive( true );
					curMgr.PlatformLoginSucc();
				}

				// On a first login this overrides the UI chosen above: the login group and start
				// text are hidden and only the guest login button is shown.
				if( curMgr.isFirstLogin ) {
					curMgr.groupLogin.SetActive( false );
					curMgr.txtMainStart.gameObject.SetActive( false );
					curMgr.OpenFirstLoginBtn();
				}
			}
		}
	}

	/// <summary>
	/// Replaces the loading message with the guest login button used on a first login.
	/// </summary>
	public void OpenFirstLoginBtn() {
		this.txtMainMsg.gameObject.SetActive( false );
		this.objGuestLogin.SetActive(true);
    }

	/// <summary>
	/// Ignored while busy. It hides every login and server control, disables the server menu
	/// button, and starts anonymous authentication. The raised count stays up until SLoginFail or a
	/// later failure handler lowers it.
	/// </summary>
	public void BtnLoginPress() {
		if( iLoading > 0 ) return;
		iLoading ++;
		this.txtMainMsg.text = LocalizationText.GetText( "checking_user" );
		groupLogin.SetActive( false );
		groupServer.SetActive( false );
		this.txtMainStart.gameObject.SetActive( false );
		curMgr.imgMainStart.SetActive( false );
		this.txtMainMsg.gameObject.SetActive( true );
		this.objGuestLogin.SetActive(false);
		this.objGoogleLogin.SetActive(false);
		btnSvHamburger.interactable = false;
		SingleMgr.AuthAnonymous();
		SoundMgr.PlaySfx( SoundName.BtnPress );
		return;
	}
	/// <summary>
	/// The same steps as BtnLoginPress, run through curMgr, except that the server menu button
	/// keeps its interactable state.
	/// </summary>
	public static void GoogleLoginPress() {
		if (curMgr.iLoading>0) return;
		curMgr.iLoading ++;
		curMgr.txtMainMsg.text = LocalizationText.GetText( "checking_user" );
		curMgr.groupLogin.SetActive( false );
		curMgr.groupServer.SetActive( false );
		curMgr.txtMainStart.gameObject.SetActive( false );
		curMgr.imgMainStart.SetActive( false );
		curMgr.txtMainMsg.gameObject.SetActive( true );
		curMgr.objGuestLogin.SetActive(false);
		curMgr.objGoogleLogin.SetActive(false);
		SingleMgr.AuthAnonymous();
		SoundMgr.PlaySfx( SoundName.BtnPress );
		return;
	}

	/// <summary>
	/// Undoes the raise made by the login button and shows the login UI again through SSetLoginUi
	/// with type 0.
	/// </summary>
	public static void SLoginFail() {
		if( curMgr != null ) {
			curMgr.iLoading --;
			SSetLoginUi( 0 );
		}
	}
	public static void SPlatformLoginSucc() {
		if( curMgr != null ) curMgr.PlatformLoginSucc();
	}

	/// <summary>
	/// A first login requests the per-server character list, answered by AMasterLoginSucc_2. Other
	/// logins go straight to game login on the saved iServer, answered by ALoginSucc. Both send the
	/// stored user token.
	/// </summary>
	void PlatformLoginSucc() {
		this.txtMainMsg.text = LocalizationText.GetText( "checking_account" );
		if( isFirstLogin ) {
			SvConnectManager.Instance.RequestSvPost( true, 1, UrlApi.GetUrl( "game/master/login" ), typeof( TorbeLor.nMasterData ), curMgr.AMasterLoginSucc_2, curMgr.AMasterLoginFail, new TorbeLor.nToken( SingleMgr.UserToken ), false, true, 0 );
		} else {
			SvConnectManager.Instance.RequestSvPost( true, 1, UrlApi.GetUrl( "game/login" ), typeof( TorbeLor.nIdLv ), curMgr.ALoginSucc, curMgr.ALoginFail, new TorbeLor.nToken( SingleMgr.UserToken, iServer ), false, true, iServer );
		}
    }

	/// <summary>
	/// Lowers the busy count and shows the login UI again, so the player can retry.
	/// </summary>
	private void AMasterLoginFail( SvError error, System.Object request ) {
		iLoading --;
		SSetLoginUi( 0 );
	}

	/// <summary>
	/// Fills the groupServer list by position: slot a shows user[a] when that entry has a user
	/// code, and "server_empty" otherwise. This includes slots beyond the length of data.user.
	/// </summary>
	private void AMasterLoginSucc( object result, System.Object request ) {
		TorbeLor.nMasterData data = result as TorbeLor.nMasterData;
		if( data == null ) {
			AMasterLoginFail( new SvError( eErrorCode.NULL_OR_EMPTY ), request );
			return;
		}
		txtMainMsg.gameObject.SetActive( false );

		string strserver = LocalizationText.GetText( "server_num" );
		for( int a=0; a<txtSvNames.Length; a++ ) {
			txtSvNames[a].text = FormatString.StringFormat( strserver, (a+1).ToString() );
			if( a < data.user.Length && !string.IsNullOrEmpty( data.user[a].userCode ) )
				txtSvInfos[a].text = FormatString.TextLvName( data.user[a].playerLv, data.user[a].playerName );
			else
				txtSvInfos[a].text = LocalizationText.GetText( "server_empty" );
		}
		groupServer.SetActive( true );
		// Lowers the busy count raised before the request, so the server buttons can be used.
		iLoading --;
	}
	
    /// <summary>
    /// Reopens the server list from the hamburger button. The count is raised here, and the
    /// success or failure handler decrements it.
    /// </summary>
    public void OpenSelectServerWindow() {
        objGuestLogin.SetActive( false );
		objGoogleLogin.SetActive( false );
		txtMainServerConfirm.text = LocalizationText.GetText( "all_confirm" );
		SoundMgr.PlaySfx( SoundName.BtnPress );
		iLoading ++;
		// Uses the same request as a first login, so the list is refreshed from the server each
		// time the window opens.
		SvConnectManager.Instance.RequestSvPost( true, 1, UrlApi.GetUrl( "game/master/login" ), typeof( TorbeLor.nMasterData ), curMgr.AMasterLoginSucc_2, curMgr.AMasterLoginFail, new TorbeLor.nToken( SingleMgr.UserToken ), false, true, 0 );
	}
	
	/// <summary>
	/// Only marks the choice: every button is re-enabled, then the chosen one is disabled as the
	/// selected marker. For iserver 3 that is btnSvSelect[2]. Nothing is saved until ConfirmServer.
	/// </summary>
	public void SelectServerToggle( int iserver ) {
		SoundMgr.PlaySfx( SoundName.BtnPress );
		for (int a=0; a<this.btnSvSelect.Length; a++) {
			this.btnSvSelect[a].interactable = true;
		}
		this.iServer = iserver;
		this.btnSvSelect[iserver-1].interactable = false;
	}

	/// <summary>
	/// Every info line is reset to "server_empty" first. Each user entry is then placed by its own
	/// server field, not by position, so an entry with server 2 writes into txtSvInfos_2[1]. Only
	/// the first txtSvNames_2.Length entries are read.
	/// </summary>
	private void AMasterLoginSucc_2( object result, System.Object request ) {
		TorbeLor.nMasterData data = result as TorbeLor.nMasterData;
		if( data == null ) {
			AMasterLoginFail( new SvError( eErrorCode.NULL_OR_EMPTY ), request );
			return;
		}
		txtMainServerConfirm.text = LocalizationText.GetText( "all_confirm" );
		txtMainMsg.gameObject.SetActive( false );

		string strserver = LocalizationText.GetText( "server_num" );
		for( int a=0; a<txtSvNames_2.Length; a++ ) {
			txtSvInfos_2[a].text = LocalizationText.GetText( "server_empty" );
        }
        for( int a=0; a<txtSvNames_2.Length; a++ ) {
			txtSvNames_2[a].text = FormatString.StringFormat( strserver, (a+1).ToString() );
			if( a < data.user.Length && !string.IsNullOrEmpty( data.user[a].userCode ) )
				txtSvInfos_2[data.user[a].server-1].text = FormatString.TextLvName( data.user[a].playerLv, data.user[a].playerName );
        }

        // select ui clear
        for (int a=0; a<this.btnSvSelect.Length; a++) {
			this.btnSvSelect[a].interactable = true;
		}
        // Marks the current iServer as selected, using the same convention as SelectServerToggle.
        this.btnSvSelect[iServer-1].interactable = false;

		groupServer_2.SetActive( true );
		iLoading --;
	}



	/// <summary>
	/// Saves the chosen server. On a first login it also saves FirstLogin as false, starts game
	/// login on that server through BtnSelectServer, and shows the server menu button.
	/// BtnSelectServer does nothing while the busy count is above zero.
	/// </summary>
	public void ConfirmServer() {
		txtMainServer.text = FormatString.StringFormat( LocalizationText.GetText( "server_num" ), iServer.ToString() );
		groupServer_2.SetActive( false );
		ES3.Save( "Server", iServer, "sm.es3" );
		if( isFirstLogin ) {
			isFirstLogin = false;
			ES3.Save( "FirstLogin", isFirstLogin, "sm.es3" );
			BtnSelectServer( iServer );
			txtMainServer.text = FormatString.StringFormat( LocalizationText.GetText( "server_num" ), iServer.ToString() );
			btnSvHamburger.gameObject.SetActive( true );
		}
		SoundMgr.PlaySfx( SoundName.BtnPress );
    }

	/// <summary>
	/// Ignored while busy. It stores the server, shows the checking message, and posts game login
	/// with the token and server number.
	/// </summary>
	public void BtnSelectServer( int iserver ) {
		if( iLoading > 0 ) return;
		iLoading ++;
		iServer = iserver;
		this.txtMainMsg.text = LocalizationText.GetText( "checking_server" );
		this.txtMainMsg.gameObject.SetActive( true );
		groupServer.SetActive( false );
		SvConnectManager.Instance.RequestSvPost( true, 1, UrlApi.GetUrl( "game/login" ), typeof( TorbeLor.nIdLv ), curMgr.ALoginSucc, curMgr.ALoginFail, new TorbeLor.nToken( SingleMgr.UserToken, iserver ), false, true, iServer );
	}

    /// <summary>
    /// Shows the server list again and lowers the busy count, so another server can be picked.
    /// </summary>
    private void ALoginFail( SvError error, System.Object request ) {
		groupServer.SetActive( true );
		this.txtMainMsg.gameObject.SetActive( false );
		iLoading --;
    }

    /// <summary>
    /// The result is not read. The loading bar starts at 0 and system data is requested for the
    /// current server. The busy count stays raised for the rest of loading.
    /// </summary>
    private void ALoginSucc( object result, System.Object request ) {
		this.txtMainMsg.text = LocalizationText.GetText( "loading_system" );
		loadingBar.gameObject.SetActive( true );
		loadingBar.value = 0;
		SvConnectManager.Instance.RequestSvGet( true, 0, UrlApi.GetUrl( "game/system" ), typeof( TorbeLor.nSystemData ), curMgr.ASystemSucc, curMgr.ASystemFail, false, true, iServer );
    }

    /// <summary>
    /// A failed or empty system data response ends the game through the popup action.
    /// </summary>
    void ASystemFail( SvError error ) {
		OpenPopup1Button( LocalizationText.GetText("msg_loaddatarestart"), SingleMgr.GameFinishOnly );
    }
	
	private void ASystemSucc( object result ) {
		TorbeLor.nSystemData data = result as TorbeLor.nSystemData;
		if( data == null ) {
			ASystemFail( new SvError( eErrorCode.NULL_OR_EMPTY ) );
			return;
		}
		StartCoroutine( LoadSysData( data ) );
    }

	/// <summary>
	/// Applies the system tables in groups, with one frame between groups. It ends by requesting
	/// the player's play data.
	/// </summary>
	private IEnumerator LoadSysData( TorbeLor.nSystemData data ) {
		BuffMgr.Init();
		DataHandler.LoadConst( data.constData );
		DataHandler.LoadBox( data.sysBox );

		yield return null;

		DataHandler.LoadColors( data.sysColor );
		DataHandler.LoadCostumes( data.sysCostumeOutfit, data.sysCostumeWeapon );
		DataHandler.LoadCostumeSets( data.sysCostumeOutfitSet, data.sysCostumeWeaponSet );

		yield return null;

		DataHandler.LoadAreas( data.sysArea );
		DataHandler.LoadMonsters( data.sysMonster );

        yield return null;

		DataHandler.LoadDungeonInfoGold( data.sysDgGold );
		DataHandler.LoadDungeonInfoReinStone( data.sysDgReinStone );
		DataHandler.LoadDungeonInfoPet( data.sysDgPet );
		DataHandler.LoadDungeonInfoAwakenStone( data.sysDgAwakenStone );
		DataHandler.LoadDungeonInfoAwaken( data.sysDgAwaken );
		DataHandler.LoadDungeonInfoGuardian( data.sysDgGuardian );
		DataHandler.LoadDungeonInfoRelic( data.sysDgRelic );
		DataHandler.LoadSysGuardian( data.sysGuardian );
		DataHandler.LoadSysRelic( data.sysRelic );
		DataHandler.LoadSysRelicProps( data.sysRelicEnhance );

		DataHandler.LoadBgs( data.sysBackground );
		DataHandler.LoadBgms( TorbeLor.dBgm.LocalBgm() );
		DataHandler.LoadAwakenReward( data.sysAwaken );

		yield return null;

		DataHandler.LoadPlayerLevels( TorbeLor.dPlayerLv.LocalDatas() );
		DataHandler.LoadExtraAbility( data.sysExtraRarity, data.sysExtra );

		yield return null;

		DataHandler.LoadCharStats( data.sysCharEnhanceGold );        
		DataHandler.LoadCharLvPoints( data.sysCharEnhancePoint );        
		DataHandler.LoadSkillGeneral( data.sysCharSkillAwaken, data.sysCharSkillEnhance );
		DataHandler.LoadSkills( data.sysCharSkillPassive, data.sysCharSkillActive );

		yield return null;

		DataHandler.LoadGearGeneral( data.sysGearAwaken, data.sysGearEnhance );
		DataHandler.LoadGearEquips( data.sysGearWeapon, data.sysGearCape, data.sysGearHat, data.sysGearShoes, data.sysGearEarring, data.sysGearNecklace, data.sysGearRing );
		DataHandler.LoadGearTreasureProps( data.sysGearTreasureEnhance );
		DataHandler.LoadGearTreasures( data.sysGearTreasure );

		yield return null;

		DataHandler.LoadPetGeneral( data.sysPetAwaken, data.sysPetEnhance );
		DataHandler.LoadPets( data.sysPet );

		DataHandler.LoadPlayerIcon( data.sysProfileIcon );
		DataHandler.LoadPlayerTitle( data.sysProfileTitle );

        yield return null;

		DataHandler.LoadGacha( data.sysGachaWeaponCount, data.sysGachaWeaponGrade, data.sysGachaArmorCount, data.sysGachaArmorGrade, data.sysGachaAccCount, data.sysGachaAccGrade );
		DataHandler.LoadDailyQuest( data.sysQuestDaily );
		DataHandler.LoadRepeatQuest( data.sysQuestRepeat );
        DataHandler.LoadQuestMission( data.sysQuestMission );

		yield return null;

		DataHandler.LoadPass( data.sysPass );
		DataHandler.LoadShop( data.sysShop );

		DataHandler.LoadAdBuff( data.sysBuff );
		DataHandler.LoadPvp( data.sysPvp );
		
		yield return null;

		DataHandler.LoadSysAttend( data.sysAttend );
		DataHandler.LoadSysEvent( data.sysEvent );
		DataHandler.LoadSysEventQuest( data.sysQuestEvent );
		DataHandler.LoadSysEventTrade( data.sysEventTrade );
		DataHandler.LoadSysEventRaise( data.sysEventRaise );
		DataHandler.LoadSysEventRoulette( data.sysEventRoulette );
		DataHandler.LoadSysRewardEvent( data.sysEventReward );
		DataHandler.LoadNotice( data.sysNotice );
		DataHandler.LoadChatNotice( data.sysNoticeChat );

		yield return null;

		DataHandler.PutGoldInterval1000();

		this.txtMainMsg.text = LocalizationText.GetText( "loading_data" );
		SvConnectManager.Instance.RequestSvGet( true, 0, UrlApi.GetUrl( "game/play" ), typeof( TorbeLor.nPlayData ), curMgr.APlaySucc, curMgr.APlayFail, false, true, iServer );
	}

	private void APlayFail( SvError error ) {
		OpenPopup1Button( LocalizationText.GetText("msg_loaddatarestart"), SingleMgr.GameFinishOnly );
	}

	private void APlaySucc( object result ) {
		TorbeLor.nPlayData data = result as TorbeLor.nPlayData;
		if( data == null ) {
			APlayFail( new SvError( eErrorCode.NULL_OR_EMPTY ) );
			return;
		}
		StartCoroutine( LoadPlayData( data ) );
	}

	/// <summary>
	/// Applies the player's data in groups, one frame apart, like LoadSysData.
	/// </summary>
	private IEnumerator LoadPlayData( TorbeLor.nPlayData data ) {
		DataHandler.LoadPlayData( data.playUser );
		DataHandler.LoadPlayCostume( data.playCostumeInfo );
		DataHandler.LoadGoods( data.playCurrency );
		DataHandler.LoadPlayBox( data.playBox );
		DataHandler.SetMailCount( data.mailCount );

		yield return null;

		DataHandler.LoadPlayerIconPlay( data.playProfileIcon );
		DataHandler.LoadPlayerTitlesPlay( data.playProfileTitle );

		yield return null;

		DataHandler.LoadColorPlay( data.playColorHair, data.playColorTop, data.playColorEye );
		DataHandler.LoadCostumePlay( data.playCostumeOutfit, data.playCostumeWeapon );

		yield return null;

		DataHandler.LoadCharStatsPlay( data.playCharEnhanceGold );
		DataHandler.LoadCharLvPointsPlay( data.playCharEnhancePoint );
		DataHandler.LoadServerAwakenSlots( data.playAwaken );

		yield return null;

		DataHandler.LoadPlayerDungeonInfoGold( data.playDgGold );
		DataHandler.LoadPlayerDungeonInfoReinStone( data.playDgReinStone );
		DataHandler.LoadPlayerDungeonInfoPet( data.playDgPet );
		DataHandler.LoadPlayerDungeonInfoAwakenStone( data.playDgAwakenStone );
		DataHandler.LoadPlayerDungeonInfoAwaken( data.playDgAwaken );
		DataHandler.LoadPlayerDungeonInfoGuardian( data.playDgGuardian );
		DataHandler.LoadPlayerDungeonInfoRelic( data.playDgRelic );
		DataHandler.LoadPlayGuardian( data.playGuardian );
		DataHandler.LoadPlayRelic( data.playRelic );

		yield return null;

		DataHandler.LoadGearEquipsPlay( data.playGearWeapon, data.playGearCape, data.playGearHat, data.playGearShoes, data.playGearEarring, data.playGearNecklace, data.playGearRing );
		DataHandler.LoadCurGearHave();
		DataHandler.LoadGearTreasuresPlay( data.playGearTreasure );
		DataHandler.LoadPetsPlay( data.playPet );

		DataHandler.LoadPlayerTotalRecordPlay( data.playRecordTotal );
		DataHandler.LoadPlayerDailyRecordPlay( data.playRecordDaily );

		yield return null;

		DataHandler.LoadSkillsPlay( data.playCharSkillPassive, data.playCharSkillActive );
		DataHandler.LoadPassPlay( data.playPass );
		DataHandler.LoadShopPlay( data.playShop );

		DataHandler.LoadAdBuffData( data.playBuff );

		DataHandler.LoadPvpPlay( data.playPvp, data.rankPvp );

		yield return null;

		DataHandler.LoadPlayAttend( data.playAttend );

		DataHandler.LoadPlayEventTrade( data.playEventTrade );
		DataHandler.LoadPlayEventRaise( data.playEventRaise );
		DataHandler.LoadPlayEventRoulette( data.playEventRoulette );
		DataHandler.LoadPlayEventQuestPlay( data.playQuestEvent );
		DataHandler.LoadPlayEventQuestAttendPlay( data.playQuestEventAttend );
		DataHandler.LoadRewardEvnetPlay( data.playEventReward);

		// Dungeon presets come from local data, not from the server response.
		DataHandler.LoadDungeonPreset( TorbeLor.cDungeonPreset.LocalData() );

		DataHandler.LoadDailyQuestPlay( data.playQuestDaily );
		DataHandler.LoadRepeatQuestPlay( data.playQuestRepeat );

		yield return null;

		// Offline time is the whole seconds between the network clock and the saved last time. A
		// last time 90 seconds before now gives 90.
		SingleMgr.I_OfflineTime = (int)(TimeUtils.Now()-DataHandler.PlayData.lastTime).TotalSeconds;

		// Stats are computed only after every player table has been loaded, because they read from
		// the loaded data.
		SingleMgr.CheckSaveData( true );
		BuffMgr.Instance.SetGuardianAwakenStat();
		BuffMgr.Instance.CalcAllStat();

		StartCoroutine( LoadingScene( "GameScene" ) );
	}

	
	/// <summary>
	/// Waits two frames, then checks AddressableMgr.I_LoadingCnt every half second until it reaches
	/// zero. Only then does it start the async scene load, with activation held back.
	/// </summary>
	IEnumerator LoadingScene( string sceneName ) {
		Debug.Log("LoadingScene " + AddressableMgr.I_LoadingCnt);
		txtMainMsg.text = LocalizationText.GetText( "loading_scene" );
		yield return null;
		yield return null;

		while( AddressableMgr.I_LoadingCnt > 0 ) yield return YieldInstructionCache.WaitForSeconds( 0.5f );
		yield return null;

		AsyncOperation scene = SceneManager.LoadSceneAsync( sceneName );

		// With activation held back, Unity leaves isDone false, so the loop below ends only when
		// the coroutine activates the scene itself.
		scene.allowSceneActivation = false;
		float timer = 1;
		float fvalue = 0; 
		while( !scene.isDone ) {
			yield return null;
			// Below 0.8 the bar follows real progress. From then on timer starts at 1, so Lerp
			// clamps and the bar shows 100%. fvalue then rises by 0.01 per frame from the last
			// recorded progress: from 0.75 activation comes after about 25 frames, and from 0
			// after 100.
			if( scene.progress < 0.8f ) { 
				UpdateLoadingBar( scene.progress );
				fvalue = scene.progress; 
			} else {
				timer += Time.smoothDeltaTime;
				fvalue += 0.01f;
				UpdateLoadingBar( Mathf.Lerp( 0.8f, 1.0f, timer ) );
				if ( fvalue >= 1f ) {
					scene.allowSceneActivation = true;
					yield break;
				}
			}
		}
	}

	/// <summary>
	/// Takes a fraction from 0 to 1. The label shows it times 100 with no decimals, so 0.456 is
	/// shown from 45.6.
	/// </summary>
	void UpdateLoadingBar( float percent ) {
		loadingPercent.text = FormatString.StringFormat( "{0:F0}%", percent*100 );
		loadingBar.value = percent;
    }

	#endregion
	
	#region popup
	
	public static void SOpenPopupCheckNet( string strmsg, System.Action actionyes = null, string strtitle = null, string stryes = null, bool bclose = true, float ftime = 0f, int igroup = -1 ) {
		if( curMgr != null ) curMgr.OepnPopupNet( strmsg, actionyes, strtitle, stryes, bclose, ftime, igroup );
	}

	/// <summary>
	/// Only one network popup exists. A request made while it is open is dropped, so repeated
	/// network errors do not stack.
	/// </summary>
	private void OepnPopupNet( string strmsg, System.Action actionyes = null, string strtitle = null, string stryes = null, bool bclose = true, float ftime = 0f, int igroup = -1 ) {
		if( this.checkNet == null ) return;
		if(this.checkNet.IsOpen()) return;

		this.checkNet.Open( strmsg, actionyes, strtitle, stryes, bclose, ftime, igroup );
    }

	public static void SOpenPopup1Button( string strmsg, System.Action actionyes = null, string strtitle = null, string stryes = null, bool bclose = true, float ftime = 0 ) {
		if( curMgr != null ) curMgr.OpenPopup1Button( strmsg, actionyes, strtitle, stryes, bclose, ftime );
	}

	/// <summary>
	/// Uses the first closed popup in the pool. If every popup is open, the message is dropped.
	/// </summary>
	private void OpenPopup1Button( string strmsg, System.Action actionyes = null, string strtitle = null, string stryes = null, bool bclose = true, float ftime = 0 ) {
		if( this.pp1Buttons == null ) return;
		for( int a=0; a<this.pp1Buttons.Length; a++ ) {
			if( this.pp1Buttons[a].IsOpen() ) continue;
			this.pp1Buttons[a].Open( strmsg, actionyes, strtitle, stryes, bclose, ftime );
			return;
		}
	}

	public static void SOpenPopup2Button( string strmsg, System.Action actionyes = null, System.Action actionno = null, string strtitle = null, string stryes = null, string strno = null ) {
		if( curMgr != null ) curMgr.OpenPopup2Button( strmsg, actionyes, actionno, strtitle, stryes, strno );
	}

	/// <summary>
	/// A single two-button popup is opened directly, whether or not it is already showing.
	/// </summary>
	private void OpenPopup2Button( string strmsg, System.Action actionyes = null, System.Action actionno = null, string strtitle = null, string stryes = null, string strno = null ) {
		if( this.pp2Button == null ) return;
		this.pp2Button.Open( strmsg, actionyes, actionno, strtitle, stryes, strno );
    }
	
	public static void SOpenToast( string strmsg, float ftime = 2f ) {
		if( curMgr != null ) curMgr.OpenToast( strmsg, ftime );
	}

	/// <summary>
	/// The toast closes after ftime seconds, 2 by default.
	/// </summary>
	private void OpenToast( string strmsg, float ftime = 2f ) {
		if( this.toastTop == null ) return;
		this.toastTop.Open( strmsg, ftime );
	}

	#endregion

}
