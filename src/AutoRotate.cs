using UnityEngine;

/// <summary>
/// 自动旋转脚本 用于等级ui调整
/// </summary>
[ExecuteInEditMode]
public class AutoRotate : MonoBehaviour
{
    /// <summary>
    /// Degrees per second on each axis.
    /// </summary>
    public Vector3 speed;

    // Update is called once per frame
    void Update()
    {
        //方向乘时间乘速度
        transform.Rotate(speed * Time.deltaTime);
    }
}
