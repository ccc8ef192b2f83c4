using System;

/// <summary>
/// 政策数据
/// </summary>
[Serializable]
public class CommunityPolicyData{
    /// <summary>
    /// Both flags start false, so a new policy neither locks down nor tests.
    /// </summary>
    public bool lockdown;//是否封锁
    public bool acidTest;//是否核酸检测
}
