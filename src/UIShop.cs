using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shop's interface: its menus, and a price label over each card on the browser's page.
/// </summary>
public class UIShop : MonoBehaviour
{
    [SerializeField] private Menu m_menu;
    [SerializeField] private Menu m_examineMenu;
    [SerializeField] private UILabel m_valuePrefab;
    [SerializeField] private Vector3 m_valueOffset = new Vector3(0f, -0.1f, 0f);

    private static UIShop m_instance;

    private AltCardBrowser m_browser;
    private readonly List<UILabel> m_values = new List<UILabel>();

    public static UIShop Instance
    {
        get { return m_instance; }
    }

    public Menu Menu
    {
        get { return m_menu; }
    }

    /// <summary>
    /// The menu shown while a card of the shop is examined.
    /// </summary>
    public Menu ExamineMenu
    {
        get { return m_examineMenu; }
    }

    private void Awake()
    {
        m_instance = this;
    }

    private void OnDestroy()
    {
        if (m_instance == this)
            m_instance = null;
    }

    public void InitValues(AltCardBrowser a_browser)
    {
        m_browser = a_browser;
        RefreshValues();
    }

    /// <summary>
    /// Puts the encounter's shop's price over every purchasable card on the browser's page.
    /// </summary>
    public void RefreshValues()
    {
        CleanupValues();

        List<Card> cards = m_browser.Container.Cards;
        AltCardBrowserLayout layout = m_browser.Layout;
        for (int i = 0; i < cards.Count; ++i)
        {
            IPurchasable purchasable = cards[i] as IPurchasable;
            if (purchasable == null || layout.GetCardLocation(cards[i], cards) != CardContainer.Location.Page)
                continue;

            UILabel value = Instantiate(m_valuePrefab, transform);
            value.text = Encounter.Instance.Shop.GetPrice(purchasable).ToString();
            value.transform.position = cards[i].transform.position + m_valueOffset;
            m_values.Add(value);
        }
    }

    public void CleanupValues()
    {
        foreach (UILabel value in m_values)
        {
            if (value != null)
                Destroy(value.gameObject);
        }
        m_values.Clear();
    }

    public void Cleanup()
    {
        CleanupValues();
        m_browser = null;
    }
}
