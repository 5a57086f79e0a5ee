/*
 * Shows a panel of Steam Workshop mods: one featured mod picked at weighted random from a tagged
 * query, and a row of further mods from a second query that skips the featured one. RefreshPanel
 * subscribes once to the platform's query events, sets every item to Loading and sends the
 * featured query. The callback for that handle then sends the second query, so the two run in
 * sequence and results are routed by the stored handles. Selecting a mod item, or either visit
 * button, opens a URL in the Steam overlay through the select action wired in Awake.
 */
using Fentera.Platform;
using Steamworks;
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIModFeaturePanel : MonoBehaviour
{
    [Header("Common Items")]
    [Header("Non-Steam Mode")]
    [SerializeField]
    private GameObject m_nonSteamContainer;

    [Header("Steam Mode")]
    [SerializeField]
    private GameObject m_steamContainer;

    [SerializeField]
    private UIModFeaturePanelItem m_featuredItem;

    [SerializeField]
    private UIModFeaturePanelItem[] m_panelItems;

    [Header("Selectables")]
    [SerializeField]
    private UISelectable m_visitWorkshopItem;

    [SerializeField]
    private UISelectable m_visitNexusItem;

    [Header("URLS")]
    [SerializeField]
    private string m_workshopURL;

    [SerializeField]
    private string m_nexusURL;

    /// <summary>
    /// Handle of the featured query; it routes callback results and is reused to read display data
    /// in UpdateFeaturedItem.
    /// </summary>
    private UGCQueryHandle_t m_featuredItemHandle;

    private UGCQueryHandle_t m_topItemHandle;

    /// <summary>
    /// Guards the event subscription so repeated refreshes don't add the handlers again and process
    /// each result more than once.
    /// </summary>
    private bool m_subscribed;

    [SerializeField]
    private string m_steamFeaturedTag = "featured";

    public UISelectableGroup SelectableGroup
    {
        get
        {
            return base.GetComponent<UISelectableGroup>();
        }
    }

    /// <summary>
    /// Yields the featured item first, then the panel items in array order, so lookups cover every
    /// mod slot.
    /// </summary>
    private IEnumerable<UIModFeaturePanelItem> FeatureItems
    {
        get
        {
            yield return m_featuredItem;
            UIModFeaturePanelItem[] panelItems = m_panelItems;
            foreach (UIModFeaturePanelItem item in panelItems)
            {
                yield return item;
            }
        }
    }

    private void Awake()
    {
        SelectableGroup.SelectAction = OnItemSelect;
    }

    /// <summary>
    /// Mod items are checked before the two visit buttons, so a selectable that belongs to an item
    /// opens that mod's URL.
    /// </summary>
    private void OnItemSelect(UISelectable a_selectable)
    {
        UIModFeaturePanelItem itemForSelectable = GetItemForSelectable(a_selectable);
        if (itemForSelectable != null)
        {
            Visit(itemForSelectable.Data.URL);
        }
        else if (a_selectable == m_visitWorkshopItem)
        {
            Visit(m_workshopURL);
        }
        else if (a_selectable == m_visitNexusItem)
        {
            Visit(m_nexusURL);
        }
    }

    private void Visit(string a_url)
    {
        Debug.Log("Visiting URL " + a_url);
        SteamManager.m_instance.ShowURLInOverlay(a_url);
    }

    private UIModFeaturePanelItem GetItemForSelectable(UISelectable a_selectable)
    {
        foreach (UIModFeaturePanelItem featureItem in FeatureItems)
        {
            if (featureItem.Selectable == a_selectable)
            {
                return featureItem;
            }
        }
        return null;
    }

    public void Init()
    {
    }

    private void RefreshPanel()
    {
        if (!m_subscribed)
        {
            SteamPlatform.Instance.OnWorkshopQuery += HandleOnWorkshopQuery;
            SteamPlatform.Instance.OnWorkshopQueryFailed += HandleOnWorkshopQueryFailed;
            m_subscribed = true;
        }
        m_featuredItem.SetState(UIModFeaturePanelItem.State.Loading);
        for (int i = 0; i < m_panelItems.Length; i++)
        {
            m_panelItems[i].SetState(UIModFeaturePanelItem.State.Loading);
        }
        // Only the featured query starts here; the second query is sent from its callback.
        m_featuredItemHandle = SteamPlatform.Instance.RequestTaggedMods(m_steamFeaturedTag, 30u);
    }

    private void HandleOnWorkshopQuery(uint a_numResults, UGCQueryHandle_t a_handle)
    {
        if (a_handle == m_featuredItemHandle)
        {
            UpdateFeaturedItem(a_numResults);
            // Sent only after the featured item has loaded, so UpdateTopItems can read its id and
            // leave it out of the row.
            m_topItemHandle = SteamPlatform.Instance.RequestTaggedMods(string.Empty, 30u);
        }
        else if (a_handle == m_topItemHandle)
        {
            UpdateTopItems(a_numResults);
        }
    }

    /// <summary>
    /// Failure only logs, so the items keep whatever state they had, such as Loading.
    /// </summary>
    private void HandleOnWorkshopQueryFailed(UGCQueryHandle_t a_handle)
    {
        Debug.Log("HandleOnWorkshopQuery Failed: " + a_handle);
    }

    private void UpdateFeaturedItem(uint a_numResults)
    {
        // No featured results hides the featured slot and skips the random pick.
        if (a_numResults == 0)
        {
            m_featuredItem.SetState(UIModFeaturePanelItem.State.Hidden);
            return;
        }
        uint index = ChooseRandomIndex(a_numResults);
        UIModFeaturePanelItem.FeatureItemData featuredData = SteamPlatform.Instance.GetModDisplayData(m_featuredItemHandle, index);
        m_featuredItem.Load(featuredData);
    }

    private void UpdateTopItems(uint a_numResults)
    {
        Debug.Log("Top Items: " + a_numResults);
        int resultIndex = 0;
        // With no featured mod shown there is nothing to skip.
        ulong featuredId = m_featuredItem.Data != null ? m_featuredItem.Data.Id : 0;
        // Slot i is filled only when i is below the result count; resultIndex runs separately and
        // steps past the featured id. With results A, F, B and featured F, slot 0 loads A and slot
        // 1 skips F and loads B.
        for (int i = 0; i < m_panelItems.Length; i++)
        {
            UIModFeaturePanelItem panelItem = m_panelItems[i];
            if (i < a_numResults)
            {
                UIModFeaturePanelItem.FeatureItemData modDisplayData = SteamPlatform.Instance.GetModDisplayData(m_topItemHandle, (uint)resultIndex);
                while (modDisplayData.Id == featuredId && resultIndex < a_numResults)
                {
                    resultIndex++;
                    modDisplayData = SteamPlatform.Instance.GetModDisplayData(m_topItemHandle, (uint)resultIndex);
                }
                // If the scan ended still on the featured id, the slot is hidden rather than
                // showing a duplicate.
                if (modDisplayData.Id != featuredId)
                {
                    panelItem.Load(modDisplayData);
                }
                else
                {
                    panelItem.SetState(UIModFeaturePanelItem.State.Hidden);
                }
                resultIndex++;
            }
            else
            {
                panelItem.SetState(UIModFeaturePanelItem.State.Hidden);
            }
        }
    }

    /// <summary>
    /// Picks an index with weight falling linearly, index i weighing n minus i. For n = 3 the
    /// weights are 3/6, 2/6 and 1/6; a roll of 0.6 passes 0.5 and stops at 0.833, giving index 1.
    /// </summary>
    private uint ChooseRandomIndex(uint a_numValues)
    {
        float roll = UnityEngine.Random.Range(0f, 1f);
        // Sum 1 + 2 + … + n, so the weights add up to 1.
        uint totalWeight = a_numValues * (a_numValues + 1) / 2;
        float runningSum = 0f;
        for (int i = 0; i < a_numValues; i++)
        {
            float weight = (float)((ulong)(a_numValues - i)) / (float)totalWeight;
            runningSum += weight;
            if (runningSum > roll)
            {
                return (uint)i;
            }
        }
        // Reached only if float rounding keeps the running sum from exceeding the roll; the last
        // index is returned.
        return a_numValues - 1;
    }
}
