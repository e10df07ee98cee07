using UnityEngine;

/// <summary>
/// The level's treasure root: each child is one treasure. The hero must collect 15 of them.
/// </summary>
public class TreasureCreator : MonoBehaviour
{
    private void Awake()
    {
        // The hero and lava know treasure by its layer.
        int layer = LayerMask.NameToLayer("Treature");
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.layer = layer;
        }
    }
}
