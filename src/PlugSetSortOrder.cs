/*
 * Caches the SortingGroup at start so SetSortOrder can change its sorting order.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class PlugSetSortOrder : MonoBehaviour
{
    private SortingGroup m_Sort;

    private void Start()
    {
        m_Sort = GetComponent<SortingGroup>();
    }

    private void SetSortOrder(int sort)
    {
        m_Sort.sortingOrder = sort;
    }
}
