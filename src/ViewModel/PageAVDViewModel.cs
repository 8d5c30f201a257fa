using WLTServer.Core.MVVM;
using WLTServer.Model;

namespace WLTServer.ViewModel
{
    /// <summary>
    /// 新增或修改虚拟目录页面的数据，修改时为所选记录的值
    /// </summary>
    public class PageAVDViewModel : ViewModelBase
    {
        private string domain;
        private string virtualName;
        private string corporateName;
        private string physicalPath;

        /// <summary>
        /// A null model, used for a new directory, leaves all four fields null. Values are copied,
        /// so edits here leave the model unchanged.
        /// </summary>
        public PageAVDViewModel(IISModel model)
        {
            if (model != null)
            {
                domain = model.Domain;
                virtualName = model.VirtualName;
                corporateName = model.CorporateName;
                physicalPath = model.PhysicalPath;
            }
        }

        public string Domain
        {
            get { return domain; }
            // The string must equal the property name, or bindings will not update.
            set { domain = value; OnPropertyChanged("Domain"); }
        }

        public string VirtualName
        {
            get { return virtualName; }
            set { virtualName = value; OnPropertyChanged("VirtualName"); }
        }

        public string CorporateName
        {
            get { return corporateName; }
            set { corporateName = value; OnPropertyChanged("CorporateName"); }
        }

        public string PhysicalPath
        {
            get { return physicalPath; }
            set { physicalPath = value; OnPropertyChanged("PhysicalPath"); }
        }
    }
}
