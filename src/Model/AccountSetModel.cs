using WLTServer.Core.MVVM;

namespace WLTServer.Model
{
    /// <summary>
    /// 账套
    /// </summary>
    public class AccountSetModel
    {
        /// <summary>
        /// CodingAppId has no column in the AccountSet table. The other properties share names with
        /// its columns.
        /// </summary>
        public int CodingAppId { get; set; }
        public string ServerName { get; set; }
        public string LoginName { get; set; }
        public string LoginPassWord { get; set; }
        public string EditionName { get; set; }
        public string DataBaseName { get; set; }
        public string StartAppFilePath { get; set; }
        public string StartAppName { get; set; }
        public string StartAppFileName { get; set; }
        public string StartAppFileShortcut { get; set; }
    }

    /// <summary>
    /// 站点（虚拟目录）
    /// </summary>
    public class IISModel
    {
        /// <summary>
        /// VirtualName through Object2 match VirtualDirectory columns. The list page fills only
        /// those and sqlserver.
        /// </summary>
        public int IISSitId { get; set; }
        public string IISSiteName { get; set; }
        public string IISSiteNameShort { get; set; }
        public string IISServicesName { get; set; }
        public string RunTimeName { get; set; }
        public string PathWayName { get; set; }
        public string MachineName { get; set; }
        /// <summary>
        /// Filled from PublicClass.SqlServer when the list is built.
        /// </summary>
        public string sqlserver { get; set; }
        public string VirtualName { get; set; }
        public string PhysicalPath { get; set; }
        public string CorporateName { get; set; }
        public string put { get; set; }
        public string Domain { get; set; }
        public string Remark { get; set; }
        public string Object2 { get; set; }
    }

    /// <summary>
    /// 语言
    /// </summary>
    public class LanguageModel : ViewModelBase
    {
        private string _langID;

        public string LangID
        {
            get { return _langID; }
            // The event is raised even when the value is unchanged.
            set { _langID = value; RaisePropertyChanged(nameof(LangID)); }
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }
    }
}
