namespace WLTServer.Core.Helper
{
    /// <summary>
    /// 全局公共变量
    /// </summary>
    public static class PublicClass
    {
        #region 配置
        /// <summary>
        /// AccountSetViewModel loads the site list only when this equals "7.0".
        /// </summary>
        public static string IsIISsupported;
        public static string RunAddress;
        public static string SystemName;
        public static string port;
        public static string SqlServer;
        public static string SqlUser;
        public static string SqlPwd;
        public static string SqlDbs;
        public static string SerVer;
        public static string SerEdition;
        public static string ProductName;
        public static bool WindowMinimizing;
        #endregion

        #region 当前站点与账套
        public static string Path;
        public static string VirtualName;
        public static string EditionName;
        #endregion

        #region 注册状态
        /// <summary>
        /// Read by WindowHelper.Info after the config keys. False makes it return "2".
        /// </summary>
        public static bool RegisteredStatus;
        public static string RegisteredStatusType;
        public static bool RegisteredTips;
        #endregion
    }

    /// <summary>
    /// 返回状态，行号从1开始，所以0是预留的编号
    /// </summary>
    public enum EnumStatus
    {
        /// <summary>
        /// Normal_Manger is 0, and the rest follow as 1, 2 and 3.
        /// </summary>
        Normal_Manger = 0,
        OK,
        DataIsNull,
        Failed
    }
}
