/*
 * Keeps the current user's id, code and name in static properties shared across the whole process.
 */
namespace CommonFunc
{
    public static class LoginUser
    {
        public static int UserId { get; set; }
        public static string UserCode { get; set; }
        public static string UserName { get; set; }
    }
}
