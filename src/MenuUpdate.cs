/*
 * Checks at most once every 24 hours whether a newer app version is published, and either offers a
 * download or continues to login. Attaching the view shows the splash and starts CheckNewVersion.
 * That routine compares the current time with the last request time stored in player prefs,
 * records a new time and fetches a JSON version file. A request error, empty body, unparsable JSON
 * or a version that is not newer leads to ResumePlay, which opens the login menu. Otherwise a
 * dialog offers to resume or to download.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class MenuUpdate : MultiviewNode
{
	/// <summary>
	/// Format arguments are the HTTP scheme, the update domain and the bundle identifier.
	/// </summary>
	private const string BASE_URL = "{0}{1}/version/{2}.json";
	private const string LAST_REQUEST_TIME_KEY = "UPDATE_LAST_REQUEST_TIME_KEY";
	private static readonly TimeSpan DELAY_SPAN = TimeSpan.FromHours(24.0);

	public MenuUpdate()
	{
	}

	public static void Instantiate()
	{
		MenuUtils.DetachAllAndAttachNew<MenuUpdate>(MultiviewSlot.TOP_LEFT);
	}

	public DateTime LastRequestTime
	{
		get
		{
			try
			{
				string key = LAST_REQUEST_TIME_KEY;
				DateTime minValue = DateTime.MinValue;
				// Stored and parsed with the invariant culture so the value round-trips. A missing
				// key yields MinValue, so the first run always checks, and unparsable text also
				// falls back to MinValue.
				return DateTime.Parse(PlayerPrefsController.GetString(key, minValue.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
			}
			catch
			{
				return default(DateTime);
			}
		}
		set
		{
			PlayerPrefsController.SetString(LAST_REQUEST_TIME_KEY, value.ToString(CultureInfo.InvariantCulture));
		}
	}

	protected override void DoAwake()
	{
		base.DoAwake();
		this.Create(UICamera.viewPort);
	}

	public override void OnAttachView(MultiviewSlot _Slot, UINode _Node)
	{
		base.OnAttachView(_Slot, _Node);
		UISplash.Instantiate();
		base.StartCoroutine(CheckNewVersion());
	}

	public override void OnDetachView()
	{
		base.OnDetachView();
		// Detaching destroys the GameObject, so each Instantiate works with a fresh view.
		UnityEngine.Object.Destroy(base.gameObject);
	}

    private IEnumerator CheckNewVersion()
    {
        // Waits one frame before doing any work.
        yield return null;
        // For example, a last request at 10:00 UTC and now 09:00 UTC the next day is 23 hours,
        // which is under 24, so the check is skipped.
        if (DateTime.UtcNow < this.LastRequestTime + DELAY_SPAN)
        {
            this.ResumePlay();
            yield break;
        }
        // The time is saved before the request, so a failed request still postpones the next check
        // by 24 hours.
        this.LastRequestTime = DateTime.UtcNow;
        HttpManager.GET("Version info", string.Format(BASE_URL, AppConfig.DEFAULT_HTTP_SCHEME, AppConfig.UPDATE_DOMAIN_NAME, HWUtils.getBundleIdentifier()), delegate (HttpManager.Request _Request)
        {
            if (!string.IsNullOrEmpty(_Request.Error) || string.IsNullOrEmpty(_Request.Text))
            {
                this.ResumePlay();
            }
            else
            {
                Dictionary<string, object> dictionary = null;
                try
                {
                    dictionary = (MiniJSON.Deserialize(_Request.Text) as Dictionary<string, object>);
                }
                catch (Exception ex)
                {
                    Print.LogError("Error while deserialize version info: " + ex.Message);
                }
                if (dictionary == null)
                {
                    this.ResumePlay();
                }
                else
                {
                    VersionInfo @object;
                    @object = new VersionInfo(dictionary);
                    Version version;
                    // If the running app version fails to parse, version stays null and play
                    // resumes.
                    Version.TryParse(Application.version, out version);
                    if (@object.Version == null || version == null || !@object.Version.NewerThan(version))
                    {
                        this.ResumePlay();
                    }
                    else
                    {
                        this.DownloadNewVersion(@object);
                    }
                }
            }
        }, false, false);
    }

	private void DownloadNewVersion(VersionInfo _Version)
	{
		UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("LOGIN_NEW_VERSION_TITLE"), Language.Format("LOGIN_NEW_VERSION_TEXT", AppConfig.LOCALIZED_TITLE_NAME), new UIContentButton[]
		{
			new UIContentButton
			{
				Text = Language.Get("GAME_RESUME_UPPER"),
				Delegate = new Action(this.ResumePlay)
			},
			new UIContentButton
			{
				Text = Language.Get("NEWS_FEED_BTN_DOWNLOAD").ToUpperInvariant(),
				Type = UIContentButton.ButtonType.Positive,
				Delegate = delegate
				{
					// The download button keeps the dialog open, because DontCloseOnPress is set.
					Application.OpenURL(_Version.Link);
				},
				DontCloseOnPress = true
			}
		}, false, UIPriority.Splash, UIDialog.BehaviourType.HideIfHidden, false);
	}

	private void ResumePlay()
	{
		MenuLogin.Instantiate(true, false, null);
	}

	private class VersionInfo
	{
		public VersionInfo(Dictionary<string, object> _Json)
		{
			Version version;
			// A file without a "version" entry falls back to the running app version, and an
			// unparsable one leaves Version null, which resumes play.
			Version.TryParse(_Json.GetJson<string>("version", Application.version), out version);
			this.Version = version;
			this.Link = _Json.GetJson<string>("link", null);
		}

		public Version Version { get; private set; }

		public string Link { get; private set; }
	}
}
