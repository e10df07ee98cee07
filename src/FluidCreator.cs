/*
 * Fills an area with fluid when the scene starts. It loads one prefab for the chosen state from
 * Resources and places m_SpawnNum copies of it as children of this object, each at a random
 * offset. Gas uses a box of m_SpawnWidth by m_SpawnHeigh, and any other state uses a circle of
 * radius m_SpawnRange. Only gas units are removed after m_FluidLifeTime. In the editor, the gizmo
 * draws the same area, and the context menu clears the children and spawns again.
 */
using UnityEngine;

public class FluidCreator : MonoBehaviour
{
    public enum EGasType
    {
        Green,
        Blue
    }

    public EGasType m_GasType;
    public float m_FluidLifeTime = 3f;

    public FluidUnit.State m_FluidState = FluidUnit.State.Water;

    [Range(0, 2f)]
    public float m_SpawnRange = 0.5f;
    public int m_SpawnNum = 50;

    [Header("Gas")]
    public float m_SpawnWidth = 1f;
    public float m_SpawnHeigh = 1f;

    public Color m_GizmosColor = Color.green;


    private void Start()
    {
        Spawn();
    }

    /// <summary>
    /// Drops m_SpawnNum units of m_FluidState as children: anywhere in the circle of m_SpawnRange,
    /// or in the m_SpawnWidth by m_SpawnHeigh box for gas, which fades after m_FluidLifeTime.
    /// </summary>
    private void Spawn()
    {
        // One prefab per state, e.g. ObjectItem/Water.
        FluidUnit prefab = Resources.Load<FluidUnit>("ObjectItem/" + m_FluidState);
        // If the prefab is missing, nothing is spawned and no error is raised.
        if (prefab == null)
            return;

        for (int i = 0; i < m_SpawnNum; i++)
        {
            Vector3 offset;
            if (m_FluidState == FluidUnit.State.Gas)
            {
                offset = new Vector3(Random.Range(-0.5f, 0.5f) * m_SpawnWidth, Random.Range(-0.5f, 0.5f) * m_SpawnHeigh, 0f);
            }
            else
            {
                // The Vector2 becomes a Vector3 with z 0, so with a range of 0.5 units land up to
                // 0.5 away in the XY plane.
                offset = Random.insideUnitCircle * m_SpawnRange;
            }

            FluidUnit unit = Instantiate(prefab, transform);
            // The position is set in world space after parenting, so the parent's scale doesn't
            // change the spread.
            unit.transform.position = transform.position + offset;
            if (m_FluidState == FluidUnit.State.Gas)
            {
                // Water and lava units stay until something else removes them.
                Destroy(unit.gameObject, m_FluidLifeTime);
            }
        }
    }

    private void Stop()
    {
        this.enabled = false;
    }

    private void OnDrawGizmos()
    {
        if (m_FluidState == FluidUnit.State.Gas)
        {
            Gizmos.color = m_GizmosColor;
            Gizmos.DrawWireCube(transform.position, new Vector3(m_SpawnWidth, m_SpawnHeigh, 0));
        }
        else
        {
            float angle = 0.1f;
            Matrix4x4 oldMatrix = Gizmos.matrix;
            // Rotating 90 degrees about x maps a local point (x, 0, z) to (x, -z, 0), so the ring
            // drawn in XZ lies in the XY plane where units spawn.
            Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation * Quaternion.AngleAxis(90f, Vector3.right), Vector3.one);
            Color oldColor = Gizmos.color;
            Gizmos.color = m_GizmosColor;
            Vector3 vector = Vector3.zero;
            Vector3 start = Vector3.zero;
            // A 0.1 radian step gives about 63 points around the ring, and each is joined to the
            // previous one.
            for (var i = 0f; i < Mathf.PI * 2f; i += angle)
            {
                var x = m_SpawnRange * Mathf.Cos(i);
                var y = m_SpawnRange * Mathf.Sin(i);
                Vector3 newVector = new Vector3(x, 0f, y);
                if (i == 0f)
                {
                    start = newVector;
                }
                else
                {
                    Gizmos.DrawLine(vector, newVector);
                }
                vector = newVector;
            }
            // This joins the last point back to the first to close the ring.
            Gizmos.DrawLine(start, vector);    
            Gizmos.color = oldColor;
            Gizmos.matrix = oldMatrix;
        }
    }

    [ContextMenu("Spawn")]
    private void PreSpawn()
    {
        // Clearing first stops repeated menu use from stacking up old units.
        ClearChild();
        Spawn();
    }

    [ContextMenu("Clear")]
    private void ClearChild()
    {
        // The context menu runs in the editor, where only DestroyImmediate is allowed.
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            // Destroy is deferred, which suits play mode. Walking the indices backward keeps them
            // valid as children are removed immediately.
            if (Application.isPlaying)
                Destroy(transform.GetChild(i).gameObject);
            else
                DestroyImmediate(transform.GetChild(i).gameObject);
        }
    }
}
