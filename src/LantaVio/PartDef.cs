namespace LantaVio
{
    /// <summary>
    /// Avatar part numbers (Res.partType, Clash columns c0..c39). Values index
    /// AvatarUtils.PartMeshName, so the order must match it.
    /// </summary>
    public enum PartDef
    {
        Head, Shoulder, Chest, BigArm, ForeArm, Hand, Belly,
        Crotch, Leg, Knee, Calf, Foot, Sole, Eyes, Hair,
        Cloth, UpperCloth, UnderCloth, Gloves, Shoes, HairY, Headdress, Glasses, Face, Necklace, Cape, Armband, Bangle, Belt, Props, Garters, Socks,
        LCloth, LUpperCloth, LShoes, LHand, LUnderCloth, AllCloth, InCloth, OutCloth,
    }

    /// <summary>
    /// Res.partType numbers of the dress-up editor's item kinds. BODY is the top
    /// ("#define BODY_PART_INDEX 15" in MainScene.Check). The ornaments are part types 21 to 31:
    /// MainScene.Check and LoginScene.CheckRoleCreated store 21..31 as ornament slots "201".."211"
    /// (RoleDataMng.PacksType Head_Ornament..Leg_Oronament), and FACE is 23 as in PartMeshName
    /// and Face_Ornament (203). FigurePanel tests NECK and MASK apart from the FACE..EDG3 range,
    /// so they lie below it (21, 22) and the limit counts each of the 11 ornament slots once.
    /// </summary>
    public enum ROLE_ITEM_DIC
    {
        BODY = 15,
        NECK = 21,
        MASK = 22,
        FACE = 23,
        EDG3 = 31,
    }
}
