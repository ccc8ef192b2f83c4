/// <summary>
/// 小区配置数据——配置表用
/// </summary>
public class CommunityConfigData{
    /// <summary>
    /// 小区id（0 - 8）
    /// </summary>
    public int id;
    /// <summary>
    /// 小区门数
    /// </summary>
    public int gates;
    /// <summary>
    /// 小区中心点第几份
    /// </summary>
    public int pos;
    /// <summary>
    /// 小区第几行
    /// </summary>
    public int row;
    /// <summary>
    /// 小区第几列
    /// </summary>
    public int column;
    /// <summary>
    /// 小区在横向 比完整小区少的份数
    /// </summary>
    public int diffX;
    /// <summary>
    /// 小区在纵向 比完整小区少的份数
    /// </summary>
    public int diffY;
    /// <summary>
    /// 总人数
    /// </summary>
    public int totalNum;
    /// <summary>
    /// 普通人数
    /// </summary>
    public int normalNum;
    /// <summary>
    /// 初始感染者人数
    /// </summary>
    public int rampageNum;
    /// <summary>
    /// 机器微粒人数
    /// </summary>
    public int microNum;
    /// <summary>
    /// Empty constructor. Every field is set by assignment afterwards.
    /// </summary>
    public CommunityConfigData(){ }
}
