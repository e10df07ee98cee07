// Stand-in for the Spine runtime's Mecanim-driven skeleton component (spine-unity SkeletonAnimator).
// A plain stand-in: nothing is drawn; it only holds the Spine.Skeleton the game flips and dresses.
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Spine.Unity
{
    [RequireComponent(typeof(MeshRenderer), typeof(Animator))]
    public class SkeletonAnimator : MonoBehaviour
    {
        // One skeleton per component instance, kept outside the component's fields so a copy made
        // by Instantiate gets its own skeleton, as a freshly initialized one in Unity would.
        private static readonly ConditionalWeakTable<SkeletonAnimator, Skeleton> s_Skeletons =
            new ConditionalWeakTable<SkeletonAnimator, Skeleton>();

        public Skeleton skeleton => s_Skeletons.GetValue(this, _ => new Skeleton());

        public Skeleton Skeleton => skeleton;
    }
}
