/*
 * Rotates a horizontal snapping carousel of promo banners. Start first removes special banners
 * whose expiry date has passed, then creates one pagination toggle per remaining page, so the dots
 * match the pages left. It then starts a coroutine that moves to the next page every few seconds,
 * wrapping to the first, unless a drag is in progress. Update logs one impression per page once it
 * has been shown for over a second. The drag callbacks pause the rotation and restart both timers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

[System.Serializable]
public class PromoBanner
{
    public GameObject bannerObject;
    public bool isSpecial;
    /// <summary>
    /// Compared by calendar date only, so a banner stays up for the whole of this day and is
    /// removed from the next day on.
    /// </summary>
    public UDateTime expiredDate;
}

public class PromoBannerManager : MonoBehaviour
{
    #region PUBLIC_VARIABLES

    public HorizontalScrollSnap hsn;
    public Transform pagination;
    public Toggle toggle;
    public int totalBanner, currentBanner;
    public bool isDraging, isLogged;
    public float impressionTimer;
    public List<PromoBanner> specialBanners;

    #endregion

    #region PRIVATE_VARIABLES

    int waitTime = 5;

    #endregion

    #region UNITY_CALLBACKS

    private void Start()
    {
        hsn = GetComponent<HorizontalScrollSnap>();
        CheckSpecialBanner();
        GenerateToggle();
        StartCoroutine(SlideShow());
    }

    #endregion

    #region PUBLIC_METHODS

    public void CheckSpecialBanner()
    {
        foreach(PromoBanner b in specialBanners)
        {
            bool found = false;
            // The inner loop stops at the first matching page, so each special banner removes at
            // most one child.
            for (int z = 0; z < hsn.ChildObjects.Length; z++)
            {
                if (System.DateTime.Now.Date > b.expiredDate.dateTime.Date && b.bannerObject == hsn.ChildObjects[z])
                {
                    hsn.RemoveChild(z, out hsn.ChildObjects[z]);
                    found = true;
                    break;
                }
            }
        }

    }

    public void GenerateToggle()
    {
        for (int i = 0; i < hsn.ChildObjects.Length; i++)
        {
            // One toggle per page, parented under pagination with local placement
            // (instantiateInWorldSpace is false).
            Instantiate(toggle, pagination, false);
        }

        // The pagination object is handed over only after its toggles exist, and the layout is
        // refreshed last.
        hsn.Pagination = pagination.gameObject;
        hsn.UpdateLayout();
    }


    #endregion

    #region PRIVATE_METHODS

    IEnumerator SlideShow()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);
            waitTime--;
            // waitTime counts whole seconds down from 5. While dragging it keeps falling below
            // zero without changing page, and OnEndDrag sets it back to 5.
            if (waitTime <= 0 && !isDraging)
            {
                // On the last page it wraps to page 0, so with 3 pages the order is 0, 1, 2, 0.
                if (hsn.CurrentPage < hsn.ChildObjects.Length - 1)
                {
                    hsn.NextScreen();
                }
                else
                {
                    hsn.GoToScreen(0);
                }
                // Rearms the impression log for the page just shown.
                ResetTimer();
                waitTime = 5;
            }

        }
    }

    void Update()
    {
        impressionTimer += Time.deltaTime;
        // isLogged limits this to one log per page view, and the page number is sent 1-based.
        if(impressionTimer > 1f && isLogged == false)
        {
            AnalyticsManager.Instance.LogPromoBannerImpression(hsn.CurrentPage + 1);
            isLogged = true;
        }
    }

    public void OnBeginDrag()
    {
        isDraging = true;
        print("drag begin");
    }

    public void OnEndDrag()
    {
        isDraging = false;
        print("drag stop");
        // Restarts the countdown so auto-advance waits a full period after a swipe.
        waitTime = 5;
        ResetTimer();
    }

    void ResetTimer()
    {
        isLogged = false;
        impressionTimer = 0f;
    }

    public void OnClick_Banner(string url)
    {
        Application.OpenURL(url);
        AnalyticsManager.Instance.LogPromoBannerClick(hsn.CurrentPage + 1);
    }

    /// <summary>
    /// Shifts the later elements left and then shrinks the array by one. For example, [a,b,c] at
    /// index 1 becomes [a,c,c] and then [a,c]. An index of Length-1 skips the loop and only trims.
    /// </summary>
    public static void RemoveAt<T>(ref T[] arr, int index)
    {
        for (int i = index; i < arr.Length - 1; i++)
        {
            arr[i] = arr[i + 1];
        }
        System.Array.Resize(ref arr, arr.Length - 1);
    }

    #endregion
}
