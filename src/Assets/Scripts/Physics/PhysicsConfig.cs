// 是否使用C++ 碰撞算法，如果为false，则soa,aos 接口都调用c#算法
public class PhysicsConfig
{
    /// <summary>
    /// Static mutable flags; a change applies to the whole process.
    /// </summary>
    public static bool useNativeCollision = true;
    // 碰撞算法完善阶段：算法1为参考算法
    public static bool useAlgorithm1 = true;
    // 是否使用较为高效的碰撞算法
    public static bool fastCollision = true;
}
