using Garvetra.Unity;
using Facebook.Unity;
using Online;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The dialog ask the user for login.
/// </summary>
[RequireComponent(typeof(Canvas))]
public class FacebookLoginAskDialog : DialogBase
{
    /// <summary>
    /// The player pref key for the schedule of asking the user to log in on facebook
    /// </summary>
    private const string facebookLoginAskDialogScheduleKey = "FACEBOOKLOGINASK_SHOWSCHEDULE";

    /// <summary>
    /// See if the dialog should to be shown.
    /// </summary>
    public static bool ShouldShow
    {
        get
        {
            // Holds the startup count at which to ask next. With no saved value the first ask
            // comes on the second startup.
            int shouldShowOnSessionNum = PlayerPrefs.GetInt(facebookLoginAskDialogScheduleKey, 2);
            // Stays true on every startup after the scheduled one until scheduleNextShow stores a
            // later count.
            return GameInitialize.StartupCount >= shouldShowOnSessionNum;
        }
    }

    /// <summary>
    /// If the toggle "don't ask me again" was toggled. 
    /// </summary>
    private bool dontAskAgain = false;

    /// <summary>
    /// If true close the dialog when facebook is logged in.
    /// </summary>
    public bool HideWhenFacebookIsLoggedIn = true;

    /// <summary>
    /// This is used by the Achievement controller to see if to block some dialogs from coming up.
    /// </summary>
    public static bool DialogShowAttempted = false;



    /// <summary>
    /// Schedule the ask dialog to come up for the next times.
    /// </summary>
    private void scheduleNextShow()
    {
        // Opting out only pushes the next ask 30 to 59 startups ahead, because Range excludes its
        // int maximum. Otherwise it comes back after 3 startups.
        if (this.dontAskAgain)
        {
            PlayerPrefs.SetInt(facebookLoginAskDialogScheduleKey, GameInitialize.StartupCount + UnityEngine.Random.Range(30, 60));
        }
        else
        {
            PlayerPrefs.SetInt(facebookLoginAskDialogScheduleKey, GameInitialize.StartupCount + 3);
        }
    }

    /// <summary>
    /// When the dialog is shown for the first time.
    /// </summary>
    public void Start()
    {
        // Scheduling as soon as the dialog opens means closing it any way still delays the next
        // ask.
        this.scheduleNextShow();
    }
    

    protected override void Update()
    {
        base.Update();

        if ((Input.GetKeyDown(KeyCode.Escape)))
        {
            UI_quit();
            return;
        }

        //if we are connected - hide this dialog
        if (this.HideWhenFacebookIsLoggedIn && FB.IsLoggedIn)
        {
            this.UI_quit();
            return;
        }
    }

    /// <summary>
    /// Toggle the don't ask again toggle.
    /// </summary>
    /// <param name="isOn"></param>
    public void UI_DontAskAgainToggle(bool isOn)
    {
        this.dontAskAgain = isOn;
        // Re-schedules right away, so unchecking the toggle brings the interval back to 3
        // startups.
        this.scheduleNextShow();
    }

    /// <summary>
    /// Accept the login button.
    /// </summary>
    public void UI_FacebookLogin()
    {
        // Closes instead of starting a second login if one already succeeded.
        if (FB.IsLoggedIn)
        {
            this.UI_quit();
            return;
        }

        SyncManager.Instance.FacebookLogin();
    }

   
}
