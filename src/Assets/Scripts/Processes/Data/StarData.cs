/*
 * Maps the numeric id to a fixed display name, title and type for three known entries. An unknown
 * id gives a null name and title and a type of 0, so callers must handle those values.
 */
using System;

[Serializable]
public class StarData
{
    public const int ID_NIUGENTIAN = 1;
    public const int ID_CHENYULUOYAN = 2;
    public const int ID_LI_TONY = 3;

    public const int TYPE_AEROBICS = 1;
    public const int TYPE_ACTOR = 2;
    public const int TYPE_STYLIST = 3;

    public int id;

    public int communityId;

    public string GetName()
    {
        switch (id) 
        {
            case ID_NIUGENTIAN:
                return "牛耕田";
            case ID_CHENYULUOYAN:
                return "沉鱼落雁";
            case ID_LI_TONY:
                return "李托尼";
            default:
                return null;
        }
    }

    public string GetTitle()
    {
        switch (id)
        {
            case ID_NIUGENTIAN:
                return "知名健身主播";
            case ID_CHENYULUOYAN:
                return "知名演员";
            case ID_LI_TONY:
                return "国际著名造型师";
            default:
                return null;
        }
    }

    /// <summary>
    /// The result is one of the TYPE_ constants, so compare it against them rather than against id.
    /// </summary>
    public int GetStarType()
    {
        switch (id)
        {
            case ID_NIUGENTIAN:
                return TYPE_AEROBICS;
            case ID_CHENYULUOYAN:
                return TYPE_ACTOR;
            case ID_LI_TONY:
                return TYPE_STYLIST;
            default:
                return 0;
        }
    }
}
