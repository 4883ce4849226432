/*
 * Shows the latest news entry each time the panel is enabled. A status label and spinner appear
 * while a coroutine queries the first object of the Parse "News" class and fills in the title,
 * caption and optional image. A callback then either reveals the news container or leaves a
 * failure message. Disabling the panel hides the container again, so every enable starts from the
 * loading state.
 */
using UnityEngine;
using System.Collections;
using System;
using Parse;
using System.Threading.Tasks;

public class MainMenuNewsView : MonoBehaviour
{
    [SerializeField]
    private UILabel m_title;

    [SerializeField]
    private UILabel m_imageCaption;

    [SerializeField]
    private UILabel m_newsFetchStatus;

    [SerializeField]
    private UITexture m_mainImage;

    [SerializeField]
    private GameObject m_newsContainer;

    [SerializeField]
    private GameObject m_spinner;

    private void OnEnable()
    {
        m_newsFetchStatus.text = "Retrieving news...";
        NGUITools.SetActiveSelf(m_newsFetchStatus.cachedGameObject, true);
        NGUITools.SetActiveSelf(m_spinner, true);

        StartCoroutine(FetchNews((isSuccessful) => 
        {
            NGUITools.SetActiveSelf(m_spinner, false);

            if (!isSuccessful)
            {
                m_newsFetchStatus.text = "Failed to retrieve news";
            }
            else
            {
                NGUITools.SetActiveSelf(m_newsFetchStatus.cachedGameObject, false);
                NGUITools.SetActiveSelf(m_newsContainer, true);
            }         
        }));
    }

    private void OnDisable()
    {
        if (m_newsContainer != null)
        {
            NGUITools.SetActiveSelf(m_newsContainer, false);
        }
    }

    private IEnumerator FetchNews(Action<bool> taskSuccessful = null)
    {
        if (ParseManager.IsInitialized)
        {
            Task<ParseObject> t = new ParseQuery<ParseObject>("News").FirstAsync();

            // The Parse task is polled once per frame because the coroutine cannot await it.
            while (!t.IsFaulted && !t.IsCanceled && !t.IsCompleted)
            {
                yield return null;
            }

            if (t.IsFaulted || t.IsCanceled)
            {
                print("Parse: Failed to fetch news");
            }
            else
            {
                print("Parse: Successfully fetched news");

                // Missing fields fall back to an empty string.
                m_title.text = ParseManager.GetParseObjectData<string>(t.Result, "title", string.Empty);
                m_imageCaption.text = ParseManager.GetParseObjectData<string>(t.Result, "mainImageCaption", string.Empty);

                if (t.Result.ContainsKey("mainImage"))
                {
                    WWW getImageRequest = new WWW(t.Result.Get<ParseFile>("mainImage").Url.AbsoluteUri);
                    // The image download finishes before the callback runs, but its outcome does
                    // not change the reported success, which reflects only the query.
                    yield return getImageRequest;

                    m_mainImage.mainTexture = getImageRequest.texture;
                }
            }

            if (taskSuccessful != null)
            {
                taskSuccessful(!t.IsFaulted && !t.IsCanceled);
            }
        }
        else if (taskSuccessful != null)
        {
            taskSuccessful(false);
        }
    }
}
