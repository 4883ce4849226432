/*
 * Base for an options page, exposing the GameObjects that page lends to the shared options grid.
 */
using UnityEngine;

public class MainMenuOptionsMenuEntryView : MonoBehaviour
{
    [SerializeField]
    protected GameObject[] m_entries;
    public GameObject[] Entries
    {
        get
        {
            return m_entries;
        }
    }
}
