/*
 * Keeps the first StoreHandler as Instance, fades the store panel in and out, and keeps the
 * diamond balance in PlayerPrefs under "diamond". Each read of diamond goes to PlayerPrefs and
 * gives 0 when nothing is stored. Each set saves at once and updates the label. Closing the store
 * also calls HomeHandler.Instance.OnCloseStore, so a HomeHandler must be loaded.
 */
using UnityEngine;

/// <summary>
/// The Home screen's store panel and the diamond balance.
/// </summary>
public class StoreHandler : MonoBehaviour
{
    public static StoreHandler Instance;
    public bool isOpen = false;
    public GameObject UI_Store;
    public GameObject btn_WatchAds;
    public UILabel Diamond_Label;

    /// <summary>
    /// Kept in PlayerPrefs so the balance lasts.
    /// </summary>
    public int diamond
    {
        get { return PlayerPrefs.GetInt("diamond", 0); }
        set
        {
            PlayerPrefs.SetInt("diamond", value);
            PlayerPrefs.Save();
            Diamond_Label.text = value.ToString();
        }
    }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    public void OnOpenStore_Click()
    {
        isOpen = true;
        TweenAlpha.Begin(UI_Store, 0.5f, 1.0f, 0.0f);
    }

    public void OnCloseStore_Click()
    {
        isOpen = false;
        TweenAlpha.Begin(UI_Store, 0.5f, 0.0f, 0.0f);
        HomeHandler.Instance.OnCloseStore();
    }

    public void OnShowButtonWatchAds(bool isShow)
    {
        btn_WatchAds.SetActive(isShow);
    }
}
