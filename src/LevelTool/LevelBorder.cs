/*
 * Holds an empty MonoBehaviour marker component for level borders.
 */
namespace LevelTool
{
    using UnityEngine;
    public class LevelBorder : MonoBehaviour
    {

    }
}
