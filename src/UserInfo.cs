/*
 * Holds a user's identity and work assignment as plain string properties. Each property is a
 * getter and setter over its own backing field with no checks, so every value is null until
 * assigned. Nothing in the class links an id to its matching name.
 */
namespace CommonFunc
{
    public class UserInfo
    {
        /// <summary>
        /// The id is a string here, while LoginUser.UserId is an int, so moving a value between
        /// them needs a conversion.
        /// </summary>
        private string _userId;
        /// <summary>
        /// 用户id
        /// </summary>
        public string UserId
        {
            get { return _userId; }
            set { _userId = value; }
        }
        private string _userNo;
        /// <summary>
        /// 工号
        /// </summary>
        public string UserNo
        {
            get { return _userNo; }
            set { _userNo = value; }
        }
        private string _userName;
        /// <summary>
        /// 姓名
        /// </summary>
        public string UserName
        {
            get { return _userName; }
            set { _userName = value; }
        }
        /// <summary>
        /// UserKey is stored and returned exactly as assigned; the class does no hashing or masking
        /// of its own.
        /// </summary>
        private string _userKey;
        /// <summary>
        /// 用户密码
        /// </summary>
        public string UserKey
        {
            get { return _userKey; }
            set { _userKey = value; }
        }
        /// <summary>
        /// PositionId and PostName are set independently; nothing checks that they belong together.
        /// </summary>
        private string _positionId;
        /// <summary>
        /// 职位id
        /// </summary>
        public string PositionId
        {
            get { return _positionId; }
            set { _positionId = value; }
        }
        private string _postName;
        /// <summary>
        /// 岗位名称
        /// </summary>
        public string PostName
        {
            get { return _postName; }
            set { _postName = value; }
        }
        private string _processName;
        /// <summary>
        /// 工序名称
        /// </summary>
        public string ProcessName
        {
            get { return _processName; }
            set { _processName = value; }
        }
        private string _processId;
        /// <summary>
        /// 工序ID
        /// </summary>
        public string ProcessId
        {
            get { return _processId; }
            set { _processId = value; }
        }
        /// <summary>
        /// Team and line values follow the same id and name pattern, each half of a pair set
        /// separately.
        /// </summary>
        private string _teamId;
        /// <summary>
        /// 班组ID
        /// </summary>
        public string TeamId
        {
            get { return _teamId; }
            set { _teamId = value; }
        }
        private string _teamName;
        /// <summary>
        /// 班组名字
        /// </summary>
        public string TeamName
        {
            get { return _teamName; }
            set { _teamName = value; }
        }
        private string _lineId;
        /// <summary>
        /// 线体ID
        /// </summary>
        public string LineId
        {
            get { return _lineId; }
            set { _lineId = value; }
        }
        private string _lineName;
        /// <summary>
        /// 线体名称
        /// </summary>
        public string LineName
        {
            get { return _lineName; }
            set { _lineName = value; }
        }
        private string _state;
        private string _info;
    }
}
