/// <summary>
/// Holds one stage's id, tip text, target number and speed, plus a static shared Instance.
/// </summary>
public class StageData : CommonGameData
{
    public static StageData Instance;

    public int id;

    public string tips;

    public int targetNum;

    public int speed;
}
