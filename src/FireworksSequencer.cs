using System;
using UnityEngine;

/// <summary>
/// Performs a Timeline of firework effects
///
/// On Enable the sequence will start to play. Seqeuences are split into 'groups' of sequences
/// using SequenceGroups
/// ------------------------------------
/// Ideally fireworks should be placed in a hiearchy prefab that will ensure that the
/// required sub components are switched off on start
/// </summary>
public class FireworksSequencer : MonoBehaviour
{
    #region Internal types
    [Serializable]
    private class SequenceGroup
    {
        [SerializeField]
        private GameObject[] m_fireworks = null;
        public GameObject[] Fireworks { get { return m_fireworks; } }

        [SerializeField]
        private float m_timeUntilNextSequence = 0;
        public float TimeUntilNextSequence { get { return m_timeUntilNextSequence; } }
    }
    #endregion

    #region configurable member variables
    [SerializeField]
    private SequenceGroup[] m_sequenceGroups = null;
    #endregion

    #region member variables
    private int m_currentSequenceGroup = 0;
    private float m_sequenceGroupTimer = 0;
    #endregion

    #region properties
    private SequenceGroup CurrentGroup
    {
        get
        {
            // No bounds check: a null or empty group array throws here and in PlaySequenceGroup.
            return m_sequenceGroups[m_currentSequenceGroup];
        }
    }
    #endregion

    #region Monobehaviours
    /// <summary>
    /// Each enable plays the sequence again from its first group.
    /// </summary>
    private void OnEnable()
    {
        m_currentSequenceGroup = 0;
        m_sequenceGroupTimer = 0;
        PlaySequenceGroup();
    }

    private void Update()
    {
        // Advancing stops at the last group, whose TimeUntilNextSequence is never read. With waits
        // of 1 s and 2 s over three groups, groups start at 0 s, 1 s and 3 s.
        if (m_currentSequenceGroup < m_sequenceGroups.Length - 1)
        {
            m_sequenceGroupTimer += Time.deltaTime;
            if (m_sequenceGroupTimer >= CurrentGroup.TimeUntilNextSequence)
            {
                // Overshoot past the wait is dropped. Zero waits advance one group per frame.
                m_sequenceGroupTimer = 0;
                ++m_currentSequenceGroup;
                PlaySequenceGroup();
            }
        }
    }
    #endregion

    #region private methods
    private void PlaySequenceGroup()
    {
        SequenceGroup groupToPlay = m_sequenceGroups[m_currentSequenceGroup];
        for (int i = 0; i < groupToPlay.Fireworks.Length; ++i)
        {
            EnableFireworks(groupToPlay.Fireworks[i]);
        }
    }

    private void EnableFireworks(GameObject fireworks)
    {
        // Fireworks already on are left as they are. Nothing here turns them off.
        if (!fireworks.activeSelf)
        {
            fireworks.SetActive(true);
        }
    }
    #endregion

}
