/*
 * Shows one stadium panel bound to a StadiumModel and a StadiumPickerView, formatting the model's
 * values for labels and setting its lock, owned and equipped icons. Equipped is read from the
 * active team's current stadium ID. Unlocked depends on the owned state of the sibling panel whose
 * reference matches the model's structreq.
 */
using UnityEngine;

public class StadiumView : MonoBehaviour
{
    [SerializeField] GameObject m_lockIcon;
    [SerializeField] GameObject m_ownedIcon;
    [SerializeField] GameObject m_equippedIcon;
    [SerializeField] UILabel m_debugDescription;
    
    StadiumModel m_model;
    StadiumPickerView m_controller;
    UISprite m_sprite;

    /// <summary>
    /// Must be called before any other member, since each of them reads m_model; the sprite is
    /// named after the stadium reference.
    /// </summary>
    public void Bind(StadiumModel model, StadiumPickerView controller)
    {
        m_model = model;
        m_ownedIcon.SetActive(m_model.Purchased);
        m_debugDescription.text = m_model.Name;
        m_controller = controller;
        m_sprite = GetComponent<UISprite>();
        m_sprite.spriteName = m_model.Reference;
    }

    public string Name
    {
        get { return m_model.Name; }
    }

    public string StructReq
    {
        get { return m_model.StructReq; }
    }

    public string CoinCost
    {
        // The n0 format adds group separators and no decimals; e.g. 12500 shows as "12,500" in an
        // English culture.
        get { return string.Format("{0:n0}", m_model.CoinCost); }
    }

    public string DiamondCost
    {
        get { return string.Format("{0:n0}", m_model.DiamondCost); }
    }

    public string Capacity
    {
        get { return string.Format("{0:n0}", m_model.Capacity); }
    }

    public string RewardModifier
    {
        get { return string.Format("x {0}", m_model.RewardModifier); }
    }

    public string Phase
    {
        // Two digits; e.g. phase 3 shows as "03".
        get { return m_model.Phase.ToString("00"); }
    }

    public int Index { get; set; }

    public bool Purchased
    {
        get { return m_model.Purchased; }
    }

    public bool Unlocked
    {
        get
        {
            // A requirement of none, in any letter case, unlocks the stadium outright.
            return StructReq.ToLower() == "none" || IsUnlocked();
        }
    }

    public bool Equipped
    {
        get
        {
            return TeamManager.ActiveTeam.CurrentStadiumID == m_model.Reference;
        }
    }

    public StadiumModel Model
    {
        get { return m_model; }
    }

    public void SetPurchased()
    {
        m_model.Purchased = true;

        // An equipped stadium keeps its equipped icon instead of the owned one.
        if ( !Equipped ) {
            m_ownedIcon.SetActive(true);
        }
    }

    public void CheckUnlock()
    {
        m_lockIcon.SetActive(true);

        if (Unlocked)
        {
            m_lockIcon.SetActive(false);
        }
    }

    public void CheckEquipped()
    {
        m_equippedIcon.SetActive(false);
        m_ownedIcon.SetActive(Purchased);
        if ( Equipped ) {
            m_ownedIcon.SetActive(false);
            m_equippedIcon.SetActive(true);
        }
    }

    bool IsUnlocked()
    {
        // The first sibling whose reference matches the requirement, ignoring case, decides the
        // result by its owned state; with no match, the stadium stays locked.
        for (int i = 0; i < m_controller.StadiumViews.Count; i++)
        {
            if (m_controller.StadiumViews[i].Model.Reference.ToLower() == StructReq.ToLower())
            {
                return m_controller.StadiumViews[i].Purchased;
            }
        }

        return false;
    }
}
