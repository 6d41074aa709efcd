namespace PELDEREL.Models
{
    /// <summary>
    /// 登录用户模型：Common.currUser 持有的当前用户
    /// </summary>
    public class common_auth_userModel
    {
    }
}
