// 替身：产品注册服务器（不在本机，也不重建）。
// 它总是拒绝：注册状态为 false，状态类型为“产品试用注册”。没有任何密钥、文件、设置或日期能改变它。
namespace Registration
{
    public static class RegistrationServer
    {
        /// <summary>
        /// 向注册服务器查询产品的注册状态
        /// </summary>
        public static bool Query(string productName, out string registeredStatusType)
        {
            registeredStatusType = "产品试用注册";
            return false;
        }
    }
}
