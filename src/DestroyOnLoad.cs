/*
 * Destroys its own GameObject on Awake while m_active is true.
 */
using UnityEngine;

public class DestroyOnLoad : MonoBehaviour {

    public bool m_active = true;

    void Awake()
    {
        if(m_active) Destroy(gameObject);
    }
}
