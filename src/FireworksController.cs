using System;
using UnityEngine;

/// <summary>
/// Handles Stadium firework effects
/// Will trigger effects on end of match if the local team wins
/// </summary>
public class FireworksController : MonoBehaviour
{
    [Serializable]
    class FireworksGroup
    {
        [SerializeField]
        private GameObject[] m_fireworksObjects = null;
        public GameObject[] FireworksObjects { get { return m_fireworksObjects; } }
    }

    [SerializeField]
    private FireworksGroup[] m_fireworksGroups = null;

    // -------------------------------------------------------------------
    // Monobehaviours
    // -------------------------------------------------------------------
    private void Start() 
    {
        // Subscribes only if the controller already exists at Start. Otherwise this instance never
        // sees the match end.
        if(MonoSingleton<MatchStateController>.IsInitialized)
        {
            MatchStateController.MatchEventOccured += OnMatchEventOccured;
        }
    }

    private void OnDestroy()
    {
        // Mirrors the Start check so the unsubscribe pairs with the subscribe.
        if (MonoSingleton<MatchStateController>.IsInitialized)
        {
            MatchStateController.MatchEventOccured -= OnMatchEventOccured;
        }
    }

    private void OnMatchEventOccured(MatchStateController.MatchEvent matchEvent, float minutes, params object[] args)
    {
        switch (matchEvent)
        {
            case MatchStateController.MatchEvent.MatchEnded:
                // Only a strict win by the active team sets off fireworks. A draw shows nothing.
                if (MonoSingleton<MatchStateController>.Instance.ActiveTeamScore > MonoSingleton<MatchStateController>.Instance.PassiveTeamScore)
                {
                    SetOffFireworks();
                }
                break;
        }
    }

    // -------------------------------------------------------------------
    // Private Methods
    // -------------------------------------------------------------------
    /// <summary>
    /// Get the 'FireworksGroup' for the provided upgrade level
    /// 'FireworksGroup' corresponds with an element of the FireworksGroups array
    /// New array elements imply upgrades to stadium levels are available
    /// </summary>
    /// <param name="upgradeLevel">The level of the player's stadium upgrade</param>
    /// <returns></returns>
    private FireworksGroup GetFireworksGroup(int upgradeLevel)
    {
        // A level past the last group gets the last group. With 3 groups, level 5 gives index 2.
        // A negative level gives group 0.
        int groupIndex = Mathf.Clamp(upgradeLevel, 0, m_fireworksGroups.Length - 1);
        if (groupIndex < m_fireworksGroups.Length)
        {
            return m_fireworksGroups[groupIndex];
        }
        return null;
    }

    /// <summary>
    /// Get the upgrade index and toggle on all the corresponding fireworks objects
    /// </summary>
    private void SetOffFireworks()
    {
        string stadiumScene = string.Empty;
        int upgradeLevel = 0;
        GameData.Instance.GetStadiumSceneInfo(out stadiumScene, out upgradeLevel);

        FireworksGroup fireworksGroup = GetFireworksGroup(upgradeLevel);
        if(fireworksGroup != null)
        {
            // Objects are only switched on here, never off. A null entry in the array throws.
            for (int i = 0; i < fireworksGroup.FireworksObjects.Length; i++)
            {
                fireworksGroup.FireworksObjects[i].SetActive(true);
            }
        }
    }
}
