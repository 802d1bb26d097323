/*
 * Singleton that only holds fields: int id lists grouped by pack type, a JSON object named
 * Firstlist, and a level that starts at 1.
 */
using UnityEngine;
using System.Collections.Generic;
using IxmetorServer.Message;
using Core;
using LantaVio;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LantaVio.Core;
using LantaVio.Table;

public class RoleDataMng : SingletonObject<RoleDataMng>
{
    /// <summary>
    /// Clothing slots use 101–105 and ornaments use 201–211. All_Ornament_End implicitly takes 212,
    /// one past the last ornament.
    /// </summary>
    public enum PacksType
    {
        All = -1,
        Hair = 101,
        UpBody = 102,
        DownBody = 103,
        Glove_Ornament = 104,
        Shoe = 105,

        All_Ornament = 200,

        Head_Ornament = 201,
        Glass_Ornament = 202,
        Face_Ornament = 203,
        Neck_Ornament = 204,
        Shouder_Ornament = 205,
        Arm_Ornament = 206,
        Hand_Ornament = 207,
        Waist_Ornament = 208,
        Equipment_Ornament = 209,
        Sock_Ornament = 210,
        Leg_Oronament = 211,

        //禁止使用装扮类型
        All_Ornament_End,
    }

    public Dictionary<PacksType, List<int>> gRolePacksDic = new Dictionary<PacksType, List<int>>();
    public JObject Firstlist = new JObject();
    public int RoleLevel = 1;
}
