/*
 * Social page of the options screen, where each button opens a public page and the button's index
 * in m_socialButtons picks the SocialPage value. For Facebook, Twitter and Instagram, an app link
 * replaces the web address when the matching Android app is installed. This is detected by listing
 * installed packages through the Android Java bridge.
 */
using UnityEngine;

public class MainMenuSocialView : MainMenuOptionsMenuEntryView
{
    public enum SocialPage
    {
        Facebook,
        Twitter,
        Instagram,
        Youtube,
        Everyplay
    }

    [SerializeField]
    private UIButton[] m_socialButtons;

    private void Start()
    {
        foreach (UIButton button in m_socialButtons)
        {
            EventDelegate.Add(button.onClick, HandleSocialButtonClicked);
        }
    }

    private void OnDestroy()
    {
        foreach (UIButton button in m_socialButtons)
        {
            EventDelegate.Remove(button.onClick, HandleSocialButtonClicked);
        }
    }

    private void HandleSocialButtonClicked()
    {
        // A button not in the array gives -1, which matches no case, so url stays empty and
        // nothing opens.
        SocialPage socialPage = (SocialPage)System.Array.IndexOf(m_socialButtons, UIButton.current);
        string url = string.Empty;

        switch (socialPage)
        {
            case SocialPage.Facebook:
                url = "http://www.facebook.com/100000000000000";
                if (IsPackageInstalled("com.facebook.katana"))
                {
                    url = "fb://profile/100000000000000";
                }
                break;
            case SocialPage.Twitter:
                url = "https://twitter.com/examplegame";
                if (IsPackageInstalled("com.twitter.android"))
                {
                    url = "twitter://user?screen_name=examplegame";
                }
                break;
            case SocialPage.Instagram:
                url = "https://www.instagram.com/example_game/";
                if (IsPackageInstalled("com.instagram.android"))
                {
                    url = "instagram://user?username=example_game";
                }
                break;
            case SocialPage.Youtube:
                url = "https://www.youtube.com/channel/UCexamplechannel";
                break;
            case SocialPage.Everyplay:
                url = "https://everyplay.com/example-game/home";
                break;
        }

        if (!string.IsNullOrEmpty(url))
        {
            Application.OpenURL(url);
        }
    }

    /// <summary>
    /// Asks the current activity's PackageManager for every installed package and compares each
    /// packageName with the given one, returning true at the first match. Each element is disposed
    /// after its name is read.
    /// </summary>
    private bool IsPackageInstalled(string package)
    {
        AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject pm = currentActivity.Call<AndroidJavaObject>("getPackageManager");
        AndroidJavaObject installedPackages = pm.Call<AndroidJavaObject>("getInstalledPackages", 0);
        int pkgCount = installedPackages.Call<int>("size");

        for (int i = 0; i < pkgCount; ++i)
        {
            AndroidJavaObject appInfo = installedPackages.Call<AndroidJavaObject>("get", i);
            string packageName = appInfo.Get<string>("packageName");
            appInfo.Dispose();
            if (packageName.CompareTo(package) == 0)
            {
                return true;
            }
        }
        return false;
    }


}
