/*
 * Sets this renderer's materials' render queues by index on Awake, 3000 by default; extra
 * materials or values are ignored.
 */
using UnityEngine;

[AddComponentMenu("Rendering/SetRenderQueue")]
public class SetRenderQueue : MonoBehaviour {
    [SerializeField]
    protected int[] m_queues = new int[]{3000};
    protected void Awake () {
        Material[] mats = renderer.materials;
        for (int i = 0; i < mats.Length && i < m_queues.Length; i++) {
            mats[i].renderQueue = m_queues[i];
        }
    }
}
